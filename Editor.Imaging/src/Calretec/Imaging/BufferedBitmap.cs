/*
 * Keeps a bitmap's pixels in an aligned native buffer that it owns, so they can be written in
 * place and read back through CopyPixels. The constructors check the size and record the format,
 * DPI, palette and metadata in Initialize, then allocate the buffer through the overridable
 * Allocate. The copying constructor also fills the buffer from a BitmapSource. Writes go through
 * Lock, a write, AddDirtyRect and Unlock: locks are counted, dirty rectangles are combined by
 * union, and only the outermost Unlock with a non-empty dirty area calls WritePostscript. A clone
 * gets a fresh buffer holding a byte copy, and disposal releases the buffer.
 */
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Memory;

namespace Calretec.Imaging;

/// <summary>
/// A bitmap whose pixels are held in a native buffer, written through Lock/WritePixels/Unlock
/// much like a WriteableBitmap, and read back by CopyPixels.
/// </summary>
public class BufferedBitmap : CustomBitmap
{
    protected IBitmapBuffer _buffer;
    protected int _bytesPerPixel;
    protected int _pixelWidth;
    protected int _pixelHeight;
    /// <summary>
    /// DPI stays at 96 until Initialize or CopyCore sets it.
    /// </summary>
    protected double _dpiX = 96;
    protected double _dpiY = 96;
    protected PixelFormat _pixelFormat;
    protected BitmapPalette _palette;
    protected ImageMetadata _metadata;

    /// <summary>
    /// _lockCount counts nested Lock calls. _dirtyRect holds the union of the areas marked while
    /// locked. _ownerThread, when set, is the only thread that may lock.
    /// </summary>
    private int _lockCount;
    private Int32Rect _dirtyRect = Int32Rect.Empty;
    private Thread _ownerThread;

    protected BufferedBitmap()
    {
    }

