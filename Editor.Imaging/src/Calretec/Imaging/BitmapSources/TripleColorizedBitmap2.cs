/*
 * Tints pixels toward three colours, like the hue-and-saturation version, but converts each pair
 * to RGB once in the constructor and keeps only the nine components. Each request fills the buffer
 * from the source and then always runs the native colourise routine. There is no test on code
 * path, pixel format or alignment.
 */
namespace Calretec.Imaging.BitmapSources;

public class TripleColorizedBitmap2 : ChainedBitmap
{
    bool preserveLuminosity;
    float r1;
    float g1;
    float b1;
    float r2;
    float g2;
    float b2;
    float r3;
    float g3;
    float b3;

    protected TripleColorizedBitmap2() { }

    public TripleColorizedBitmap2
        (BitmapSource source,
         double hue1,
         double saturation1,
         double hue2,
         double saturation2,
         double hue3,
         double saturation3,
         bool preserveLuminosity) : base(source)
    {
        this.preserveLuminosity = preserveLuminosity;

        // Each hue in degrees is divided by 360 and brightness is fixed at 1. The single rgb value
        // is reused as the ref target for all three colours, and its components are read out
        // before the next call overwrites them.
        var colorA = new HSB((float)hue1 / 360, (float)saturation1, 1);
        var rgb = default(RGB);
        ColorUtility.HsbToRgb(colorA, ref rgb);
        this.r1 = rgb.Red;
        this.g1 = rgb.Green;
        this.b1 = rgb.Blue;

        var colorB = new HSB((float)hue2 / 360, (float)saturation2, 1);
        ColorUtility.HsbToRgb(colorB, ref rgb);
        r2 = rgb.Red;
        g2 = rgb.Green;
        b2 = rgb.Blue;

        var colorC = new HSB((float)hue3 / 360, (float)saturation3, 1);
        ColorUtility.HsbToRgb(colorC, ref rgb);
        r3 = rgb.Red;
        g3 = rgb.Green;
        b3 = rgb.Blue;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // The buffer holds only the requested region, so the routine gets a rectangle at 0,0 of
        // the same size, not the region's position in the image.
        var internalSourceRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
        SSE.TripleColorize_32f_AC4IR
        (buffer, stride, internalSourceRect, [r1, g1, b1], [r2, g2, b2], [r3, g3, b3], preserveLuminosity);
    }

    public new TripleColorizedBitmap2 Clone() => (TripleColorizedBitmap2)base.Clone();
    public new TripleColorizedBitmap2 CloneCurrentValue() => (TripleColorizedBitmap2)base.CloneCurrentValue();

    /// <summary>
    /// Copies the stored RGB components and the flag, which are everything the class keeps.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (TripleColorizedBitmap2)sourceBitmap;
        r1 = source.r1;
        g1 = source.g1;
        b1 = source.b1;
        r2 = source.r2;
        g2 = source.g2;
        b2 = source.b2;
        r3 = source.r3;
        g3 = source.g3;
        b3 = source.b3;
        preserveLuminosity = source.preserveLuminosity;
    }
}
