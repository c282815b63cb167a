/*
 * Wraps the native bitmap behind a WPF BitmapSource so its pixel memory can be locked for direct
 * access. WICBitmap takes the handle from the source, builds the full image rectangle when none is
 * given, and calls the native lock. WICBitmapLock reads the stride, buffer size and data pointer
 * once at construction and serves them until it is disposed.
 */
using Calretec.Core;
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows;

namespace Calretec.Imaging
{
    public class WICBitmap : DisposableObject
    {
        private SafeHandle _safeHandle;

        public WICBitmap(BitmapSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            _safeHandle = source.SafeHandle();
        }

        public SafeHandle SafeHandle
        {
            get
            {
                return _safeHandle;
            }
        }

        /// <summary>
        /// Locks the whole bitmap by reading its pixel size and building a rectangle from the
        /// origin. For example, a 640x480 image gives Int32Rect(0, 0, 640, 480).
        /// </summary>
        public WICBitmapLock Lock(LockFlags flags)
        {
            uint width, height;
            UnsafeNativeMethods.WICBitmapSource.GetSize(_safeHandle, out width, out height);
            return Lock(new Int32Rect(0, 0, (int)width, (int)height), flags);
        }

        public WICBitmapLock Lock(Int32Rect sourceRect, LockFlags flags)
        {
            SafeMILHandle bitmapLock;
            // Any nonzero HRESULT counts as failure and becomes InvalidOperationException. TryLock
            // reports the same condition as false with a null lock.
            if (UnsafeNativeMethods.WICBitmap.Lock(_safeHandle, ref sourceRect, flags, out bitmapLock) != 0)
            {
                throw new InvalidOperationException("Failed to lock WICBitmap.");
            }
            return new WICBitmapLock(bitmapLock);
        }

        public bool TryLock (Int32Rect sourceRect, LockFlags flags, out WICBitmapLock bitmapLock)
        {
            SafeMILHandle tempLock;
            if (UnsafeNativeMethods.WICBitmap.Lock(_safeHandle, ref sourceRect, flags, out tempLock) == 0)
            {
                bitmapLock = new WICBitmapLock(tempLock);
                return true;
            }
            bitmapLock = null;
            return false;
        }

        public bool TryLock(LockFlags flags, out WICBitmapLock bitmapLock)
        {
            uint width, height;
            UnsafeNativeMethods.WICBitmapSource.GetSize(_safeHandle, out width, out height);
            return TryLock(new Int32Rect(0, 0, (int)width, (int)height), flags, out bitmapLock);
        }

        public void SetResolution(double dpiX, double dpiY)
        {
            UnsafeNativeMethods.WICBitmap.SetResolution(_safeHandle, dpiX, dpiY);
        }

        protected override void DisposeUnmanagedResources()
        {
        }
    }

    public class WICBitmapLock : DisposableObject
    {
        private SafeMILHandle _wicBitmapLockSafeHandle;

        private uint _stride;

        private uint _bufferSize;

        private IntPtr _dataPointer;

        private int _originalErrorCode;

        /// <summary>
        /// If GetStride fails, its code is kept and GetDataPointer is skipped, which leaves the
        /// buffer size and pointer at zero. Otherwise ErrorCode holds the result of GetDataPointer.
        /// </summary>
        public WICBitmapLock(SafeMILHandle wicBitmapLockSafeHandle)
        {
            _wicBitmapLockSafeHandle = wicBitmapLockSafeHandle;
            _originalErrorCode = UnsafeNativeMethods.WICBitmapLock.GetStride(_wicBitmapLockSafeHandle, out _stride);
            if (_originalErrorCode != 0)
            {
                return;
            }
            _originalErrorCode = UnsafeNativeMethods.WICBitmapLock.GetDataPointer(_wicBitmapLockSafeHandle, out _bufferSize, out _dataPointer);
        }

        protected override void DisposeUnmanagedResources()
        {
            // After disposal, every property below throws through ThrowIfDisposed.
            _wicBitmapLockSafeHandle.Close();
            _wicBitmapLockSafeHandle.Dispose();
        }

        public int ErrorCode
        {
            get
            {
                ThrowIfDisposed();
                return _originalErrorCode;
            }
        }

        public int Stride { 
            get 
            {
                ThrowIfDisposed();
                return (int)_stride;
            } 
        }

        public int BufferSize 
        { 
            get 
            {
                ThrowIfDisposed();
                return (int)_bufferSize;
            } 
        }

        public IntPtr DataPointer 
        { 
            get 
            {
                ThrowIfDisposed();
                return _dataPointer;
            } 
        }
    }
}
