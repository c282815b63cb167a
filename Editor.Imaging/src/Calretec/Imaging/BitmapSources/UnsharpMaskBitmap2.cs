/*
 * Keeps the same kernel and edge settings as the plain unsharp-mask source, plus an amount. It has
 * no pixel override of its own, so requests are served by the base copy.
 */
namespace Calretec.Imaging.BitmapSources;

public class UnsharpMaskBitmap2 : ChainedBitmap
{
    float edgeThreshold;
    float edgeBlurRadius;
    float[] unsharpMask;
    /// <summary>
    /// Side length n of the n-by-n kernel.
    /// </summary>
    int unsharpMask2DSize;
    UnsharpMaskFlag flag;
    float amount;

    protected UnsharpMaskBitmap2() { }

    public UnsharpMaskBitmap2
        (BitmapSource source,
         float[] unsharpMask,
         double edgeThreshold,
         double edgeBlurRadius,
         double amount,
         UnsharpMaskFlag flag) : base(source)
    {
        this.amount = (float)amount;
        this.flag = flag;
        this.edgeThreshold = (float)edgeThreshold;
        this.edgeBlurRadius = (float)edgeBlurRadius;
        this.unsharpMask2DSize = unsharpMask.Length;
        // Stored row by row as the outer product of the mask with itself: entry i * n + k is
        // mask[i] * mask[k], so a 5-tap mask yields 25 weights.
        this.unsharpMask = new float[unsharpMask.Length * unsharpMask.Length];
        for (int i = 0, j = 0; i < unsharpMask.Length; ++i)
        {
            for (var k = 0; k < unsharpMask.Length; ++k, ++j)
            {
                this.unsharpMask[j] = unsharpMask[k] * unsharpMask[i];
            }
        }
    }

    public new UnsharpMaskBitmap2 Clone() => (UnsharpMaskBitmap2)base.Clone();
    public new UnsharpMaskBitmap2 CloneCurrentValue() => (UnsharpMaskBitmap2)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }
}
