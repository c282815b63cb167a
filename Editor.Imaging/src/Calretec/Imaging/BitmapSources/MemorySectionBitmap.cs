/*
 * A BufferedBitmap whose pixels live in a MemorySectionBuffer, with that buffer's Section handle
 * exposed as a property. The constructor that takes a source copies the whole source rectangle and
 * passes checkDownloaded on to the base.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources;

public class MemorySectionBitmap : BufferedBitmap
{
    protected MemorySectionBitmap() : base()
    {
    }

    public MemorySectionBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment = 16, int widthAlignment = 1, int heightAlignment = 1) : 
        base(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, alignment, widthAlignment, heightAlignment)
    {
    }
        
    public MemorySectionBitmap(BitmapSource source, int alignment = 16, int widthAlignment = 1, int heightAlignment = 1, bool checkDownloaded = true) :
        base(source, new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight), alignment, widthAlignment, heightAlignment, checkDownloaded)
    {
    }

    #region Overriden Methods
    /// <summary>
    /// Only the pixel size, bytes per pixel and alignment reach the section buffer. widthAlignment
    /// and heightAlignment are not passed on, so no size rounding happens here.
    /// </summary>
    protected override IBitmapBuffer Allocate(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment)
    {
        return new MemorySectionBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment);
    }
    #endregion

    public nint Section
    {
        get
        {
            // The cast throws InvalidCastException if _buffer holds any other kind of buffer.
            return ((MemorySectionBuffer)_buffer).Section;
        }
    }

    public new MemorySectionBitmap Clone()
    {
        return (MemorySectionBitmap)base.Clone();
    }

    public new MemorySectionBitmap CloneCurrentValue()
    {
        return (MemorySectionBitmap)base.CloneCurrentValue();
    }
}