    public BufferedBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment = 64, int widthAlignment = 1, int heightAlignment = 1)
    {
        Initialize(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, null, alignment, widthAlignment, heightAlignment);
    }

    /// <summary>
    /// The tile size becomes the width and height alignment, so the buffer is padded to whole
    /// tiles.
    /// </summary>
    public BufferedBitmap(int pixelWidth, int pixelHeight, PixelFormat pixelFormat, int alignment, Int32Size tile)
        : this(pixelWidth, pixelHeight, 96, 96, pixelFormat, null, alignment, tile.Width, tile.Height)
    {
    }

    /// <summary>
    /// Copies the whole source. The last argument lands in the full constructor's
    /// watchForThreadViolations parameter, so by default the creating thread becomes the owner.
    /// </summary>
    public BufferedBitmap(BitmapSource source, int alignment = 64, int widthAlignment = 1, int heightAlignment = 1, bool checkDownloaded = true)
        : this(source, new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight), alignment, widthAlignment, heightAlignment, checkDownloaded)
    {
    }

    public BufferedBitmap(BitmapSource source, Int32Rect sourceRect, int alignment, Int32Size tile)
        : this(source, sourceRect, alignment, tile.Width, tile.Height)
    {
    }

    /// <summary>
    /// Copies sourceRect of source into a new buffer. With watchForThreadViolations the bitmap
    /// remembers the creating thread and rejects writes from any other.
    /// </summary>
    public BufferedBitmap(BitmapSource source, Int32Rect sourceRect, int alignment = 64, int widthAlignment = 1, int heightAlignment = 1, bool watchForThreadViolations = true)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));
        // A source that is still downloading is rejected before anything is allocated.
        if (source.IsDownloading)
            throw new ArgumentException(nameof(source));

        ImageMetadata metadata = null;
        // Some sources throw NotSupportedException from Metadata; in that case the bitmap is built
        // with no metadata.
        try
        {
            metadata = source.Metadata;
        }
        catch (NotSupportedException)
        {
        }

        Initialize(sourceRect.Width, sourceRect.Height, source.DpiX, source.DpiY, source.Format, source.Palette, metadata, alignment, widthAlignment, heightAlignment);
        if (watchForThreadViolations)
            _ownerThread = Thread.CurrentThread;

        // The source writes straight into the native buffer using the buffer's stride; any padding
        // after each row is not written here.
        source.CopyPixels(sourceRect, _buffer.Buffer, _buffer.BufferSize, _buffer.Stride);
    }

    private void Initialize(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, ImageMetadata metadata, int alignment, int widthAlignment, int heightAlignment)
    {
        if (pixelWidth < 1)
            throw new ArgumentOutOfRangeException(nameof(pixelWidth));
        if (pixelHeight < 1)
            throw new ArgumentOutOfRangeException(nameof(pixelHeight));

        _pixelWidth = pixelWidth;
        _pixelHeight = pixelHeight;
        _dpiX = dpiX;
        _dpiY = dpiY;
        _pixelFormat = pixelFormat;
        _palette = palette;
        _metadata = metadata;
        // Bytes per pixel round the bit count up: 24 bits give 3 and a 1-bit format gives 1.
        _bytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;
        _buffer = Allocate(pixelWidth, pixelHeight, _bytesPerPixel, alignment, widthAlignment, heightAlignment);
    }

    /// <summary>
    /// Makes the native buffer; rows are aligned to alignment bytes and the size is rounded up to
    /// whole multiples of widthAlignment x heightAlignment pixels.
    /// </summary>
    protected virtual IBitmapBuffer Allocate(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment)
    {
        return new AlignedMemoryBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment);
    }

    #region Description

    public override int PixelWidth => _pixelWidth;

    public override int PixelHeight => _pixelHeight;

    public override PixelFormat Format => _pixelFormat;

    public override double DpiX => _dpiX;

    public override double DpiY => _dpiY;

    public override BitmapPalette Palette => _palette;

    public override ImageMetadata Metadata => _metadata;

    /// <summary>
    /// After disposal clears _buffer, Buffer reads IntPtr.Zero and Stride and BufferSize read 0.
    /// </summary>
    public virtual IntPtr Buffer => _buffer?.Buffer ?? IntPtr.Zero;

    public int Stride => _buffer?.Stride ?? 0;

    public int BufferSize => _buffer?.BufferSize ?? 0;

    public int BytesPerPixel => _bytesPerPixel;

    public bool IsLocked => _lockCount > 0;

    #endregion

    #region Writing

    /// <summary>
    /// The count goes up on each call, so a WritePixels made inside a caller's own Lock nests and
    /// the bitmap stays locked until the outermost Unlock. CheckThread throws for any thread other
    /// than a recorded owner.
    /// </summary>
    public void Lock()
    {
        WritePreamble();
        CheckThread();
        _lockCount++;
    }

    /// <summary>
    /// The last Unlock tells listeners (and WPF) that the dirty area changed.
    /// </summary>
    public void Unlock()
    {
        WritePreamble();
        if (_lockCount == 0)
            throw new InvalidOperationException();
        // Only the outermost Unlock publishes a change, and only if an area was marked dirty; the
        // dirty area is reset before WritePostscript is called.
        if (--_lockCount == 0 && !_dirtyRect.IsEmpty)
        {
            _dirtyRect = Int32Rect.Empty;
            WritePostscript();
        }
    }

    public void AddDirtyRect(Int32Rect dirtyRect)
    {
        WritePreamble();
        if (_lockCount == 0)
            throw new InvalidOperationException();
        // Parts outside the bitmap are dropped, and a rectangle lying wholly outside adds nothing.
        // Example: (90, 0, 20, 10) on a bitmap 100 pixels wide becomes (90, 0, 10, 10).
        dirtyRect = dirtyRect.Intersect(new Int32Rect(0, 0, _pixelWidth, _pixelHeight));
        if (dirtyRect.IsEmpty)
            return;
        _dirtyRect = _dirtyRect.IsEmpty ? dirtyRect : _dirtyRect.Union(dirtyRect);
    }

    public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
    {
        Int32Rect destinationRect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
        // IsInside rejects a destination with a negative origin or size, or one that reaches past
        // the bitmap.
        if (!IsInside(destinationRect))
            throw new ArgumentOutOfRangeException(nameof(sourceRect));
        // Locking here nests inside any lock the caller already holds, and the Unlock in finally
        // publishes the dirty area only if this is the outermost lock.
        Lock();
        try
        {
            // offset is the byte position of the destination's top-left pixel; CopyPixels is
            // allowed only the bytes that remain in the buffer from there on.
            int offset = destinationY * Stride + destinationX * _bytesPerPixel;
            source.CopyPixels(sourceRect, Buffer + offset, BufferSize - offset, Stride);
            AddDirtyRect(destinationRect);
        }
        finally
        {
            Unlock();
        }
    }

    public unsafe void WritePixels(Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
    {
        Int32Rect destinationRect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
        if (!IsInside(destinationRect))
            throw new ArgumentOutOfRangeException(nameof(sourceRect));
        int rowBytes = sourceRect.Width * _bytesPerPixel;
        // lastByte is one past the last source byte the copy reads: the start of the last row,
        // plus the X offset, plus one row. Example: rect (2, 1, 4, 3) with 4 bytes per pixel and
        // stride 64 gives 3*64 + 8 + 16 = 216.
        long lastByte = (long)(sourceRect.Y + sourceRect.Height - 1) * sourceBufferStride + sourceRect.X * _bytesPerPixel + rowBytes;
        // The size check is skipped when the height is zero, because nothing is then read.
        if (sourceRect.Height > 0 && lastByte > sourceBufferSize)
            throw new ArgumentException(nameof(sourceBufferSize));
        Lock();
        try
        {
            // Source bytes are indexed with this bitmap's bytes per pixel and copied raw, with no
            // format conversion.
            byte* src = (byte*)sourceBuffer + sourceRect.Y * sourceBufferStride + sourceRect.X * _bytesPerPixel;
            byte* dst = (byte*)Buffer + destinationY * Stride + destinationX * _bytesPerPixel;
            for (int y = 0; y < sourceRect.Height; y++)
            {
                System.Buffer.MemoryCopy(src, dst, rowBytes, rowBytes);
                src += sourceBufferStride;
                dst += Stride;
            }
            AddDirtyRect(destinationRect);
        }
        finally
        {
            Unlock();
        }
    }

    /// <summary>
    /// A zero-size rectangle counts as inside as long as its origin does not lie past the far
    /// edges.
    /// </summary>
    private bool IsInside(Int32Rect rect)
    {
        return rect.X >= 0 && rect.Y >= 0 && rect.Width >= 0 && rect.Height >= 0
            && rect.X + rect.Width <= _pixelWidth && rect.Y + rect.Height <= _pixelHeight;
    }

    private void CheckThread()
    {
        // When no owner has been recorded, any thread may lock.
        if (_ownerThread != null && _ownerThread != Thread.CurrentThread)
            throw new InvalidOperationException();
    }

    #endregion

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        if (!IsInside(sourceRect))
            throw new ArgumentOutOfRangeException(nameof(sourceRect));
        // Row bytes are computed from bits so that formats below 8 bits per pixel copy whole
        // bytes: 10 pixels at 1 bit give 2 bytes.
        int rowBytes = (sourceRect.Width * _pixelFormat.BitsPerPixel + 7) / 8;
        // The last row needs only rowBytes, not a full stride, so a tightly sized destination is
        // accepted. Example: height 3, stride 40 and rowBytes 30 need 2*40 + 30 = 110 bytes.
        if (sourceRect.Height > 0 && (long)(sourceRect.Height - 1) * stride + rowBytes > bufferSize)
            throw new ArgumentException(nameof(bufferSize));
        // For sub-byte formats the X offset is truncated to whole bytes, so the copy starts at the
        // byte that holds the first pixel.
        byte* src = (byte*)Buffer + sourceRect.Y * Stride + (sourceRect.X * _pixelFormat.BitsPerPixel) / 8;
        byte* dst = (byte*)buffer;
        for (int y = 0; y < sourceRect.Height; y++)
        {
            System.Buffer.MemoryCopy(src, dst, rowBytes, rowBytes);
            src += Stride;
            dst += stride;
        }
    }

    /// <summary>
    /// The copy owns its own buffer with the same pixels.
    /// </summary>
    protected override unsafe void CopyCore(CustomBitmap source, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(source, useCurrentValue, willBeFrozen);
        var bitmap = (BufferedBitmap)source;
        _bytesPerPixel = bitmap._bytesPerPixel;
        _pixelWidth = bitmap._pixelWidth;
        _pixelHeight = bitmap._pixelHeight;
        _dpiX = bitmap._dpiX;
        _dpiY = bitmap._dpiY;
        _pixelFormat = bitmap._pixelFormat;
        _palette = bitmap._palette;
        _metadata = bitmap._metadata;
        if (bitmap._buffer != null)
        {
            // The clone gets a new buffer built from the original's byte size and stride with
            // alignment 64, then filled by a byte copy, so clone and original never share memory.
            _buffer = new AlignedMemoryBuffer(bitmap._buffer.BufferSize, bitmap._buffer.Stride, 64);
            System.Buffer.MemoryCopy((void*)bitmap._buffer.Buffer, (void*)_buffer.Buffer, _buffer.BufferSize, bitmap._buffer.BufferSize);
        }
    }

    /// <summary>
    /// The buffer object frees its own native memory, also when it is finalized.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        // Clearing the field makes Buffer, Stride and BufferSize report zero afterwards.
        _buffer?.Dispose();
        _buffer = null;
        base.DisposeManagedResources();
    }
}
