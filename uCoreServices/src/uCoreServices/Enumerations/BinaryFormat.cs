namespace uCoreServices.Enumerations
{
    /// <summary>
    /// File format found from a file's content or extension. The callers spell some formats in
    /// more than one way; those spellings share one value.
    /// </summary>
    public enum BinaryFormat
    {
        OTHER,
        JPEG,
        JPG = JPEG,
        Jpeg = JPEG,
        TIFF,
        PNG,
        Png = PNG,
        BMP,
        Bmp = BMP,
        Bitmap = BMP,
        GIF,
        Gif = GIF,
        JPEG2000,
        RAW,
        WicRAW,
        M4V,
        MP4,
        Mp4 = MP4,
        Avi,
        Movie,
        Mp3,
        Affinity
    }
}
