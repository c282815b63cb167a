/*
 * Owns a block of unmanaged pixel memory whose start is aligned to a caller-chosen byte boundary.
 * The row stride comes from the pixel format, width and pad bytes. The memory can be wrapped as a
 * WPF BitmapSource or converted to another pixel format. Disposal frees the original allocation,
 * not the aligned pointer, and most accessors that hand out the pointer throw once the object is
 * disposed.
 */
using Calretec.Core;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
    public class ImageData : DisposableObject
    {
        /// <summary>
        /// Pointer exactly as returned by AllocHGlobal. It is the only pointer that may be passed
        /// to FreeHGlobal.
        /// </summary>
        private IntPtr _allocatedBuffer;

        /// <summary>
        /// Aligned start of the pixel data, inside the allocation and at most alignment-1 bytes
        /// past its start.
        /// </summary>
        private IntPtr _buffer;

        private int _pixelWidth;
        private int _pixelHeight;

        private int _stride;
        private int _padBytes;

        private PixelFormat _pixelFormat;

        private int _alignment;

        private int _alignmentOffset;

        private int _bufferSize;
        private int _allocSize;

        public ImageData(int pixelWidth, int pixelHeight, PixelFormat format, int padBytes, int alignment)
        {
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _pixelFormat = format;
            _padBytes = padBytes;

            _stride = format.ComputeStride(pixelWidth, padBytes);
            _bufferSize = _stride * pixelHeight;

            _alignment = alignment;

            // Extra alignment-1 bytes guarantee that an aligned buffer of _bufferSize bytes still
            // fits, wherever the allocation starts.
            _allocSize = _bufferSize + alignment - 1;
            _allocatedBuffer = Marshal.AllocHGlobal(_allocSize);
            // Bytes needed to reach the next multiple of alignment. For example, with alignment 16
            // and an address whose remainder is 4, the offset is (16-4)%16 = 12; with an aligned
            // address it is (16-0)%16 = 0. An alignment of 0 makes the modulo throw
            // DivideByZeroException.
            _alignmentOffset = (alignment - (int)(_allocatedBuffer.ToInt64() % alignment)) % alignment;

            _buffer = IntPtr.Add(_allocatedBuffer, _alignmentOffset);
        }

        protected override void DisposeUnmanagedResources()
        {
            // Frees the unaligned pointer; freeing _buffer would pass FreeHGlobal an address it
            // did not return.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(this._allocatedBuffer);
        }

        /// <summary>
        /// Passes only _bufferSize bytes starting at the aligned pointer, so the alignment slack is
        /// never seen as pixel data.
        /// </summary>
        public BitmapSource CreateBitmapSource(double dpiX = 96.0, double dpiY = 96.0, BitmapPalette palette = null)
        {
            ThrowIfDisposed();
            return BitmapSource.Create(this._pixelWidth, this._pixelHeight, dpiX, dpiY, this._pixelFormat, palette, this._buffer, this._bufferSize, this._stride);
        }

        public int BufferSize
        {
            get
            {
                return this._bufferSize;
            }
        }

        public IntPtr Buffer
        {
            get
            {
                ThrowIfDisposed();
                return this._buffer;
            }
        }

        public int PixelWidth
        {
            get
            {
                return this._pixelWidth;
            }
        }

        public int PixelHeight
        {
            get
            {
                return this._pixelHeight;
            }
        }

        public PixelFormat Format
        {
            get
            {
                return this._pixelFormat;
            }
        }

        public int Stride
        {
            get
            {
                return this._stride;
            }
        }

        public int Alignment
        {
            get
            {
                return this._alignment;
            }
        }

        public Int32Rect Bounds
        {
            get
            {
                return new Int32Rect(0, 0, this.PixelWidth, this.PixelHeight);
            }
        }

        /// <summary>
        /// Wraps the current pixels in a 96 dpi BitmapSource, then extracts them in the target
        /// format. The result is a new ImageData with the same pad bytes and alignment. Reading
        /// Buffer here throws if this object is already disposed.
        /// </summary>
        public ImageData Convert(PixelFormat destinationPixelFormat)
        {
            BitmapSource bitmapSource = BitmapSource.Create(PixelWidth, PixelHeight, 96.0, 96.0, this._pixelFormat, null, this.Buffer, this.BufferSize, this.Stride);
            return bitmapSource.GetImageData(this.Bounds, destinationPixelFormat, null, 0, 0, null, this._padBytes, this._alignment);
        }
    }
}
