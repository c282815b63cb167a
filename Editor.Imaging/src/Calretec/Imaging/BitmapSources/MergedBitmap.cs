/*
 * Presents an Rgb24 colour bitmap and a Gray8 bitmap as one Bgra32 image, taking colour from the
 * first source and alpha from the second. Size and DPI come from the first source. The second is
 * read over the same rectangle and stretched when its extracted size differs. Pixels are built on
 * demand in CopyPixelsCore, read from each source's own buffer where it exposes one, otherwise
 * from a temporary copy that is disposed afterwards.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class MergedBitmap : CustomBitmap
{
    BitmapSource _source1;
    BitmapSource _source2;

    PixelFormat _pixelFormat;

    public MergedBitmap(BitmapSource source1, BitmapSource source2)
    {
        _source1 = source1;
        _source2 = source2;

        // Only this pair of formats sets a format. For any other pair, Format stays at its default
        // value and CopyPixelsCore writes nothing.
        if (_source1.Format == PixelFormats.Rgb24 && _source2.Format == PixelFormats.Gray8)
        {
            _pixelFormat = PixelFormats.Bgra32;
        }
    }

    protected MergedBitmap()
    {
    }

    public BitmapSource Source1
    {
        get { return _source1; }
    }

    public BitmapSource Source2
    {
        get { return _source2; }
    }

    public override double DpiX
    {
        get
        {
            return _source1.DpiX;
        }
    }
    public override double DpiY
    {
        get
        {
            return _source1.DpiY;
        }
    }

    public override PixelFormat Format
    {
        get
        {
            return _pixelFormat;
        }
    }

    public override int PixelWidth
    {
        get
        {
            return _source1.PixelWidth;
        }
    }

    public override int PixelHeight
    {
        get
        {
            return _source1.PixelHeight;
        }
    }

    public override BitmapPalette Palette
    {
        get
        {
            return null;
        }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        IppImage source2;
        IppImage tempSource1;
        IppImage tempSource2;

        source2 = null;

        tempSource1 = null;

        // The destination is addressed from its own origin, so the work rectangle has the
        // requested size at 0,0.
        Int32Rect overallRect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

        nint source1Buffer;
        int source1Stride;
        if (!_source1.TryGetBuffer(sourceRect, out source1Buffer, out source1Stride))
        {
            tempSource1 = new IppImage(_source1, sourceRect);
            source1Buffer = tempSource1;
            source1Stride =  tempSource1.Stride;
        }

        nint source2Buffer;
        int source2Stride;
        // Direct access to the second source's buffer is tried only when its size equals the first
        // source's. Otherwise the second source is always copied out and, where needed, resampled.
        bool sameSize = _source2.PixelWidth == _source1.PixelWidth && _source2.PixelHeight == _source1.PixelHeight;
        if (!sameSize || !_source2.TryGetBuffer(sourceRect, out source2Buffer, out source2Stride))
        {
            tempSource2 = new IppImage(_source2, sourceRect);

            // A copied region of the wrong size is resized with linear interpolation into a new
            // one-channel 8-bit image of the requested size. The extracted copy is released at
            // once.
            if( tempSource2.Width == overallRect.Width  && tempSource2.Height == overallRect.Height)
            {
                source2 = tempSource2;
            }
            else
            {
                source2 = new IppImage(overallRect.Width, overallRect.Height, IppFormat.ippFormat_8u_C1, new Int32Thickness(), true);
                IPP.ResizeLinear_8u_C1R(tempSource2, tempSource2.Size, tempSource2.Stride, source2, source2.Size, source2.Stride);
                tempSource2.Dispose();
            }

            source2Buffer = source2;
            source2Stride = source2.Stride;
        }

        if (_source1.Format == PixelFormats.Rgb24 && _source2.Format == PixelFormats.Gray8)
        {
            // Writes the three colour bytes in reversed order, turning RGB into BGR in each 4-byte
            // destination pixel. The gray copy then fills byte 3 of each pixel, which is the alpha
            // byte in Bgra32.
            IPP.SwapChannels_8u_C3C4R(source1Buffer, source1Stride, buffer, stride, overallRect, [2, 1, 0], 255);
            
            IPP.Copy_8u_C1C4R(source2Buffer, source2Stride, buffer + 3, stride, overallRect);
        }

        // source2 stays null when the second source's buffer was used directly, so only copies
        // made in this method are disposed.
        tempSource1?.Dispose();

        source2?.Dispose();
    }

    public new MergedBitmap Clone()
    {
        return (MergedBitmap)base.Clone();
    }

    public new MergedBitmap CloneCurrentValue()
    {
        return (MergedBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (MergedBitmap)sourceBitmap;
        // The copy shares the two source bitmaps with the original instead of duplicating them.
        _source1 = source._source1;
        _source2 = source._source2;
        _pixelFormat = source._pixelFormat;
    }
}
