using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Calretec.Core
{
    public struct HRESULT
    {
        internal static bool IsFacilityWinRT(int hr)
        {
            // Matches failure codes whose facility field is the WinRT facility, whatever the
            // severity bit.
            return (hr & 0x7FFFE000) == 0x08982000;
        }

        [SecuritySafeCritical]
        internal static Exception GetExceptionForHR(int hr)
        {
            // -1 below causes a breakpoint to be hit when the constructed exception is handled by a catch block.
            return Marshal.GetExceptionForHR(hr, new IntPtr(-1));
        }

        /// <summary>
        /// Any negative value, meaning the severity bit is set, is a failure; zero and positive
        /// values pass.
        /// </summary>
        public static void Check(int hr)
        {
            if (hr < 0)
            {
                throw GetExceptionForHR(hr);
            }
        }

        public static bool Succeeded(int hr)
        {
            return hr >= 0;
        }

        public static bool Failed(int hr)
        {
            return !Succeeded(hr);
        }
    }
}
