/*
 * Darkens or brightens pixels by distance from the image centre. Each request fills the buffer
 * from the source. Then, on the SSE path with 128-bit pixels and a buffer that passes the support
 * and alignment check, a native routine shades it using amount, midpoint and feather; otherwise
 * the pixels stay as the source gave them. Three managed routines apply a simpler shading to
 * 64-bit RGBA pixels, on one thread or many, and use only the amount.
 */
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.BitmapSources;

public class VignettingBitmap : ChainedBitmap
{
    float amount;
    float midPoint;
    float feather;
    /// <summary>
    /// The constructor does not set this, so it holds the enum's default value until CodePath is
    /// assigned.
    /// </summary>
    CodePath codePath;

    protected VignettingBitmap() { }

    public VignettingBitmap(BitmapSource source, double amount, double midPoint, double feather) : base(source)
    {
        this.amount = (float)amount;
        this.midPoint = (float)midPoint;
        this.feather = (float)feather;
    }

    /// <summary>
    /// Each parallel iteration writes only its own row, so rows can be shaded at the same time. A
    /// zero amount returns early, since a factor of 2^0 would leave every pixel unchanged.
    /// </summary>
    unsafe void VignettingRow(Int32Rect rect, IntPtr ptr, int stride)
    {
        if (amount.IsZero())
        {
            return;
        }

        var currentAmount = amount;
        // Positions are normalised by the whole image size, not the rect, so a tile is shaded as
        // part of the full image. On a non-square image the falloff is therefore an ellipse in
        // pixels.
        var oneOverWidth = 1f / PixelWidth;
        var oneOverHeight = 1f / PixelHeight;

        Parallel.For
        (
            0,
            rect.Height,
            i =>
            {
                // ptr points at the rect's first pixel and rows step by the caller's stride;
                // rect.X and rect.Y only place each pixel within the image.
                var pixelPtr = (PixelRgba64*)(ptr + i * stride);
                // The edge factor is 2 raised to the amount, so -1 halves a colour at the edge and
                // 1 doubles it.
                var env = (float)Math.Pow(2, currentAmount);

                for (var j = 0; j < rect.Width; ++j)
                {
                    // Weight a is twice the distance from the centre, capped at 1. It is 0 at the
                    // centre, 0.5 a quarter of the width out, and 1 from halfway out onward, which
                    // includes the corners at 2 * 0.707.
                    var a = (float)Math.Min(new Point((double)(rect.X + j) * oneOverWidth, (double)(rect.Y + i) * oneOverHeight).Distance(new Point(0.5, 0.5)) * 2, 1);
                    // Each channel blends from its value toward value times the factor by a, then
                    // is clamped to the 16-bit range before the cast. With amount 1, an edge
                    // channel of 40000 would reach 80000 and is held at 65535. Alpha is not
                    // touched.
                    pixelPtr->R = (ushort)MathHelper.Lerp(pixelPtr->R, pixelPtr->R * env, a).Clamp(0, ushort.MaxValue);
                    pixelPtr->G = (ushort)MathHelper.Lerp(pixelPtr->G, pixelPtr->G * env, a).Clamp(0, ushort.MaxValue);
                    pixelPtr->B = (ushort)MathHelper.Lerp(pixelPtr->B, pixelPtr->B * env, a).Clamp(0, ushort.MaxValue);
                    ++pixelPtr;
                }
            }
        );
    }

    /// <summary>
    /// Applies the same shading on the calling thread. It has no zero-amount shortcut, but a zero
    /// amount gives a factor of 1 and leaves pixels unchanged anyway.
    /// </summary>
    unsafe void VignettingRowSingleThreaded(Int32Rect rect, IntPtr ptr, int stride)
    {
        var oneOverWidth = 1f / PixelWidth;
        var oneOverHeight = 1f / PixelHeight;
        var env = (float)Math.Pow(2, amount);
        var centerPoint = new Point(0.5, 0.5);

        for (var i = 0; i < rect.Height; ++i)
        {
            var pixelPtr = (PixelRgba64*)(ptr + i * stride);
            for (var j = 0; j < rect.Width; ++j)
            {
                var a = (float)Math.Min(new Point((double)(rect.X + j) * oneOverWidth, (double)(rect.Y + i) * oneOverHeight).Distance(centerPoint) * 2, 1);
                pixelPtr->R = (ushort)MathHelper.Lerp(pixelPtr->R, pixelPtr->R * env, a).Clamp(0, ushort.MaxValue);
                pixelPtr->G = (ushort)MathHelper.Lerp(pixelPtr->G, pixelPtr->G * env, a).Clamp(0, ushort.MaxValue);
                pixelPtr->B = (ushort)MathHelper.Lerp(pixelPtr->B, pixelPtr->B * env, a).Clamp(0, ushort.MaxValue);
                ++pixelPtr;
            }
        }
    }

    /// <summary>
    /// Same shading as VignettingRow, except that the centre point and factor are created anew for
    /// each row inside the parallel loop.
    /// </summary>
    unsafe void VignettingRow2(Int32Rect rect, IntPtr ptr, int stride)
    {
        if (amount.IsZero())
        {
            return;
        }

        var currentAmount = amount;
        var oneOverWidth = 1f / PixelWidth;
        var oneOverHeight = 1f / PixelHeight;

        Parallel.For
        (
            0,
            rect.Height,
            i =>
            {
                var centerPoint = new Point(0.5, 0.5);
                var env = (float)Math.Pow(2, currentAmount);
                var pixelPtr = (PixelRgba64*)(ptr + i * stride);
                for (var k = 0; k < rect.Width; ++k)
                {
                    var a = (float)Math.Min(new Point((double)(rect.X + k) * oneOverWidth, (double)(rect.Y + i) * oneOverHeight).Distance(centerPoint) * 2, 1);
                    pixelPtr->R = (ushort)MathHelper.Lerp(pixelPtr->R, pixelPtr->R * env, a).Clamp(0, ushort.MaxValue);
                    pixelPtr->G = (ushort)MathHelper.Lerp(pixelPtr->G, pixelPtr->G * env, a).Clamp(0, ushort.MaxValue);
                    pixelPtr->B = (ushort)MathHelper.Lerp(pixelPtr->B, pixelPtr->B * env, a).Clamp(0, ushort.MaxValue);
                    ++pixelPtr;
                }
            }
        );
    }

    public CodePath CodePath
    {
        get => codePath;
        set => codePath = value;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        // If any condition fails, the buffer stays as the source filled it. The code path is
        // checked first, then the format, then the CPU and alignment test.
        if (this.CodePath != CodePath.SSE || Format.BitsPerPixel != 128 || !SSE.CheckSupportAndAlignments(buffer, stride))
        {
            return;
        }

        // The whole image size is passed along with the region, just as the managed routines
        // measure each position against the whole image.
        var size = new Int32Size(PixelWidth, PixelHeight);
        SSE.ImageVignetting_Rgba128F_SSE2(buffer, stride, ref sourceRect, ref size, amount, midPoint, feather);
    }

    public new VignettingBitmap Clone() => (VignettingBitmap)base.Clone();
    public new VignettingBitmap CloneCurrentValue() => (VignettingBitmap)base.CloneCurrentValue();

    /// <summary>
    /// Copies all three shading values and the code path so a clone shades pixels the same way.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (VignettingBitmap)sourceBitmap;
        amount = source.amount;
        midPoint = source.midPoint;
        feather = source.feather;
        codePath = source.codePath;
    }
}
