using System;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace Calretec.Imaging
{
    /// <summary>
    ///     Secure handle piece base class for MIL interop calls
    /// </summary>
    public class SafeMILHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Shared, reference-counted pressure record; it may also be referenced by handles copied
        /// through CopyMemoryPressure.
        /// </summary>
        private SafeMILHandleMemoryPressure _gcPressure;

        /// <summary>
        ///     Constructor
        /// </summary>
        [SecurityCritical]
        public SafeMILHandle() : base(ownsHandle: true)
        {
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        [SecurityCritical]
        public SafeMILHandle(IntPtr handle) : base(ownsHandle: true)
        {
            // Takes ownership of the handle, which is released through ReleaseInterface.
            SetHandle(handle);
        }

        /// <summary>
        ///     Sets the estimated amount of memory pressure for this handle
        /// </summary>
        [SecurityCritical]
        public void UpdateEstimatedSize(long estimatedSize)
        {
            // Release any previously added estimated memory pressure
            if (_gcPressure != null)
            {
                // Drops this handle's reference before replacing it, so the old estimate is
                // removed once its last holder lets go.
                _gcPressure.Release();
            }

            // A zero or negative size leaves the old reference released but the field not cleared,
            // so a later Release hits that record again.
            if (estimatedSize <= 0)
            {
                return;
            }

            // Each update creates a new record; holders of the old record still keep their own
            // references.
            _gcPressure = new SafeMILHandleMemoryPressure(estimatedSize);
            _gcPressure.AddRef();
        }

        /// <summary>
        ///     Copies another handle's estimated size
        /// </summary>
        public void CopyMemoryPressure(SafeMILHandle original)
        {
            // Shares the record rather than copying the size, so the pressure is removed only
            // after every sharing handle releases it.
            _gcPressure = original._gcPressure;

            if (_gcPressure == null)
            {
                return;
            }

            _gcPressure.AddRef();
        }

        /// <summary>
        ///     Destructor
        /// </summary>
        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            // Releases the native interface first, then this handle's share of the pressure.
            UnsafeNativeMethods.MilUnknown.ReleaseInterface(ref handle);

            if (_gcPressure != null)
            {
                _gcPressure.Release();
                // Cleared so a second release cannot decrement the shared count again.
                _gcPressure = null;
            }

            return true;
        }
    }

    /// <summary>
    ///     Memory pressure tracking for SafeMILHandle.
    /// </summary>
    public class SafeMILHandleMemoryPressure
    {
        /// <summary>
        /// Bytes reported to the GC; zeroed after removal.
        /// </summary>
        private long _gcPressure;
        private int _refCounter;

        /// <summary>
        /// Sizes above 8192 bytes go through MemoryPressure and smaller ones go directly to
        /// GC.AddMemoryPressure. Removal uses the same threshold so both sides stay matched.
        /// </summary>
        [SecurityCritical]
        public SafeMILHandleMemoryPressure(long gcPressure)
        {
            _gcPressure = gcPressure;
            // Starts at zero, so the creator must call AddRef; UpdateEstimatedSize does this right
            // away.
            _refCounter = 0;

            if (_gcPressure > 8192)
            {
                MemoryPressure.Add(_gcPressure);
            }
            else
            {
                // Sub-threshold direct memory pressure tracking
                GC.AddMemoryPressure(_gcPressure);
            }
        }

        /// <summary>
        ///     Increment reference count.
        /// </summary>
        public void AddRef()
        {
            Interlocked.Increment(ref _refCounter);
        }

        /// <summary>
        ///     Decrement reference count.
        /// </summary>
        [SecurityCritical]
        public void Release()
        {
            // Only the release that brings the count to zero removes the pressure. Further
            // releases drive the count negative and do nothing.
            if (Interlocked.Decrement(ref _refCounter) == 0)
            {
                if (_gcPressure > 8192)
                {
                    MemoryPressure.Remove(_gcPressure);
                }
                else
                {
                    //
                    // Sub-threshold direct memory pressure tracking
                    //
                    GC.RemoveMemoryPressure(_gcPressure);
                }

                _gcPressure = 0;
            }
        }
    };
}
