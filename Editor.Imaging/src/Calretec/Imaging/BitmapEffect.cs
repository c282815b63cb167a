/*
 * Wraps another BitmapSource and forwards size, DPI, format and pixel copies to it unchanged. It
 * gives derived classes a dispose pattern with separate managed and native hooks, plus raw memory
 * copy and zero helpers. Dispose and the finalizer both go through Dispose(bool), which marks the
 * object disposed at the end. FinalizeCreation derives BytesPerPixel and Stride from Format and
 * PixelWidth; both stay zero until it runs. A four-float pixel struct with in-place arithmetic is
 * nested here too.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging
{
    public class BitmapEffect : BitmapSource, ISupportInitialize, IDisposable
    {
        /// <summary>
        /// Every size, DPI, format and CopyPixels call is forwarded to this source, so it must be
        /// non-null before any of them is used.
        /// </summary>
        protected BitmapSource _source;
        /// <summary>
        /// Set by BeginInit and cleared by EndInit; nothing in this class reads it.
        /// </summary>
        protected bool _isInInit;
        private int _bytesPerPixel;
        private int _stride;
        /// <summary>
        /// Written only by ChangeIsDisposed and read through IsDisposed and VerifyAPI.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// C runtime memcpy for derived classes; count is in bytes, and the source and destination
        /// ranges must not overlap.
        /// </summary>
        [DllImport("msvcrt.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
        protected static extern IntPtr CopyMemory(IntPtr dest, IntPtr src, int count);

        /// <summary>
        /// Sets count bytes at dest to zero.
        /// </summary>
        [DllImport("KERNEL32.dll", EntryPoint = "RtlZeroMemory")]
        protected static extern void ZeroMemory(IntPtr dest, int count);

        public BitmapEffect(BitmapSource source)
        {
            _source = source;
        }

        #region IDisposable, Dispose Pattern

        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            finally
            {
                // Placed in a finally so the finalizer is suppressed even when a disposal hook
                // throws.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Managed cleanup runs only for an explicit Dispose, where disposing is true; native
        /// cleanup runs on both paths. The hooks run at most once, but IsDisposed is set on every
        /// call.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    DisposeManagedResources();
                }

                DisposeNativeResources();
            }

            ChangeIsDisposed(true);
        }

        protected virtual void DisposeManagedResources()
        {
        }

        protected virtual void DisposeNativeResources()
        {
        }

        /// <summary>
        /// Passes false so DisposeManagedResources is skipped on the finalizer thread, where other
        /// managed objects may already be finalized.
        /// </summary>
        ~BitmapEffect()
        {
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Throws ObjectDisposedException naming the runtime type once the object is disposed.
        /// </summary>
        private void VerifyAPI()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        private void VerifyAPI(string message)
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name, message);
        }

        #region Property IsDisposed: Whether object is disposed.

        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }

        private void ChangeIsDisposed(bool isDisposed)
        {
            _isDisposed = isDisposed;
        }
        #endregion

        #region ISupportInitialize

        public void BeginInit()
        {
            _isInInit = true;
        }

        public void EndInit()
        {
            _isInInit = false;
        }

        protected virtual void FinalizeCreation()
        {
            // Rounds bits up to whole bytes: 24 bits gives 3, and 1 bit gives 1.
            _bytesPerPixel = (Format.BitsPerPixel + 7) / 8;
            // Rounds the row size up to a multiple of 4: width 5 at 3 bytes is 15 bytes, and (15 +
            // 3) / 4 * 4 = 16.
            _stride = (PixelWidth * _bytesPerPixel + 3) / 4 * 4;
        }

        /// <summary>
        /// Always throws, so any Freezable operation that needs a fresh instance of this type, such
        /// as cloning, fails here.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Properties

        public override int PixelWidth
        {
            get { return _source.PixelWidth; }
        }

        public override int PixelHeight
        {
            get { return _source.PixelHeight; }
        }

        public override double DpiX
        {
            get { return _source.DpiX; }
        }

        public override double DpiY
        {
            get { return _source.DpiY; }
        }

        public override PixelFormat Format
        {
            get { return _source.Format; }
        }

        public BitmapSource Source
        {
            get { return _source; }
        }

        protected int BytesPerPixel
        {
            get { return _bytesPerPixel; }
        }

        protected int Stride
        {
            get { return _stride; }
        }
        #endregion

        /// <summary>
        /// Declared only to satisfy the override; this class never raises it.
        /// </summary>
        public override event EventHandler<ExceptionEventArgs> DecodeFailed;

        public override BitmapPalette Palette
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// pixels must be a byte[] or the cast throws; the bytes left after offset are passed on as
        /// the buffer size.
        /// </summary>
        public override unsafe void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            fixed (byte* buffer = (byte[])pixels)
            {
                CopyPixels(sourceRect, new IntPtr(buffer + offset), pixels.Length - offset, stride);
            }
        }

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            CopyPixels(new Int32Rect(0, 0, PixelWidth, PixelHeight), pixels, stride, offset);
        }

        /// <summary>
        /// Forwards straight to the wrapped source, so this class itself changes no pixels.
        /// </summary>
        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        /// <summary>
        /// Four floats, 16 bytes per pixel, used as an accumulator through Zero, Add and Multiply.
        /// </summary>
        public struct PixelRgba64
        {
            public float R;
            public float G;
            public float B;
            public float A;

            public PixelRgba64(float r, float g, float b, float a)
            {
                R = r;
                G = g;
                B = b;
                A = a;
            }

            /// <summary>
            /// Adds a weighted pixel in place: R 0.2 plus a pixel R of 0.5 with s 0.4 gives 0.4.
            /// </summary>
            public void Add(PixelRgba64 pixel, float s)
            {
                R += pixel.R * s;
                G += pixel.G * s;
                B += pixel.B * s;
                A += pixel.A * s;
            }

            public void Zero()
            {
                R = 0.0f;
                G = 0.0f;
                B = 0.0f;
                A = 0.0f;
            }

            public void Multiply(float s)
            {
                R *= s;
                G *= s;
                B *= s;
                A *= s;
            }
        }
    }
}
