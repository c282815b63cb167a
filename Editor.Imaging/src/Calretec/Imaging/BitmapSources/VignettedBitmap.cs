/*
 * Keeps vignette amount, midpoint and feather with a centre at the middle of the image. It also
 * has helpers for a polynomial curve and for 64-bit fixed-point values with 32 fraction bits.
 * Pixel requests return the source pixels through the base copy.
 */
namespace Calretec.Imaging.BitmapSources;

public class VignettedBitmap : ChainedBitmap
{
    float amount;
    float midPoint;
    float feather;
    float[] vignettingIntercepts;
    Point center = new(0.5, 0.5);

    protected VignettedBitmap() { }

    public VignettedBitmap(BitmapSource source, double amount, double midPoint, double feather) : base(source)
    {
        this.amount = (float)amount;
        this.midPoint = (float)midPoint;
        this.feather = (float)feather;
    }

    /// <summary>
    /// Evaluates a polynomial by Horner's rule over the first five intercepts. This makes
    /// vignettingIntercepts[0] the coefficient of value^5 and [4] the coefficient of value, with 1
    /// as the constant term.
    /// </summary>
    double CalcCURVE(double value)
    {
        const int NVALS = 5;
        double result = 0;
        for (var i = 0; i < NVALS; i++)
        {
            result = value * (vignettingIntercepts[i] + result);
        }

        return (result + 1);
    }

    long Round(double value)
    {
        // Rounds half away from zero: 2.5 gives 3 and -2.5 gives -3.
        return value < 0 ? (long)(value - 0.5) : (long)(value + 0.5);
    }

    long FloatToFixed(double val)
    {
        // Scales by 2^32 before rounding, so 0.5 becomes 2147483648.
        return Round(val * 4294967296d);
    }

    /// <summary>
    /// Multiplies by the reciprocal of 2^32, which undoes FloatToFixed up to rounding.
    /// </summary>
    double FixedToFloat(long val) => val * 2.32830643653870e-10;

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
    }

    public new VignettedBitmap Clone() => (VignettedBitmap)base.Clone();
    public new VignettedBitmap CloneCurrentValue() => (VignettedBitmap)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (VignettedBitmap)sourceBitmap;
        amount = source.amount;
    }
}
