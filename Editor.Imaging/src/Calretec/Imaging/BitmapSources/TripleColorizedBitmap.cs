/*
 * Tints pixels toward three colours, each given as a hue in degrees and a saturation. Each request
 * first fills the caller's buffer from the source. The three colours are then converted to RGB at
 * full brightness, and a native kernel colours the buffer in place. This happens only on the SSE
 * path, with 128-bit pixels and a buffer that passes the support and alignment check; otherwise
 * the source pixels are returned unchanged. In linear mode the colours are converted to scRGB
 * before the linear kernel runs.
 */
namespace Calretec.Imaging.BitmapSources;

public class TripleColorizedBitmap : ChainedBitmap
{
    /// <summary>
    /// Hues are stored in degrees and divided by 360 only when pixels are produced; saturations are
    /// stored as given.
    /// </summary>
    float hue1;
    float saturation1;
    float hue2;
    float saturation2;
    float hue3;
    float saturation3;
    bool isLinear;
    bool preserveLuminosity;

    protected TripleColorizedBitmap() { }

    public TripleColorizedBitmap
        (BitmapSource source,
         double hue1,
         double saturation1,
         double hue2,
         double saturation2,
         double hue3,
         double saturation3,
         bool preserveLuminosity,
         bool isLinear = false) : base(source)
    {
        this.hue1 = (float)hue1;
        this.saturation1 = (float)saturation1;

        this.hue2 = (float)hue2;
        this.saturation2 = (float)saturation2;

        this.hue3 = (float)hue3;
        this.saturation3 = (float)saturation3;

        this.isLinear = isLinear;
        this.preserveLuminosity = preserveLuminosity;
    }

    /// <summary>
    /// Defaults to the SSE path; with any other value, requests return the source pixels untouched.
    /// </summary>
    CodePath codePath = CodePath.SSE;

    public CodePath CodePath
    {
        get => codePath;
        set => codePath = value;
    }

    /// <summary>
    /// The kernels work in place on the caller's buffer, which holds only the requested region.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        // Dividing by 360 turns degrees into the fraction passed to HSB, so hue 120 becomes 0.333;
        // brightness is fixed at 1.
        var colorA = new HSB(hue1 / 360, saturation1, 1);
        var colorB = new HSB(hue2 / 360, saturation2, 1);
        var colorC = new HSB(hue3 / 360, saturation3, 1);

        var _colorA = default(RGB);
        var _colorB = default(RGB);
        var _colorC = default(RGB);
        // The three target colours are rebuilt on every request from the stored hue and saturation
        // pairs.
        ColorUtility.HsbToRgb(colorA, ref _colorA);
        ColorUtility.HsbToRgb(colorB, ref _colorB);
        ColorUtility.HsbToRgb(colorC, ref _colorC);

        // All three conditions must hold, or the buffer keeps the plain source pixels. CodePath is
        // tested first, so on any other path the CPU and alignment check is never run.
        if (this.CodePath == CodePath.SSE && SSE.CheckSupportAndAlignments(buffer, stride) && Format.BitsPerPixel == 128)
        {
            // In linear mode each colour channel is converted from sRGB to scRGB before the linear
            // kernel, so the colours are in the same space as linear pixel data.
            if (this.isLinear)
            {
                _colorA = new RGB
                (
                    Helpers.ColorHelper.sRgbToScRgb(_colorA.Red),
                    Helpers.ColorHelper.sRgbToScRgb(_colorA.Green),
                    Helpers.ColorHelper.sRgbToScRgb(_colorA.Blue)
                );
                _colorB = new RGB
                (
                    Helpers.ColorHelper.sRgbToScRgb(_colorB.Red),
                    Helpers.ColorHelper.sRgbToScRgb(_colorB.Green),
                    Helpers.ColorHelper.sRgbToScRgb(_colorB.Blue)
                );
                _colorC = new RGB
                (
                    Helpers.ColorHelper.sRgbToScRgb(_colorC.Red),
                    Helpers.ColorHelper.sRgbToScRgb(_colorC.Green),
                    Helpers.ColorHelper.sRgbToScRgb(_colorC.Blue)
                );

                SSE.SSE_TripleColorize_Rgba128F
                (
                    buffer,
                    stride,
                    sourceRect.Width,
                    sourceRect.Height,
                    _colorA.Red,
                    _colorA.Green,
                    _colorA.Blue,
                    _colorB.Red,
                    _colorB.Green,
                    _colorB.Blue,
                    _colorC.Red,
                    _colorC.Green,
                    _colorC.Blue,
                    preserveLuminosity
                );
            }
            else
            {
                // Outside linear mode the colours are passed to the sRGB kernel exactly as
                // HsbToRgb produced them.
                SSE.SSE_TripleColorize_Rgba128F_sRGB
                (
                    buffer,
                    stride,
                    sourceRect.Width,
                    sourceRect.Height,
                    _colorA.Red,
                    _colorA.Green,
                    _colorA.Blue,
                    _colorB.Red,
                    _colorB.Green,
                    _colorB.Blue,
                    _colorC.Red,
                    _colorC.Green,
                    _colorC.Blue,
                    preserveLuminosity
                );
            }
        }
    }

    public new TripleColorizedBitmap Clone() => (TripleColorizedBitmap)base.Clone();
    public new TripleColorizedBitmap CloneCurrentValue() => (TripleColorizedBitmap)base.CloneCurrentValue();

    /// <summary>
    /// Copies the hues, saturations and both mode flags so a clone colours pixels the same way.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (TripleColorizedBitmap)sourceBitmap;
        hue1 = source.hue1;
        saturation1 = source.saturation1;
        hue2 = source.hue2;
        saturation2 = source.saturation2;
        hue3 = source.hue3;
        saturation3 = source.saturation3;
        isLinear = source.isLinear;
        preserveLuminosity = source.preserveLuminosity;
    }
}
