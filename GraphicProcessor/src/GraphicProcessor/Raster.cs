/*
 * Holds a pixel buffer allocated through MemoryManager.MManager together with its size, row stride
 * and WPF pixel format, and converts between that buffer and BitmapSource. FromBitmapSource
 * allocates the buffer and copies pixels in, while ToBitmapSource and ToBitmapSourceCopy build
 * bitmaps from it. Dispose or the finalizer returns the buffer to the same manager using Stride
 * times Height as its size. Those fields must therefore still describe the allocation when it is
 * freed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using uCoreServices.MemoryManager;

namespace GraphicProcessor
{
    /// <summary>
    /// Raster — сырое растровое изображение в unmanaged памяти.
    /// </summary>
    public class Raster : IDisposable
    {
        public unsafe nint Pointer;
        public int   Width;
        public int   Height;
        public int   Stride;
        public bool RGB;
        public string Tag;
        public int   TextureSize;
        public PixelFormat PixelFormat = PixelFormats.Default;

        private bool _disposed;

        public Raster(string tag) => Tag = tag;

        public bool Disposed => _disposed;

        public static void Release(Raster raster) => raster.Dispose();

        /// <summary>
        /// Builds the bitmap directly from Pointer at 96 dpi, expecting the buffer to hold Height
        /// times Stride bytes.
        /// </summary>
        public static BitmapSource ToBitmapSource(Raster raster) =>
            BitmapSource.Create(
                raster.Width,
                raster.Height,
                96.0,
                96.0,
                raster.PixelFormat,
                null,
                raster.Pointer,
                raster.Height * raster.Stride,
                raster.Stride);

        public static unsafe BitmapSource ToBitmapSourceCopy(Raster raster)
        {
            WriteableBitmap bitmap = new WriteableBitmap(
                raster.Width,
                raster.Height,
                96.0,
                96.0,
                raster.PixelFormat,
                null);

            bitmap.Lock();
            // Rows are copied one at a time because the raster stride and the back buffer stride
            // can differ. Copying the smaller of the two keeps each row inside both buffers.
            int rowBytes = Math.Min(raster.Stride, bitmap.BackBufferStride);
            for (int y = 0; y < raster.Height; y++)
                System.Buffer.MemoryCopy(
                    (byte*)raster.Pointer + (long)y * raster.Stride,
                    (byte*)bitmap.BackBuffer + (long)y * bitmap.BackBufferStride,
                    bitmap.BackBufferStride,
                    rowBytes);

            bitmap.AddDirtyRect(new Int32Rect(0, 0, raster.Width, raster.Height));
            bitmap.Unlock();
            // Freezing makes the returned bitmap read-only and usable from threads other than the
            // one that created it.
            bitmap.Freeze();

            return bitmap;
        }

        /// <summary>
        /// Any exception while allocating or copying yields null. The resulting raster gets an
        /// empty Tag.
        /// </summary>
        public static Raster FromBitmapSource(BitmapSource bmp, string tag = null)
        {
            try
            {
                var (pointer, stride) = ConvertByCopyPixels(bmp);

                return new Raster(string.Empty)
                {
                    Pointer     = pointer,
                    Height      = bmp.PixelHeight,
                    Width       = bmp.PixelWidth,
                    Stride      = stride,
                    PixelFormat = bmp.Format,
                };
            }
            catch { }

            return null;
        }

        private static (nint Ptr, int Stride) ConvertByCopyPixels(BitmapSource bmpSource)
        {
            // Formats under 8 bits per pixel are given one byte per pixel. Example: Bgr24 at width
            // 10 gives 30 bytes per row, padded to 32 so each row length is a multiple of 4.
            int bbp    = bmpSource.Format.BitsPerPixel < 8 ? 1 : (bmpSource.Format.BitsPerPixel / 8);
            int stride = bmpSource.PixelWidth * bbp;

            if (stride % 4 != 0)
                stride += 4 - (stride % 4);

            int size = stride * bmpSource.PixelHeight;
            nint ptr = nint.Zero;

            ptr = MemoryManager.MManager.Alloc(size, string.Empty);
            bmpSource.CopyPixels(new Int32Rect(0, 0, bmpSource.PixelWidth, bmpSource.PixelHeight), ptr, stride * bmpSource.PixelHeight, stride);

            return (ptr, stride);
        }

        /// <summary>
        /// Bgr32 counts 3 since its fourth byte is not a channel. Unlisted formats fall back to
        /// bytes per pixel: 32-bit Cmyk32 gives 4, and any format of 8 bits or less gives 1.
        /// </summary>
        public int ChannelsCount()
        {
            var pf = PixelFormat;

            if (pf == PixelFormats.Bgra32 || pf == PixelFormats.Pbgra32 || pf == PixelFormats.Rgba64 ||
                pf == PixelFormats.Rgba128Float || pf == PixelFormats.Prgba64 || pf == PixelFormats.Prgba128Float)
                return 4;

            if (pf == PixelFormats.Bgr24 || pf == PixelFormats.Rgb24 || pf == PixelFormats.Rgb48 ||
                pf == PixelFormats.Rgb128Float || pf == PixelFormats.Bgr101010)
                return 3;

            if (pf == PixelFormats.Gray8 || pf == PixelFormats.BlackWhite || pf == PixelFormats.Gray16 || pf == PixelFormats.Gray32Float)
                return 1;

            if (pf == PixelFormats.Bgr32)
                return 3;

            return pf.BitsPerPixel <= 8 ? 1 : pf.BitsPerPixel / 8;
        }

        /// <summary>
        /// The _disposed flag makes repeated calls no-ops. Zeroing Pointer shows other code that
        /// the buffer is gone.
        /// </summary>
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (Pointer != nint.Zero)
                {
                    MemoryManager.MManager.Free(Pointer, Stride * Height, Tag);
                    Pointer = nint.Zero;
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// When Dispose was never called, the finalizer still frees the buffer through the memory
        /// manager.
        /// </summary>
        ~Raster() => Dispose(false);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
