/*
 * Holds the pixels for one rectangle of a source image in a buffered bitmap that is allocated only
 * on demand. A tile has its own rectangle and an enclosing rectangle that adds overlap around it.
 * Load allocates a bitmap the size of the enclosing rectangle and Unload drops it; the buffer
 * properties and pixel methods forward to that bitmap. The factory builds tiles whose overlap
 * rectangle equals their own rectangle.
 */
namespace Calretec.Imaging.BitmapSources
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class BufferedBitmapTile : IBitmapTile
    {
        private BufferedBitmap bitmap;
        private Int32Rect sourceRect;
        private Int32Rect sourceRectWithOverlap;
        private PixelFormat pixelFormat;
        private BitmapPalette palette;
        /// <summary>
        /// How far the overlap rectangle reaches left of and above the tile. A tile at X 100 with
        /// an overlap rectangle at X 92 gives overlapX 8.
        /// </summary>
        private int overlapX;
        private int overlapY;

        public BufferedBitmapTile(Int32Rect sourceRect, PixelFormat pixelFormat, BitmapPalette palette)
        {
            this.palette = palette;
            this.sourceRect = sourceRect;
            sourceRectWithOverlap = sourceRect;
            this.pixelFormat = pixelFormat;
            overlapX = overlapY = 0;
        }

        public BufferedBitmapTile(Int32Rect sourceRect, Int32Rect sourceRectWithOverlap, PixelFormat pixelFormat, BitmapPalette palette)
        {
            this.palette = palette;
            this.sourceRect = sourceRect;
            this.sourceRectWithOverlap = sourceRectWithOverlap;
            this.pixelFormat = pixelFormat;
            overlapX = sourceRect.X - sourceRectWithOverlap.X;
            overlapY = sourceRect.Y - sourceRectWithOverlap.Y;
        }

        #region IBitmapTile

        public Int32Rect SourceRect => sourceRect;
        public Int32Rect SourceRectWithOverlap => sourceRectWithOverlap;
        /// <summary>
        /// These forward to the loaded bitmap, so they are valid only while IsLoaded is true.
        /// </summary>
        public nint Buffer => bitmap.Buffer;
        public int BufferSize => bitmap.BufferSize;
        public int BufferStride => bitmap.Stride;
        public bool IsLoaded => bitmap != null;

        /// <summary>
        /// Throws when the tile is already loaded, so Load and Unload calls must alternate.
        /// </summary>
        public void Load(bool init = false)
        {
            if (bitmap != null)
                throw new InvalidOperationException(nameof(IsLoaded));

            // The bitmap covers the overlap rectangle, so tile-local pixel coordinates start at
            // its top-left, not at SourceRect.
            bitmap = new BufferedBitmap(sourceRectWithOverlap.Width, sourceRectWithOverlap.Height, 96, 96, pixelFormat, palette, 16, 1, 1);
        }

        public void Unload()
        {
            if (bitmap == null)
                throw new InvalidOperationException(nameof(IsLoaded));

            bitmap = null;
        }

        public void CopyPixels(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // Unlike the write methods, copying from an unloaded tile is skipped and leaves the
            // caller's buffer untouched.
            if (IsLoaded is false)
                return;

            bitmap.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
        {
            bitmap.WritePixels(sourceRect, source, destinationX, destinationY);
        }

        public void WritePixels(Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
        {
            bitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
        }

        public void WritePixels(Int32Rect sourceRect, IBitmapTile source, int destinationX, int destinationY)
        {
            // Reads straight from the other tile's buffer, so that tile must be loaded as well.
            bitmap.WritePixels(sourceRect, source.Buffer, source.BufferSize, source.BufferStride, destinationX, destinationY);
        }

        #endregion IBitmapTile
    }

    public class BufferedBitmapTileFactory : IBitmapTileFactory<BufferedBitmapTile>
    {
        #region IBitmapTileFactory<BufferedBitmapTile>

        public BufferedBitmapTile Create(Int32Rect rect, PixelFormat pixelFormat, BitmapPalette palette)
            => new BufferedBitmapTile(rect, pixelFormat, palette);

        #endregion IBitmapTileFactory<BufferedBitmapTile>
    }
}
