/*
 * P/Invoke declarations for WIC bitmap COM methods exported as proxy functions from
 * WindowsCodecs.dll, and for reference counting and interface queries in the WPF graphics library.
 * Each call returns a COM HRESULT as int instead of throwing, so callers must check it. Direct
 * pixel access goes through Lock on a bitmap, then GetDataPointer and GetStride on the returned
 * lock handle.
 */
using Calretec.Imaging;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;

namespace Calretec.Imaging
{
    public static partial class UnsafeNativeMethods
    {
        [System.Security.SuppressUnmanagedCodeSecurity]
        public static class WICBitmap
        {
            /// <summary>
            /// prcLock selects the region to lock; LockFlags values 1 and 2 match WIC's read and
            /// write lock flags and are passed through unchanged.
            /// </summary>
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmap_Lock_Proxy")]
            public static extern int Lock(SafeHandle THIS_PTR, ref Int32Rect prcLock, LockFlags flags, out SafeMILHandle ppILock);
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmap_SetPalette_Proxy")]
            public static extern int SetPalette(SafeHandle THIS_PTR, SafeHandle pIPalette);
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmap_SetResolution_Proxy")]
            public static extern int SetResolution(SafeHandle THIS_PTR, double dpiX, double dpiY);
        }

        [System.Security.SuppressUnmanagedCodeSecurity]
        public static class WICBitmapLock
        {
            /// <summary>
            /// The pointer and size describe the locked region in bitmap memory, not a copy, so
            /// they are only usable while the lock is held.
            /// </summary>
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapLock_GetDataPointer_STA_Proxy")]
            public static extern int GetDataPointer(SafeHandle pILock, out uint pcbBufferSize, out nint ppbData);
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapLock_GetStride_Proxy")]
            public static extern int GetStride(SafeHandle pILock, out uint pcbStride);
        }

        [System.Security.SuppressUnmanagedCodeSecurity]
        public static class WICBitmapSource
        {
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_CopyPalette_Proxy")]
            public static extern int CopyPalette(SafeHandle THIS_PTR, SafeMILHandle pIPalette);
            /// <summary>
            /// cbStride is the byte length of one destination row and cbBufferSize the size of
            /// pvPixels; a 100-pixel row at 32 bits per pixel needs a stride of at least 400.
            /// </summary>
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_CopyPixels_Proxy")]
            public static extern int CopyPixels(SafeHandle THIS_PTR, ref Int32Rect prc, uint cbStride, uint cbBufferSize, nint pvPixels);
            /// <summary>
            /// The format comes back as a WIC pixel format GUID, not a WPF PixelFormat.
            /// </summary>
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_GetPixelFormat_Proxy")]
            public static extern int GetPixelFormat(SafeHandle THIS_PTR, out Guid pPixelFormatEnum);
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_GetResolution_Proxy")]
            public static extern int GetResolution(SafeHandle THIS_PTR, out double pDpiX, out double pDpiY);
            [DllImport(@"WindowsCodecs.dll", EntryPoint = "IWICBitmapSource_GetSize_Proxy")]
            public static extern int GetSize(SafeHandle THIS_PTR, out uint puiWidth, out uint puiHeight);
        }

        /// <summary>
        /// Entry points live in wpfgfx_cor3.dll, WPF's native graphics library.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        internal static class MILUnknown
        {
            [DllImport("wpfgfx_cor3.dll", EntryPoint = "MILRelease")]
            internal static extern int Release(nint pIUnknown);
            /// <summary>
            /// Both overloads bind the same MILQueryInterface export, one taking a raw pointer and
            /// one a SafeMILHandle; the queried interface comes back as a raw pointer that, under
            /// COM rules, needs a matching Release.
            /// </summary>
            [DllImport("wpfgfx_cor3.dll", EntryPoint = "MILQueryInterface")]
            internal static extern int QueryInterface(nint pIUnknown, ref Guid guid, out nint ppvObject);
            [DllImport("wpfgfx_cor3.dll", EntryPoint = "MILQueryInterface")]
            internal static extern int QueryInterface(SafeMILHandle pIUnknown, ref Guid guid, out nint ppvObject);
        }
    }
}
