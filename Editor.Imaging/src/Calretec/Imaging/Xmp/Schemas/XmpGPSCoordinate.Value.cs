namespace Calretec.Imaging.Xmp.Schemas;

public partial class XmpGPSCoordinate
{
    /// <summary>
    /// The XMP GPSCoordinate text "DDD,MM.mmK": whole degrees, decimal minutes and the reference
    /// letter.
    /// </summary>
    public object GetValue()
    {
        double total = Math.Abs(_degrees);
        int degrees = (int)Math.Floor(total);
        double minutes = (total - degrees) * 60.0;
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1:0.0######}{2}", degrees, minutes, _k);
    }
}
