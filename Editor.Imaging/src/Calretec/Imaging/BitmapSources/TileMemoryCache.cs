/*
 * Contracts for tiled bitmap storage: a factory builds a tile from a rectangle, pixel format and
 * palette. Each tile reports its rectangles and loaded state, can be loaded and unloaded, and
 * exposes its raw buffer with size and stride. Pixels leave a tile through CopyPixels and enter
 * through WritePixels overloads taking a BitmapSource, a raw buffer or another tile.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
    public interface IBitmapTileFactory<T>
        where T : IBitmapTile
    {
        T Create(Int32Rect rect, PixelFormat pixelFormat, BitmapPalette palette);
    };

    public interface IBitmapTile
    {
        bool IsLoaded { get; }
        Int32Rect SourceRect { get; }
        Int32Rect SourceRectWithOverlap { get; }
     
        void Load(bool init = false);
        void Unload();

        // low-level functions
        public nint Buffer { get; }
        public int BufferSize { get; }
        public int BufferStride { get; }
        /// <summary>
        /// The destination buffer is laid out with the caller's stride, which may differ from
        /// BufferStride.
        /// </summary>
        public void CopyPixels(Int32Rect sourceRect, nint buffer, int bufferSize, int stride);
        public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY);
        public void WritePixels(Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY);
        public void WritePixels(Int32Rect sourceRect, IBitmapTile source, int destinationX, int destinationY);
    }
}
