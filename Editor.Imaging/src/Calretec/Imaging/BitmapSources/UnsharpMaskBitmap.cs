/*
 * Holds unsharp-mask settings and a square kernel built from a one-dimensional mask. Pixel
 * requests are served by the base copy alone.
 */
namespace Calretec.Imaging.BitmapSources;

public class UnsharpMaskBitmap : ChainedBitmap
{
    float edgeThreshold;
    float edgeBlurRadius;
    float[] unsharpMask;
    /// <summary>
    /// Side length of the kernel, equal to the 1D mask length, not the number of kernel entries.
    /// </summary>
    int unsharpMask2DSize;
    UnsharpMaskFlag flag;

    bool isLAB;

    protected UnsharpMaskBitmap() { }

    public UnsharpMaskBitmap
        (BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, UnsharpMaskFlag flag) : base(source)
    {
        this.flag = flag;
        this.edgeThreshold = (float)edgeThreshold;
        this.edgeBlurRadius = (float)edgeBlurRadius;
        this.unsharpMask2DSize = unsharpMask.Length;
        // The kernel is the outer product of the mask with itself, with entry i * n + k equal to
        // mask[i] * mask[k]. For example, [1, 2, 1] gives the rows 1 2 1, 2 4 2 and 1 2 1, and an
        // empty mask gives an empty kernel.
        this.unsharpMask = new float[unsharpMask.Length * unsharpMask.Length];
        for (int i = 0, j = 0; i < unsharpMask.Length; ++i)
        {
            for (var k = 0; k < unsharpMask.Length; ++k, ++j)
            {
                this.unsharpMask[j] = unsharpMask[k] * unsharpMask[i];
            }
        }
    }

    public bool IsLAB
    {
        get
        {
            return isLAB;
        }
        set
        {
            isLAB = value;
        }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
    }

    public new UnsharpMaskBitmap Clone() => (UnsharpMaskBitmap)base.Clone();
    public new UnsharpMaskBitmap CloneCurrentValue() => (UnsharpMaskBitmap)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }
}
