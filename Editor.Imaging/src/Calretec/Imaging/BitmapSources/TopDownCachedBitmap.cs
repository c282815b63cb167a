/*
 * Serves pixel requests from a wrapped source through a band of cached rows that only moves
 * downward. Each requested row that lies below the band makes the band step down by whole band
 * heights, and each step refills it from the source. The row is then copied from the band into the
 * caller's buffer. The band position persists between calls, so requests should come in
 * top-to-bottom order. After each request a progress percentage is raised, but only when it
 * differs from the last value.
 */
using System.Windows.Media.Imaging;
using MemoryUtil = Calretec.Imaging.Memory.MemoryUtil;

namespace Calretec.Imaging.BitmapSources;

public class TopDownCachedBitmap : ChainedBitmap
{
    /// <summary>
    /// First image row held in the band, which covers rows currentLocation through currentLocation
    /// plus band height minus one.
    /// </summary>
    int currentLocation;
    MemoryBitmap buffer;
    int previousProgress;

    protected TopDownCachedBitmap() { }

    public TopDownCachedBitmap(BitmapSource source, int bufferSizeInRows) : base(source)
    {
        // The band is capped at the image height, so asking for 256 rows on a 100-row source gives
        // a 100-row band.
        var bufferHeight = Math.Min(bufferSizeInRows, source.PixelHeight);

        buffer = new MemoryBitmap
            (source.PixelWidth, bufferHeight, 96, 96, source.Format, null, 64, new Int32Size(32, 32));
        // Starting one band above row 0 means a first request for row 0 passes the refill test (0
        // >= -h + h) and moves the band to row 0.
        currentLocation = -buffer.PixelHeight;
        buffer.Freeze();
    }

    public event TypedEventHandler<TopDownCachedBitmap, int>? ProgressPercentageChanged;

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        ThrowIfDisposed();

        var sourceBounds = sourceRect;

        var copyOffset = 0;

        for (var i = 0; i < sourceBounds.Height; ++i)
        {
            var effectiveRect = new Int32Rect(sourceBounds.X, sourceBounds.Y + i, sourceBounds.Width, 1);

            // With a 64-row band at row 0, a request for row 130 refills the band at 64 and then
            // again at 128.
            while (effectiveRect.Y >= currentLocation + this.buffer.PixelHeight)
            {
                currentLocation += this.buffer.PixelHeight;
                var copyBounds = new Int32Rect(0, currentLocation, PixelWidth, this.buffer.PixelHeight);
                // Clipping to the image keeps the last band from reading past the bottom row, so
                // it may be shorter than the buffer.
                copyBounds = copyBounds.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight));

                const int taskWidth = 1024 * 4;
                var taskHeight = this.buffer.PixelHeight;
                Parallel.For
                (
                    0,
                    (this.buffer.PixelWidth + taskWidth - 1) / taskWidth,
                    _ =>
                    {
                        base.CopyPixelsCore(copyBounds, this.buffer.Buffer, this.buffer.BufferSize, this.buffer.Stride);
                    }
                );
            }

            // The source address is the column times bytes per pixel, plus the row within the band
            // times the band stride. With 16-byte pixels, X 10 and row 130 in a band at 128, that
            // is 160 bytes plus 2 strides.
            MemoryUtil.CopyUnmanagedMemory
            (
                this.buffer.Buffer + (effectiveRect.X * this.buffer.BytesPerPixel + (effectiveRect.Y - currentLocation) * this.buffer.Stride),
                buffer + copyOffset,
                effectiveRect.Width * this.buffer.BytesPerPixel
            );

            // Destination rows advance by the caller's stride, which can differ from the band's
            // stride.
            copyOffset += stride;
        }

        // The percentage uses the request's top row: on a 101-row image, a request starting at row
        // 50 gives 50 / 100 * 100 = 50.
        var newProgress = (int)Math.Round((double)sourceBounds.Y / (PixelHeight - 1) * 100);
        if (previousProgress != newProgress)
        {
            previousProgress = newProgress;
            ProgressPercentageChanged?.Invoke(this, newProgress);
        }
    }

    protected override void DisposeManagedResources()
    {
        buffer.Dispose();
        base.DisposeManagedResources();
    }

    public new TopDownCachedBitmap Clone() => (TopDownCachedBitmap)base.Clone();
    public new TopDownCachedBitmap CloneCurrentValue() => (TopDownCachedBitmap)base.CloneCurrentValue();

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (TopDownCachedBitmap)sourceBitmap;
        buffer = new MemoryBitmap
            (source.buffer.PixelWidth, source.buffer.PixelHeight, 96, 96, source.buffer.Format, null, 64, new Int32Size(32, 32));
        // The new buffer is empty, so the first request refills from row 0.
        currentLocation = -buffer.PixelHeight;
        buffer.Freeze();
        // Carrying over the last percentage keeps the clone from raising again a value its source
        // already reported.
        previousProgress = source.previousProgress;
    }
}
