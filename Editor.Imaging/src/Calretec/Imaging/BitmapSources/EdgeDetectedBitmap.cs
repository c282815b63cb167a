/*
 * Replaces the interior of the base output with a grey gradient magnitude. It uses forward
 * differences of the green channel, to the right and downward, and leaves the outermost rows and
 * columns as the base produced them. The work is done in place. Each pixel is overwritten only
 * after its own value is read, and it reads only its right neighbour and the pixel below, which
 * are not yet written, so the differences use original values.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class EdgeDetectedBitmap : ChainedBitmap
{
    protected EdgeDetectedBitmap()
    {
    }

    public EdgeDetectedBitmap(BitmapSource source) : base(source)
    {
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer,
        int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        // Added under the square root so the gradient is never below 0.004, which keeps 1/grad
        // finite.
        var eps = 0.004f * 0.004f;
        for (int y = 1; y < sourceRect.Height - 1; y++)
        {
            // Pointers start at column 1, one four-float pixel in. pSrc advances with the others
            // but is not read.
            var pSrc = (float4*)(buffer + (y - 1) * stride + sizeof(float4));
            var pDst = (float4*)((byte*)(buffer + y * stride) + sizeof(float4));
            var pSrc2 = (float4*)((byte*)(buffer + (y + 1) * stride) + sizeof(float4));
            for (int x = 1; x < sourceRect.Width - 1; x++)
            {
                // Use luma, which is approximated by the green channel value.

                var dx = (double)pDst[1].Y - (*pDst).Y;
                var dy = (*pSrc2).Y - (*pDst).Y;
                // Example: dx 0.3 and dy 0.4 give sqrt(0.25 + 0.000016), about 0.5. The result is
                // clamped to [0,1] and written to RGB with alpha 1.
                var grad = (float)Math.Sqrt(dx * dx + (double)dy * dy + eps).Clamp(0, 1);
                var g_sum2 = 1f / grad;
                *pDst++ = new float4(grad, grad, grad, 1);
                pSrc++;
                pSrc2++;
            }
        }
    }

    public new EdgeDetectedBitmap Clone()
    {
        return (EdgeDetectedBitmap)base.Clone();
    }

    public new EdgeDetectedBitmap CloneCurrentValue()
    {
        return (EdgeDetectedBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }
}
