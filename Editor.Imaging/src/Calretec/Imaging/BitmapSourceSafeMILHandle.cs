/*
 * Owns a native MIL bitmap source handle as a SafeMILHandle and estimates its pixel memory for
 * memory-pressure accounting. CalculateSize queries the handle for the WIC bitmap source
 * interface, reads width, height and pixel format, and passes the resulting byte count to
 * UpdateEstimatedSize. The three-argument constructor instead copies the pressure already recorded
 * on another handle.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security;
using System.Windows.Media;

namespace Calretec.Imaging
{
    public class BitmapSourceSafeMILHandle :
        SafeMILHandle
    {
        /// <summary>
        /// Interface ID for QueryInterface; filled once in the static constructor and passed by
        /// reference.
        /// </summary>
        [SecurityCritical]
        private static Guid _IID_IWICBitmapSource;

        #region Constructor

        /// <SecurityNote>
        /// Critical: Accesses critical code for initialization
        /// TreatAsSafe: No user input here. Just initializing to default.
        /// </SecurityNote>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        [SecurityCritical]
        public BitmapSourceSafeMILHandle() : base() { }

        /// <SecurityNote>
        /// Critical: Accesses critical code for initialization
        /// TreatAsSafe: No user input here.
        /// </SecurityNote]
        [SecurityCritical]
        public BitmapSourceSafeMILHandle(IntPtr handle)
            : base()
        {
            // SafeHandle.SetHandle takes ownership, so the handle is released through
            // ReleaseHandle when this wrapper is released.
            SetHandle(handle);
        }

        [SecurityCritical]
        public BitmapSourceSafeMILHandle(IntPtr handle, SafeMILHandle copyMemoryPressureFrom)
            : this(handle)
        {
            // Runs after the chained constructor has set the handle.
            CopyMemoryPressure(copyMemoryPressureFrom);
        }

        #endregion Constructor

        #region Methods

        [SecurityCritical]
        static BitmapSourceSafeMILHandle()
        {
            _IID_IWICBitmapSource = MILGuidData.IID_IWICBitmapSource;
        }

        /// <SecurityNote>
        /// Critical: Accesses unmanaged methods.
        /// </SecurityNote>
        [SecurityCritical]
        public void CalculateSize()
        {
            // The estimate becomes 0 whenever the size cannot be read.
            UpdateEstimatedSize(SizeOfPixels(handle));
        }

        /// <SecurityNote>
        /// Critical - Calls critical code and directly sets critical data.
        /// </SecurityNote>
        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return base.ReleaseHandle();
        }

        /// <SecurityNote>
        /// Critical - Calls critical code and directly sets critical data.
        /// </SecurityNote>
        [SecurityCritical]
        private static long SizeOfPixels(IntPtr bitmapSource)
        {
            // Stays 0 for a null handle, a failed QueryInterface, a nonzero result from GetSize or
            // GetPixelFormat, or a row that is too large.
            long size = 0;
            if (bitmapSource != IntPtr.Zero &&
                UnsafeNativeMethods.MILUnknown.QueryInterface(bitmapSource, ref _IID_IWICBitmapSource, out var wicSource) == 0)
            {
                var wicSourceHandle = new SafeMILHandle(wicSource);
                if (UnsafeNativeMethods.WICBitmapSource.GetSize(wicSourceHandle, out uint uiWidth, out uint uiHeight) == 0 &&
                    UnsafeNativeMethods.WICBitmapSource.GetPixelFormat(wicSourceHandle, out Guid pixelFormat) == 0)
                {
                    PixelFormat format = PixelFormatExtensions.CreatePixelFormat(pixelFormat);
                    // Row bytes; uint times int widens to long: width 1000 at 32 bits per pixel
                    // gives 4000 bytes.
                    long Test = uiWidth * format.BitsPerPixel / 8;
                    // A row of 0x40000000 bytes or more leaves size at 0.
                    if (Test < 0x40000000L)
                    {
                        // Height times row bytes: 500 rows of 4000 bytes gives 2,000,000.
                        size = uiHeight * Test;
                    }
                }
            }

            return size;
        }
        #endregion Methods
    }
}
