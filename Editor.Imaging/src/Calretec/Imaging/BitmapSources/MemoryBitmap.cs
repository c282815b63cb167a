/*
 * Holds pixels in an aligned memory buffer whose size is rounded up to whole tiles and, for the
 * tile-and-border constructors, padded with a margin on every side. The tile-and-border
 * constructor lays out that buffer itself and records how many bytes come before the first image
 * pixel. Buffer adds that count, so callers address pixel (0,0) directly and reach border pixels
 * at negative offsets. The other constructors leave the layout to BufferedBitmap and the offset at
 * zero. WritePixels copies a region of another bitmap into the buffer block by block, optionally
 * running one parallel task per row of blocks.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;
using System.Windows;
using System.Windows.Media.Effects;
using System.Threading.Tasks;

namespace Calretec.Imaging.BitmapSources;

public class MemoryBitmap : BufferedBitmap
{
    /// <summary>
    /// objectCounter goes up in every constructor and down in the finalizer, so it counts instances
    /// not yet finalized. objectInitCounter only grows and supplies ObjectIndex, a 1-based creation
    /// number. The region-copy constructor chains to the tile-and-border one, so it is counted
    /// once.
    /// </summary>
    static int objectCounter = 0;
    static int objectInitCounter = 0;

    protected MemoryBitmap()
    {
        ObjectIndex = ++objectInitCounter;
        objectCounter++;
    }

    int ObjectIndex;

    /// <summary>
    /// Byte distance from the start of the allocation to the first image pixel. It stays zero for
    /// bitmaps built without a border.
    /// </summary>
    int _BorderOffsetBytes;
    Int32Size _tile;
    Int32Size _border;

    ~MemoryBitmap()
    {
        objectCounter--;
    }

    public MemoryBitmap(int pixelWidth, int pixelHeight, PixelFormat pixelFormat, int alignment, Int32Size tile, Int32Size border)
    {
        alignment = 16;

        objectCounter++;
        ObjectIndex = ++objectInitCounter;

        Tile = tile;
        Border = border;

        _pixelWidth = pixelWidth;
        _pixelHeight = pixelHeight;
        _dpiX = 96;
        _dpiY = 96;
        _pixelFormat = pixelFormat;
        _palette = null;
        _metadata = null;

        // Bytes per pixel are rounded up from bits, so 24 bits give 3 and 1 bit gives 1.
        _bytesPerPixel = (_pixelFormat.BitsPerPixel + 7) / 8;

        // The left border is padded to whole alignment units, so the first image pixel of each row
        // lands on an alignment boundary relative to the buffer start. A 2-pixel border at 4 bytes
        // per pixel takes 8 bytes, rounded up to 16.
        int borderOffsetBytes = (Border.Width * _bytesPerPixel + alignment - 1) / alignment * alignment;

        // Width is rounded up to whole tiles, so 100 pixels with 32-pixel tiles become 128. A zero
        // tile width divides by zero.
        int tileWidth = ((pixelWidth + Tile.Width - 1) / Tile.Width) * Tile.Width;


        // Stride covers the tiled width plus the right border, rounded up to the alignment, plus
        // the padded left border. Continuing the example, (128 + 2) × 4 = 520 bytes round to 528,
        // and 528 + 16 gives 544.
        int stride = ((tileWidth + Border.Width) * _bytesPerPixel + alignment - 1) / alignment * alignment + borderOffsetBytes;


        int tileHeight = ((pixelHeight + Tile.Height - 1) / Tile.Height) * Tile.Height;


        // Border rows are added above and below the image. 50 rows with 32-row tiles become 64,
        // and adding 2 × 2 border rows gives 68 rows of 544 bytes, 36,992 bytes in all.
        int bufferHeight = tileHeight + Border.Height * 2;

        int size = stride * bufferHeight;
        // The first image pixel sits after the top border rows and the padded left border, at 2 ×
        // 544 + 16 = 1,104 bytes in.
        _BorderOffsetBytes = Border.Height * stride + borderOffsetBytes;

        _buffer = new AlignedMemoryBuffer(size, stride, alignment);
    }

    public MemoryBitmap(BitmapSource source, Int32Rect sourceRect, int alignment, Int32Size tile, Int32Size border) 
        : this(sourceRect.Width, sourceRect.Height, source.Format, alignment, tile, border) 
    {
        // The requested region grows to whole tiles and then by the border, all in source
        // coordinates. Only the part inside the source is read, so tile padding or border that
        // falls beyond the source edges is not written by this copy.
        var tiledRect = new Int32Rect( sourceRect.X, sourceRect.Y, (sourceRect.Width + Tile.Width - 1) / Tile.Width * Tile.Width, (sourceRect.Height + Tile.Height - 1) / Tile.Height * Tile.Height);

        // Border Rect is the same as Destination
        var borderRect = tiledRect.Inflate(Border.Width, Border.Height, Border.Width, Border.Height);
        var rect = new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight);

        int sourceClippedX, sourceClippedY, sourceClippedWidth, sourceClippedHeight;

        var clipRect = borderRect.Intersect(rect, out sourceClippedX, out sourceClippedY, out sourceClippedWidth, out sourceClippedHeight);

        // Where the clipped area starts relative to the first image pixel, negative inside the
        // border; the left border is rounded up to the alignment, so Buffer, not the raw buffer
        // pointer plus the border width, marks where tiledRect's origin goes.
        int destinationXoffset = clipRect.X - tiledRect.X;
        int destinationYoffset = clipRect.Y - tiledRect.Y;
        int bytesPerPixel = Format.BytesPerPixel();
        int bufferStride = Stride;
        // When the border lies inside the source, the offsets are negative. Suppose the clipped
        // area starts 2 pixels left of and 2 rows above the region, at 4 bytes per pixel. The copy
        // then begins 8 bytes plus two strides before Buffer.
        int destinationOffset = destinationXoffset * bytesPerPixel + destinationYoffset * bufferStride;

        source.CopyPixels(clipRect, Buffer + destinationOffset, BufferSize, Stride);
    }

    public MemoryBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment, Int32Size tileSize) :
        base(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, alignment, tileSize.Width, tileSize.Height)
    {
        objectCounter++;
        ObjectIndex = ++objectInitCounter;
    }

    public MemoryBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment = 64) :
        base(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, alignment)
    {
        objectCounter++;
        ObjectIndex = ++objectInitCounter;
    }

    public MemoryBitmap(BitmapSource source, int alignment, Int32Size tileSize) : 
        base(source, alignment, tileSize.Width, tileSize.Height) 
    {
        objectCounter++;
        ObjectIndex = ++objectInitCounter;
    }

    public MemoryBitmap(BitmapSource source, Int32Rect sourceRect, int alignment, Int32Size tileSize) : 
        base(source, sourceRect, alignment, tileSize.Width, tileSize.Height)
    {
        objectCounter++;
        ObjectIndex = ++objectInitCounter;
    }

    public MemoryBitmap(BitmapSource source, Int32Rect sourceRect, int alignment) : 
        base(source, sourceRect, alignment)
    {
        objectCounter++;
        ObjectIndex = ++objectInitCounter;
    }

    public MemoryBitmap(BitmapSource source, int alignment = 64) : 
        base(source, alignment)
    {
        objectCounter++;
        ObjectIndex = ++objectInitCounter;
    }

    /// <summary>
    /// Points past the top border rows and the padded left border, at the first image pixel. For
    /// bitmaps with no border offset it equals the base pointer.
    /// </summary>
    public override IntPtr Buffer
    {
        get
        {
            return base.Buffer + _BorderOffsetBytes;
        }
    }

    public Int32Size Tile { get => _tile; set => _tile = value; }
    public Int32Size Border { get => _border; set => _border = value; }

    #region Overriden Methods
    /// <summary>
    /// Builds the storage from the pixel size, bytes per pixel and all three alignments, passing
    /// each of them to AlignedMemoryBuffer.
    /// </summary>
    protected override IBitmapBuffer Allocate(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment)
    {
        return new AlignedMemoryBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment);
    }
    #endregion

    public MemoryBitmap Clone()
    {
        return (MemoryBitmap)base.Clone();
    }

    public MemoryBitmap CloneCurrentValue()
    {
        return (MemoryBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// The base copies the whole buffer, border included, so the copy needs the same border
    /// offset for Buffer to point at its first image pixel.
    /// </summary>
    protected override void CopyCore(CustomBitmap source, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(source, useCurrentValue, willBeFrozen);
        var bitmap = (MemoryBitmap)source;
        _BorderOffsetBytes = bitmap._BorderOffsetBytes;
        _tile = bitmap._tile;
        _border = bitmap._border;
    }

    /// <summary>
    /// Destination coordinates are pixels relative to Buffer and are not clipped, so the copied
    /// region has to fit in the buffer. A tile size of zero means one block spanning the bitmap's
    /// whole width or height.
    /// </summary>
    public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY, int tileWidth, int tileHeight, bool parallel = false)
    {
        int destinationOffset = destinationY * Stride + destinationX * _bytesPerPixel;

        if(tileWidth == 0) tileWidth = PixelWidth;
        if(tileHeight == 0) tileHeight = PixelHeight;

        // Block counts round up, so a 100-pixel-wide region in 32-pixel blocks gives 4 columns,
        // the last one 4 pixels wide.
        int xBlocks = (sourceRect.Width + tileWidth - 1) / tileWidth;

        int yBlocks = (sourceRect.Height + tileHeight - 1) / tileHeight;

        if (parallel)
        {
            // Each iteration handles one row of blocks. Different rows of blocks write different
            // destination rows, so the tasks never write the same bytes.
            Parallel.For(0, yBlocks, y =>
            {
                int yPosition = y * tileHeight;
                for (int x = 0; x < xBlocks; x++)
                {
                    int xPosition = x * tileWidth;

                    Int32Rect tileRect = new Int32Rect(sourceRect.X + xPosition, sourceRect.Y + yPosition, tileWidth, tileHeight);

                    // The last block in each row and column is shortened to stop at the edge of
                    // sourceRect, or of the source where that comes first.
                    tileRect.Width = IntHelper.Min(tileWidth, IntHelper.Min(sourceRect.X + sourceRect.Width, source.PixelWidth) - tileRect.X);
                    tileRect.Height = IntHelper.Min(tileHeight, IntHelper.Min(sourceRect.Y + sourceRect.Height, source.PixelHeight) - tileRect.Y);

                    int tileDestinationOffset = destinationOffset + xPosition * _bytesPerPixel + yPosition * Stride;
                    source.CopyPixels(tileRect, Buffer + tileDestinationOffset, BufferSize - tileDestinationOffset, Stride);
                }
            });
        }
        else
        {
            // Walks the blocks in the same order as the parallel path, but advances the positions
            // by adding the block size instead of multiplying.
            int yPosition= 0;
            for (int y = 0; y < yBlocks; y++)
            {
                int xPosition = 0;

                for (int x = 0; x < xBlocks; x++)
                {
                    int tileDestinationOffset = destinationOffset + xPosition * _bytesPerPixel + yPosition * Stride;

                    Int32Rect tileRect = new Int32Rect(sourceRect.X + xPosition, sourceRect.Y + yPosition, tileWidth, tileHeight);
                    tileRect.Width = IntHelper.Min(tileWidth, IntHelper.Min(sourceRect.X + sourceRect.Width, source.PixelWidth) - tileRect.X);
                    tileRect.Height = IntHelper.Min(tileHeight, IntHelper.Min(sourceRect.Y + sourceRect.Height, source.PixelHeight) - tileRect.Y);

                    source.CopyPixels(tileRect, Buffer + tileDestinationOffset, BufferSize - tileDestinationOffset, Stride);
                    xPosition += tileWidth;
                }


                yPosition += tileHeight;
            }
        }

    }
}

public static class MemoryBitmapExtensions
{
    public static MemoryBitmap AsMemoryBitmap(this BitmapSource source, int alignment = 16, int widthAlignment = 1, int heightAlignment = 1)
    {
        // widthAlignment and heightAlignment become the tile size handed to the base class.
        return new MemoryBitmap(source, alignment, new Int32Size(widthAlignment, heightAlignment));
    }
}
