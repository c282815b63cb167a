/*
 * Holds the parameters of a detail filter and builds a square two-dimensional mask from a
 * one-dimensional unsharp-mask kernel; pixel copying and cloning are left to ChainedBitmap.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class DetailedBitmap : ChainedBitmap
{
    private float mEdgeThreshold;
    private float mEdgeBlurRadius;
    private float[] mUnsharpMask = null!;
    private float mSigmaVal;
    private float mSigmaPos;
    private int mUnSharpMaskWidth;

    protected DetailedBitmap()
    {
    }

    public DetailedBitmap(BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, double sigmaVal, double sigmaPos)
        : base(source)
    {
        mEdgeThreshold  =  (float) edgeThreshold;
        mEdgeBlurRadius =  (float) edgeBlurRadius;
        mSigmaPos       =  (float) sigmaPos;
        mSigmaVal       =  (float) sigmaVal;
            
        // With a null kernel the constructor stops here, leaving mUnsharpMask null and
        // mUnSharpMaskWidth at 0.
        if (unsharpMask is null)
            return;

        mUnSharpMaskWidth  = unsharpMask.Length;
        // The mask is the outer product of the kernel with itself, stored row by row: row x,
        // column j holds unsharpMask[j] * unsharpMask[x]. For [1, 2] the result is [1, 2, 2, 4].
        mUnsharpMask = new float[unsharpMask.Length * unsharpMask.Length];
        {
            var x = 0;
            var y = 0;
            while (x < unsharpMask.Length)
            {
                for (var j = 0; j < unsharpMask.Length; j++)
                    mUnsharpMask[y++] = unsharpMask[j] * unsharpMask[x];
                x++;
            }
        }
    }

    public new DetailedBitmap Clone()
    {
        return (DetailedBitmap) base.Clone();
    }

    public new DetailedBitmap CloneCurrentValue()
    {
        return (DetailedBitmap) base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }
}
