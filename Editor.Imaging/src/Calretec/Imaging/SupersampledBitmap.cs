using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging;

/// <summary>
/// Retrives resampled version of <see cref="BitmapSource"/>. Used for downsampling (shrinking). 
/// </summary>
public class SupersampledBitmap : ChainedBitmap
{
    private int _pixelWidth;
    private int _pixelHeight;
    private float _ratioX;
    private float _ratioY;

    private Int32Size? _crop;

    public SupersampledBitmap(BitmapSource source, double scalingFactor) : base(source)
    {
        _pixelWidth = (int)Math.Ceiling(source.PixelWidth * scalingFactor);
        _pixelHeight = (int)Math.Ceiling(source.PixelHeight * scalingFactor);
        // The real ratio after rounding up, which can be a little larger than scalingFactor, e.g.
        // 101 * 0.5 gives 51 and a ratio of about 0.505.
        _ratioX = (float)_pixelWidth / source.PixelWidth;
        _ratioY = (float)_pixelHeight / source.PixelHeight;
    }

    #region Public members
    public Int32Size? Crop
    {
        get => _crop;
        set
        {
            _crop = value;
        }
    }

    /// <summary>
    /// A crop replaces the reported size with the crop size; the crop is taken from the centre of
    /// the scaled image.
    /// </summary>
    public override int PixelWidth => !Crop.HasValue ? _pixelWidth : Crop.Value.Width;

    /// <inheritdoc />
    public override int PixelHeight => !Crop.HasValue ? _pixelHeight : Crop.Value.Height;
    #endregion

    #region Overrides
    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        if (Crop.HasValue)
        {
            // Shifts the requested rectangle by half the margin so it lands in the centre, e.g.
            // scaled width 500 with crop 300 adds 100.
            sourceRect.X += (_pixelWidth - PixelWidth) / 2;
            sourceRect.Y += (_pixelHeight - PixelHeight) / 2;
        }

        // The output is done in tiles of about 1000 source pixels per side, so one scratch image
        // of fixed size serves every tile.
        int THRESHOLD_IN_INPIXELS = (int)Math.Ceiling(1000d * _ratioX); // heuristic
        int THRESHOLD_OUT_INPIXELS = (int)Math.Ceiling(1000d * _ratioY); // heuristic

        var nColumns = (sourceRect.Width + THRESHOLD_IN_INPIXELS - 1) / THRESHOLD_IN_INPIXELS;
        var nRows = (sourceRect.Height + THRESHOLD_OUT_INPIXELS - 1) / THRESHOLD_OUT_INPIXELS;
        var nCount = nColumns * nRows;

        // The scratch image holds one tile's source pixels plus a 2-pixel margin on each side, to
        // cover the rounding outward below.
        var blockBoundary = new IppImage((int)Math.Ceiling((double)THRESHOLD_IN_INPIXELS / _ratioX + 2),
            (int)Math.Ceiling((double)THRESHOLD_OUT_INPIXELS / _ratioY + 2),
            IppFormat.ippFormat_32f_C4, new Int32Thickness(2), true);

        for (int m = 0; m < nCount; m++)
        {
            int x = m % nColumns;
            int y = m / nColumns;
            var that = new Int32Rect(sourceRect.X + x * THRESHOLD_IN_INPIXELS,
                sourceRect.Y + y * THRESHOLD_OUT_INPIXELS,
                THRESHOLD_IN_INPIXELS, THRESHOLD_OUT_INPIXELS);
            // Edge tiles are clipped to the requested rectangle.
            that = that.Intersect(sourceRect);

            Rect rectIn = that.AsRect();

            // Maps the output tile back to source coordinates. Rounding out and clipping to the
            // source keep the read within bounds.
            rectIn.Scale(1d / _ratioX, 1d / _ratioY);

            var rectInnerInSource = rectIn.AsInt32RectRoundOut().Intersect(Source.Bounds());

            // take pixels from source
            try
            {
                // Errors from the copy are swallowed, so the tile is then built from whatever the
                // scratch image already holds.
                Source.CopyPixels(rectInnerInSource, (IntPtr)blockBoundary,
                blockBoundary.BufferSize, blockBoundary.Stride);
            }
            catch (Exception)
            {
                // when possibility exists that a bitmap of Uri-source is not downloaded completely
            }

            // Byte offset of the tile in the destination, with 16 bytes per pixel for four 32-bit
            // float channels. It is measured from the tile position, not from sourceRect.X or
            // sourceRect.Y.
            int offset = (x * THRESHOLD_IN_INPIXELS) * 16 + (y * THRESHOLD_OUT_INPIXELS) * stride;

            // use SSE
            SSE.Supersampling_32f_C4R(blockBoundary.Buffer, blockBoundary.Stride,
                buffer + offset, stride,
            that, rectInnerInSource, _ratioX, _ratioY);
        }

        // Not reached if the resampling call throws, because this dispose is not in a finally
        // block.
        blockBoundary.Dispose();
    }
    #endregion

    #region Freezable members
    /// <summary>
    /// Creates a modifiable clone of this <see cref="SupersampledBitmap"/>, making deep copies of 
    /// this object's values. When copying this object's dependency property values, if a 
    /// dependency property is an expression, the new object will have the expression re-applied.
    /// </summary>
    public new SupersampledBitmap Clone()
    {
        return (SupersampledBitmap)base.Clone();
    }

    /// <summary>
    /// Creates a modifiable clone of this <see cref="T:System.Windows.Freezable" />, making deep copies of
    /// this object's current values. Resource references, data bindings, and animations are
    /// not copied, but their current values are.
    /// </summary>
    public new SupersampledBitmap CloneCurrentValue()
    {
        return (SupersampledBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // Copy other properties that are nor represented by dependency properties
        var source = (SupersampledBitmap)sourceBitmap;
        // The size, ratio and crop fields are copied here.
        _pixelWidth = source._pixelWidth;
        _pixelHeight = source._pixelHeight;
        _ratioX = source._ratioX;
        _ratioY = source._ratioY;
        _crop = source._crop;
    }
    #endregion
}
