using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

namespace Calretec.Imaging.BitmapSources
{
    /// <summary>
    /// Native block whose handle is aligned up to the given alignment. The raw allocation pointer
    /// is kept separately because that is the one that must be freed.
    /// </summary>
    public class HGlobal : SafeHandleZeroOrMinusOneIsInvalid
    {
        public HGlobal(int cb, int alignment)
            : base(true)
        {
            // The extra alignment - 1 bytes allow for the handle being shifted forward. Note that
            // an address that is already aligned is not shifted at all, so that
            // slack always covers the shift.
            _mem = Marshal.AllocHGlobal(cb + alignment - 1);
            _offset = (alignment - (int)(_mem.ToInt64() % alignment)) % alignment;
            SetHandle(_mem + _offset);
            ByteLength = cb;
            // The pressure added here must match what ReleaseHandle removes. ByteLength is
            // publicly settable, so changing it unbalances the two.
            GC.AddMemoryPressure(ByteLength);
        }
        public int ByteLength
        {
            get
            {
                return _byteLength;
            }
            set
            {
                _byteLength = value;
            }
        }

        protected override bool ReleaseHandle()
        {
            GC.RemoveMemoryPressure(ByteLength);
            Marshal.FreeHGlobal(_mem);
            return true;
        }

        private IntPtr _mem;
        private int _offset;
        private int _byteLength;
    }
}
