/*
 * Exposes pixels that live at an unmanaged address as a WPF BitmapSource. It either wraps a
 * caller's buffer or copies it into a 16-byte-aligned block that it allocates. The constructors or
 * SetBuffer fill the size, format and pointer fields, and the pointer-based CopyPixels reads them;
 * the array-based overload pins its array and forwards to that method. Freezable cloning starts in
 * CreateInstanceCore and finishes in CopyBufferFrom, so every clone points at the same pixel
 * memory as its source. Resolution is always reported as 96 DPI.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Calretec.Imaging.BitmapSources;
using System.Runtime.InteropServices;

namespace Calretec.Imaging
{
    public class PointerBitmap : BitmapSource
    {
        /// <summary>
        /// Non-null only when the copying constructor allocated the pixels, or in a clone of such a
        /// bitmap; holding it here keeps that AlignedMemory reachable while _handle points into it.
        /// </summary>
        private AlignedMemory _memory = null;
        private IntPtr _handle = IntPtr.Zero;
        private int _bufferSize = 0;
        private int _stride = 0;
        private int _pixelWidth = 0;
        private int _pixelHeight = 0;
        private PixelFormat _format;
        private double _dpiX = 96.0d;
        private double _dpiY = 96.0d;
        private EventHandler _downloadCompleted = null;
        private EventHandler<ExceptionEventArgs> _downloadFailed = null;
        private EventHandler<DownloadProgressEventArgs> _downloadProgress = null;
        private EventHandler<ExceptionEventArgs> _decodeFailed = null;

        protected PointerBitmap() : base()
        {
            // none
        }

        /// <summary>
        /// With copyData false the bitmap only borrows buffer, so the caller must keep that memory
        /// valid for as long as the bitmap or any clone of it is used.
        /// </summary>
        public PointerBitmap(int pixelWidth, int pixelHeight, PixelFormat format, IntPtr buffer, int bufferSize, int stride, bool copyData)
        {
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _format = format;

            if (copyData)
            {
                // The copy gets the row width ByteWidth computes for pixelWidth, not the caller's
                // stride: if that width is 40 and the source stride is 64, the copy's _stride is
                // 40 and _bufferSize is 40 * pixelHeight.
                _stride = format.ByteWidth(pixelWidth);
                _bufferSize = _stride * _pixelHeight;
                _memory = new AlignedMemory(_bufferSize, 16, false);
                _handle = _memory.DangerousGetHandle();

                // Copies row by row because the two strides may differ; only _stride bytes of each
                // source row are read, and the bufferSize argument is not used on this path.
                for (int y = 0; y < _pixelHeight; y++)
                {
                    Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(buffer + y * stride, _handle + y * _stride, _stride);
                }

                return;
            }

            _handle = buffer;
            _bufferSize = bufferSize;
            _stride = stride;
        }

        /// <summary>
        /// Leaves no pixel memory, so SetBuffer has to run before any CopyPixels reads from
        /// _handle.
        /// </summary>
        public PointerBitmap(int pixelWidth, int pixelHeight, PixelFormat format)
        {
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _format = format;
        }

        public void SetBuffer(IntPtr buffer, int bufferSize, int stride)
        {
            _handle = buffer;
            _bufferSize = bufferSize;
            _stride = stride;
        }

        public override double DpiX => _dpiX;

        public override double DpiY => _dpiY;

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            base.CopyPixels(pixels, stride, offset);
        }

        public override ImageMetadata Metadata => base.Metadata;

        public override double Height => base.Height;

        protected override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
            CopyBufferFrom(sourceFreezable);
        }

        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            base.CloneCurrentValueCore(sourceFreezable);
            CopyBufferFrom(sourceFreezable);
        }

        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            base.GetAsFrozenCore(sourceFreezable);
            CopyBufferFrom(sourceFreezable);
        }

        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            base.GetCurrentValueAsFrozenCore(sourceFreezable);
            CopyBufferFrom(sourceFreezable);
        }

        /// <summary>
        /// Copies the pointer and the _memory reference rather than the pixels, so the source and
        /// the clone read the same bytes.
        /// </summary>
        private void CopyBufferFrom(Freezable sourceFreezable)
        {
            var source = (PointerBitmap)sourceFreezable;
            _memory = source._memory;
            _handle = source._handle;
            _bufferSize = source._bufferSize;
            _stride = source._stride;
            _pixelWidth = source._pixelWidth;
            _pixelHeight = source._pixelHeight;
            _format = source._format;
            _dpiX = source._dpiX;
            _dpiY = source._dpiY;
        }

        public override double Width => base.Width;

        public override BitmapPalette Palette => base.Palette;

        public override int PixelWidth => _pixelWidth;

        public override int PixelHeight => _pixelHeight;

        public override PixelFormat Format => _format;

        public override bool IsDownloading => false;

        /// <summary>
        /// offset counts array elements, not bytes: for a float[] of 100 entries and offset 10, the
        /// element size is 4, so the copy starts 40 bytes in with a bufferSize of 360.
        /// </summary>
        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            int elementSize = Marshal.SizeOf(pixels.GetValue(0));
            int fullsize = pixels.Length * elementSize;
            int offsetInBytes = offset * elementSize;

            if (offsetInBytes >= fullsize)
            {
                throw new IndexOutOfRangeException();
            }

            // Pinning stops the garbage collector from moving the array while the unmanaged copy
            // writes into it, and the finally block releases the pin even if the copy throws.
            GCHandle hGC = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                IntPtr ptr = hGC.AddrOfPinnedObject() + offsetInBytes;
                int bufferSize = fullsize - offsetInBytes;
                CopyPixels(sourceRect, ptr, bufferSize, stride);
            }
            finally
            {
                hGC.Free();
            }
        }

        public override event EventHandler DownloadCompleted
        {
            add { _downloadCompleted += value; }
            remove { _downloadCompleted -= value; }
        }

        public override event EventHandler<ExceptionEventArgs> DownloadFailed
        {
            add { _downloadFailed += value; }
            remove { _downloadFailed -= value; }
        }

        public override event EventHandler<DownloadProgressEventArgs> DownloadProgress
        {
            add { _downloadProgress += value; }
            remove { _downloadProgress -= value; }
        }

        /// <summary>
        /// Steps _stride bytes per source row and the caller's stride per destination row, and
        /// copies only the rectangle's byte width from each row.
        /// </summary>
        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            var bytePitch = Format.ByteWidth(sourceRect.Width);
            // With _stride 400 and 4 bytes per pixel, a rectangle at (2, 3) starts 3 * 400 + 2 * 4
            // = 1208 bytes past _handle.
            IntPtr start = _handle + sourceRect.Y * _stride + sourceRect.X * Format.BytesPerPixel();

            for (int row = 0; row < sourceRect.Height; row++)
            {
                Calretec.Imaging.Memory.MemoryUtil.CopyUnmanagedMemory(
                    start + row * _stride,
                    buffer + row * stride,
                    bytePitch
                    );
            }
        }

        public override event EventHandler<ExceptionEventArgs> DecodeFailed
        {
            add { _decodeFailed += value; }
            remove { _decodeFailed -= value; }
        }

        /// <summary>
        /// Freezable clones start from the protected constructor; the buffer and size are copied
        /// over from the source afterwards.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointerBitmap();
        }
    }
}
