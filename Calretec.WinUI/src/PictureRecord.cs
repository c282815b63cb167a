internal sealed partial class PictureRecord
{
    /// <summary>
    /// A public field, so callers can overwrite it directly with no validation.
    /// </summary>
    public (double, double) Position;
    private string _title;
    private MapControl.Location _location;
    private string _locationName;
    /// <summary>
    /// Zero until assigned.
    /// </summary>
    private int _width;
    private int _height;
    private uStorage.Data.PictureFile _pictureFile;
}
