namespace System.Windows.Media;

public partial struct ColorMatrix
{
    /// <summary>
    /// The values separated by the culture's numeric list separator, each formatted with format.
    /// </summary>
    internal string ConvertToString(string format, IFormatProvider provider)
    {
        char separator = TokenizerHelper.GetNumericListSeparator(provider);
        return string.Format(provider, "{1:"+format+"}{0}{2:"+format+"}{0}{3:"+format+"}{0}{4:"+format+"}{0}{5:"+format+"}{0}{6:"+format+"}{0}{7:"+format+"}{0}{8:"+format+"}{0}{9:"+format+"}{0}{10:"+format+"}{0}{11:"+format+"}{0}{12:"+format+"}{0}{13:"+format+"}{0}{14:"+format+"}{0}{15:"+format+"}{0}{16:"+format+"}", separator, _m11, _m12, _m13, _m14, _m21, _m22, _m23, _m24, _m31, _m32, _m33, _m34, _offsetX, _offsetY, _offsetZ, _m44);
    }
}
