/*
 * Produces a bitmap of a source scaled by a factor, resizing through IPP super-sampling when the
 * source exposes a buffer. The constructor fixes the output size. CopyPixelsCore resizes the whole
 * source on each call and copies out only the requested rectangle. CopyCore carries the size over
 * to clones.
 */
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Primitives;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging;

public class SuperResizedBitmap : ChainedBitmap
{
    private int _pixelWidth;
    private int _pixelHeight;

    public SuperResizedBitmap(BitmapSource source, double scale) : base(source)
    {
        // Only these formats are accepted because the copy chooses between a 16-bit and an 8-bit
        // four-channel resize.
        if (source.Format != PixelFormats.Rgba64
            && source.Format != PixelFormats.Bgr32
            && source.Format != PixelFormats.Bgra32)
        {
            throw new NotSupportedException("Super-resized Bitmap only support Format = Rgba643, Bgra32 or Bgr32.");
        }

        // Sizes round up: a 101-pixel width at scale 1.5 gives 151.5, which is stored as 152.
        _pixelWidth = (int)Math.Ceiling(source.PixelWidth * scale);
        _pixelHeight = (int)Math.Ceiling(source.PixelHeight * scale);
    }

    public override int PixelWidth { get { return _pixelWidth; } }

    public override int PixelHeight { get { return _pixelHeight; } }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        // The fast path resizes the whole source, so it writes into a temporary bitmap of the
        // resized size and only sourceRect is copied out of it. When no buffer is available, the
        // base copy is used instead.
        if (Source.TryGetBuffer(Source.Bounds(), out var sourceBuffer, out int sourceStride))
        {
            using (var resized = new MemoryBitmap(_pixelWidth, _pixelHeight, 96, 96, Format, null, 16))
            {
                // Rgba64 has 16 bits per channel and uses the 16u call; Bgr32 and Bgra32 have 8
                // bits per channel and use the 8u call, both over four channels.
                if (Format == PixelFormats.Rgba64)
                {
                    IPP.ResizeSuper_16u_C4R(sourceBuffer, sourceSize: Source.Bounds().Size(), sourceStride,
                    destBuffer: resized.Buffer, new Int32Size(_pixelWidth, _pixelHeight), resized.Stride);
                }
                else
                {
                    IPP.ResizeSuper_8u_C4R(sourceBuffer, sourceSize: Source.Bounds().Size(), sourceStride,
                    destBuffer: resized.Buffer, new Int32Size(_pixelWidth, _pixelHeight), resized.Stride);
                }
                resized.CopyPixels(sourceRect, buffer, bufferSize, stride);
            }
            return;
        }

        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
    }

    #region Freezable members

    public new SuperResizedBitmap Clone()
    {
        return (SuperResizedBitmap)base.Clone();
    }

    public new SuperResizedBitmap CloneCurrentValue()
    {
        return (SuperResizedBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        // The base copy runs first, and then the size fields are copied so the clone reports the
        // same PixelWidth and PixelHeight. A source of another type makes this cast throw.
        var sourceSuperResampledBitmap = (SuperResizedBitmap)sourceBitmap;
        _pixelWidth = sourceSuperResampledBitmap._pixelWidth;
        _pixelHeight = sourceSuperResampledBitmap._pixelHeight;
    }

    #endregion
}
