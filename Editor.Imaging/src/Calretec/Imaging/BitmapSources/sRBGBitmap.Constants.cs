namespace Calretec.Imaging.BitmapSources;

public partial class sRBGBitmap
{
    /// <summary>
    /// Upper size of the scratch buffer the source is read through, in bytes (4 MiB).
    /// </summary>
    private const int MaxShadowBufferSize = 4 * 1024 * 1024;
}
