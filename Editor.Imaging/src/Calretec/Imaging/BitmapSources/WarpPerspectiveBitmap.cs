namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Maps output pixels back through the inverse matrix to sample the source; with canResize the
/// output takes the transformed bounds.
/// </summary>
public class WarpPerspectiveBitmap : ChainedBitmap
{
    float3x3 matrix;
    float3x3 invertedMatrix;
    int pixelWidth;
    int pixelHeight;

    protected WarpPerspectiveBitmap() { }

    public WarpPerspectiveBitmap(BitmapSource source, float3x3 coeffs, bool canResize = false) : base(source)
    {
        matrix = coeffs;
        invertedMatrix = matrix;
        // The inverse is computed once here and used to find which source area each request needs.
        invertedMatrix.Invert();
        if (canResize)
        {
            // Rounding out makes the output cover every partially covered pixel.
            var newBounds = matrix.Transform(source.Bounds().AsRect()).AsInt32RectRoundOut();
            pixelWidth = newBounds.Width;
            pixelHeight = newBounds.Height;
            // Output pixel (0, 0) is the top-left of the bounds, which may be negative, as after a
            // rotation: the inverse first moves there, and the warp takes its inverse. The shift is
            // prepended to the inverse because appending a translation to a perspective matrix
            // only adds to its offsets.
            invertedMatrix.TranslatePrepend(newBounds.X, newBounds.Y);
            matrix = invertedMatrix;
            matrix.Invert();
        }
        else
        {
            pixelWidth = source.PixelWidth;
            pixelHeight = source.PixelHeight;
        }
    }

    public override int PixelWidth => pixelWidth;
    public override int PixelHeight => pixelHeight;

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        var rect = invertedMatrix.Transform(sourceRect.AsRect()).AsInt32RectRoundOut()
                                 .Intersect(new Int32Rect(0, 0, Source.PixelWidth, Source.PixelHeight));

        // 16 bytes per pixel assumes four 32-bit float channels.
        var bytes = sourceRect.Width * 16;
        for (var i = 0; i < sourceRect.Height; ++i)
        {
            // Clears the output first so areas with no source coverage stay transparent black.
            Imaging.Memory.MemoryUtil.ZeroMemory(buffer + i * stride, bytes);
        }

        // A request that maps outside the source returns the cleared buffer.
        if (!rect.HasArea())
        {
            return;
        }

        // Only the needed source region is loaded, with one pixel of extra margin.
        using var temp = new IppImage(Source, rect, 1);

        var sourceSize = new Int32Size(Source.PixelWidth, Source.PixelHeight);
        var destSize = new Int32Size(PixelWidth, PixelHeight);

        var result = IPP.WarpPerspectiveLinear_32f_C4R
        (
            (IntPtr)temp,
            sourceSize,
            temp.Stride,
            rect,
            buffer,
            destSize,
            stride,
            sourceRect.TopLeft(),
            sourceRect.Size(),
            matrix.ToDoubleArray2D(true),
            false
        );

        // On failure the status is only written to the console, and the output keeps whatever was
        // written.
        if (result == IppStatus.Success)
        {
            return;
        }

        Console.WriteLine(result);
    }

    /// <summary>
    /// Copies the matrices and the size, so a clone renders the same result as its source.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        var value = (WarpPerspectiveBitmap)sourceBitmap;
        matrix = value.matrix;
        invertedMatrix = value.invertedMatrix;
        pixelWidth = value.pixelWidth;
        pixelHeight = value.pixelHeight;
    }
}
