/*
 * Lays out a 2D pixel image inside one aligned native block, with optional borders on each side
 * and with width and height padded up to tile multiples. The constructor sizes the block through
 * ComputeBufferSize. It then derives the row stride back from the allocated length, along with the
 * offset of the first interior pixel. The accessors add coordinates to that offset, so (0, 0) is
 * the top-left non-border pixel and negative coordinates reach into the border.
 */
using Calretec.Imaging.Memory;

namespace Calretec.Imaging.BitmapSources;

public class AlignedBuffer2D : AlignedMemory, IBitmapBuffer
{
    private int _stride;

    private int _bytesPerPixel;

    private int _borderLeft;

    private int _borderRight;

    private int _borderTop;

    private int _borderBottom;

    private int _startOffset;

    private int _width;

    private int _height;

    private int _tileWidth;

    private int _tileHeight;

    public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, bool addTrace = false) : this(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, 0, 0, 0, 0, addTrace)
    {
    }

    public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, int border, bool addTrace = false) : this(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, border, border, border, border, addTrace)
    {
    }

    public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, int borderWidth, int borderHeight, bool addTrace = false) : this(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, borderWidth, borderHeight, borderWidth, borderHeight, addTrace)
    {
    }

    public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, int borderLeft, int borderTop, int borderRight, int borderBottom, bool addTrace = false) : base(ComputeBufferSize(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, borderLeft, borderTop, borderRight, borderBottom), alignment, addTrace)
    {
        _borderLeft = borderLeft;
        _borderTop = borderTop;
        _borderRight = borderRight;
        _borderBottom = borderBottom;
        _width = pixelWidth;
        _height = pixelHeight;
        _tileWidth = widthAlignment;
        _tileHeight = heightAlignment;
        _bytesPerPixel = bytesPerPixel;

        // Dividing the total length by the padded row count recovers the row size from
        // ComputeBufferSize. Example: 100x50 pixels, 4 bytes per pixel, alignment 16, 8x8 tiles
        // and border 2 give 432-byte rows and 60 rows, so 25920 bytes, stride 432 and start offset
        // 16 + 2 * 432 = 880.
        _stride = ByteLength / (Align(pixelHeight, heightAlignment) + (borderTop + borderBottom));
        _startOffset = Align(borderLeft * bytesPerPixel, alignment) + borderTop * _stride;
    }

    /// <summary>
    /// Rounds val up to the next multiple of alignment, e.g. Align(13, 8) = 16; alignment must be
    /// positive.
    /// </summary>
    public static int Align(int val, int alignment)
    {
        return (val + alignment - 1) / alignment * alignment;
    }

    public static int ComputeBufferSize(int width, int height, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, int borderLeft, int borderTop, int borderRight, int borderBottom)
    {
        // The left border is rounded to an aligned byte count so the first interior pixel of each
        // row stays aligned. The right border joins the width before tile rounding.
        int startOffset = Align(borderLeft * bytesPerPixel, alignment);
        return (Align(Align(width + borderRight, widthAlignment) * bytesPerPixel, alignment) + startOffset) * (Align(height, heightAlignment) + (borderTop + borderBottom));
    }

    public int Stride => _stride;

    public int BorderLeft => _borderLeft;

    public int BorderRight => _borderRight;

    public int BorderTop => _borderTop;

    public int BorderBottom => _borderBottom;

    public int Width => _width;

    public int Height => _height;

    public int TileWidth => _tileWidth;

    public int TileHeight => _tileHeight;

    public nint Buffer => DangerousGetHandle() + _startOffset;

    public nint GetBufferAtRow(int y)
    {
        return DangerousGetHandle() + _startOffset + y * _stride;
    }

    public nint GetBufferAtPixel(int x, int y)
    {
        return DangerousGetHandle() + _startOffset + y * _stride + x * _bytesPerPixel;
    }

    public nint GetBufferAtTile(int x, int y)
    {
        // Tile coordinates are scaled by the tile size, so tile (1, 2) starts at pixel (TileWidth,
        // 2 * TileHeight).
        return DangerousGetHandle() + _startOffset + y * _tileHeight * _stride + x * _tileWidth * _bytesPerPixel;
    }

    public int StartOffset => _startOffset;

    public int BufferSize => base.ByteLength;
}
