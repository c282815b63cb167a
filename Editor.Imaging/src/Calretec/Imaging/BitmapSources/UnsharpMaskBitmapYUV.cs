/*
 * Stores unsharp-mask edge settings, a fade amount and an n-by-n kernel built from a 1D mask. It
 * reports how many border pixels it wants around a request, based on the kernel size and edge
 * blur.
 */
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources;

public class UnsharpMaskBitmapYUV : ChainedBitmap
{
    float edgeThreshold;
    float edgeBlurRadius;
    float[] unsharpMask;
    int unsharpMask2DSize;
    UnsharpMaskFlag flag;
    float fadeAmount;

    protected UnsharpMaskBitmapYUV() { }

    public UnsharpMaskBitmapYUV(BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, double fadeAmount, UnsharpMaskFlag flag = UnsharpMaskFlag.None) : base(source)
    {
        this.fadeAmount = (float)fadeAmount;
        this.flag = flag;
        this.edgeThreshold = (float)edgeThreshold;
        this.edgeBlurRadius = (float)edgeBlurRadius;
        this.unsharpMask2DSize = unsharpMask.Length;
        // Outer product of the mask with itself, row by row: entry i * n + k is mask[i] * mask[k].
        this.unsharpMask = new float[unsharpMask.Length * unsharpMask.Length];
        for (int i = 0, j = 0; i < unsharpMask.Length; ++i)
        {
            for (var k = 0; k < unsharpMask.Length; ++k, ++j)
            {
                this.unsharpMask[j] = unsharpMask[k] * unsharpMask[i];
            }
        }
    }

    /// <summary>
    /// The border is the larger of two values: half the kernel side, and, when an edge threshold is
    /// set, 1 plus the blur radius divided by 0.45 rounded up. For example, radius 1 gives 1 + 3 =
    /// 4, which beats 3 from a 7-tap mask. With a zero threshold only the kernel half counts.
    /// </summary>
    public override int DesiredBorder
    {
        get
        {
            var iTest1 = edgeThreshold.IsZero() ? 0 : 1;
            var iTest2 = unsharpMask2DSize / 2;
            return Math.Max(iTest1 + (iTest1 == 0 ? 0 : (int)Math.Ceiling(edgeBlurRadius / 0.45)), iTest2);
        }
    }

    public new UnsharpMaskBitmapYUV Clone() => (UnsharpMaskBitmapYUV)base.Clone();
    public new UnsharpMaskBitmapYUV CloneCurrentValue() => (UnsharpMaskBitmapYUV)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (UnsharpMaskBitmapYUV)sourceBitmap;
        edgeThreshold = source.edgeThreshold;
        edgeBlurRadius = source.edgeBlurRadius;
        // The kernel array is shared rather than copied, so the clone and its source read the same
        // weights.
        unsharpMask = source.unsharpMask;
        unsharpMask2DSize = source.unsharpMask2DSize;
        flag = source.flag;
        fadeAmount = source.fadeAmount;
    }
}
