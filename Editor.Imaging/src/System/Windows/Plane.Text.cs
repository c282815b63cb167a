namespace System.Windows;

public partial struct Plane
{
    /// <summary>
    /// The values separated by the culture's numeric list separator, each formatted with format.
    /// </summary>
    internal string ConvertToString(string format, IFormatProvider provider)
    {
        char separator = TokenizerHelper.GetNumericListSeparator(provider);
        return string.Format(provider, "{1:"+format+"}{0}{2:"+format+"}{0}{3:"+format+"}", separator, _normal.X, _normal.Y, _distance);
    }
}
