/*
 * Wraps a native licensing library shipped as SPA5.dll and SPA5x64.dll. Each native entry point is
 * declared twice, once per DLL, and a public wrapper picks one at run time by
 * Environment.Is64BitProcess, so the same callers work in 32-bit and 64-bit processes. Callers
 * reach the load, reload, get, set and check operations through these wrappers. They then read the
 * status bytes and flag words the native side writes back, using the enums, structs and predicate
 * helpers below. The same codes are repeated as plain constants for code that works with raw
 * numbers, and SPA5_Load always runs a forced reload right after the native load.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace AlreRa
{
    /// <summary>
    /// Holds no managed state: every wrapper only forwards to native code, so any state between
    /// calls lives inside the loaded DLL.
    /// </summary>
    public static class SPA5Mapping
    {
        /// <summary>
        /// P/Invoke resolves a DLL on the first call to one of its imports, so a process loads only
        /// the DLL whose declarations it reaches; through the wrappers a 64-bit process never
        /// touches SPA5.dll. SysUInt passes the window handle at pointer width, 4 bytes in a 32-bit
        /// process and 8 in a 64-bit one.
        /// </summary>
        [DllImport("SPA5.dll", EntryPoint = "SPA5_Load", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint SPA5_Load_x86([MarshalAs(UnmanagedType.SysUInt)] IntPtr hwndOwner);

        /// <summary>
        /// Same entry point name in a different file; each x86/x64 pair must keep identical
        /// parameter lists, or the two bitnesses would call the native function differently.
        /// </summary>
        [DllImport("SPA5x64.dll", EntryPoint = "SPA5_Load", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint SPA5_Load_x64([MarshalAs(UnmanagedType.SysUInt)] IntPtr hwndOwner);

        [DllImport("SPA5.dll", EntryPoint = "SPA5_ToForceReload", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SPA5_ToForceReload_x86();

        [DllImport("SPA5x64.dll", EntryPoint = "SPA5_ToForceReload", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SPA5_ToForceReload_x64();

        /// <summary>
        /// Explicit MarshalAs on each string overrides CharSet.Ansi: the registry key goes out as
        /// UTF-16 (LPWStr) and the serial ID as ANSI (LPStr). The struct is passed by ref so the
        /// native side can write results back into the caller's copy.
        /// </summary>
        [DllImport("SPA5.dll", EntryPoint = "SPA5_Get", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SPA5_Get_x86(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.Struct)] ref SPA5Info pActive,
            [MarshalAs(UnmanagedType.I4)] int fActivProd,
            [MarshalAs(UnmanagedType.SysUInt)] IntPtr hwndOwner,
            [MarshalAs(UnmanagedType.I4)] int nTimer);

        [DllImport("SPA5x64.dll", EntryPoint = "SPA5_Get", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SPA5_Get_x64(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.Struct)] ref SPA5Info pActive,
            [MarshalAs(UnmanagedType.I4)] int fActivProd,
            [MarshalAs(UnmanagedType.SysUInt)] IntPtr hwndOwner,
            [MarshalAs(UnmanagedType.I4)] int nTimer);

        /// <summary>
        /// First of two managed overloads bound to the native SPA5_Set entry point; this one takes
        /// seven arguments, including a struct by ref, and returns nothing.
        /// </summary>
        [DllImport("SPA5.dll", EntryPoint = "SPA5_Set", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SPA5_Set_x86(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialNew,
            [MarshalAs(UnmanagedType.Struct)] ref SPA5Info pNew,
            [MarshalAs(UnmanagedType.I4)] int fActivProd,
            [MarshalAs(UnmanagedType.SysUInt)] IntPtr hwndOwner,
            [MarshalAs(UnmanagedType.I4)] int nTimer);

        [DllImport("SPA5x64.dll", EntryPoint = "SPA5_Set", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SPA5_Set_x64(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialNew,
            [MarshalAs(UnmanagedType.Struct)] ref SPA5Info pNew,
            [MarshalAs(UnmanagedType.I4)] int fActivProd,
            [MarshalAs(UnmanagedType.SysUInt)] IntPtr hwndOwner,
            [MarshalAs(UnmanagedType.I4)] int nTimer);

        /// <summary>
        /// Second overload bound to the same native SPA5_Set name, with six arguments and a uint
        /// result; C# picks between the overloads by argument types. Within this class only css
        /// calls this form.
        /// </summary>
        [DllImport("SPA5.dll", EntryPoint = "SPA5_Set", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint SPA5_Set_x86(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.U1)] byte fActivProd,
            [MarshalAs(UnmanagedType.U4)] uint dwParam,
            [MarshalAs(UnmanagedType.U1)] ref byte pbySNv5Warning,
            [MarshalAs(UnmanagedType.U1)] ref byte pbySNv5WarningEx);

        [DllImport("SPA5x64.dll", EntryPoint = "SPA5_Set", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        private static extern uint SPA5_Set_x64(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.U1)] byte fActivProd,
            [MarshalAs(UnmanagedType.U4)] uint dwParam,
            [MarshalAs(UnmanagedType.U1)] ref byte pbySNv5Warning,
            [MarshalAs(UnmanagedType.U1)] ref byte pbySNv5WarningEx);

        /// <summary>
        /// Internal rather than private, so other code in the assembly can call it directly and
        /// skip the bitness switch in the public wrapper. The ref byte and ref uint parameters
        /// carry results back, and the StringBuilder is marshaled as an ANSI buffer that the native
        /// side can fill.
        /// </summary>
        [DllImport("SPA5x64.dll", EntryPoint = "SPA5_Check", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        internal static extern byte SPA5_Check_x64(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbyGetActive,
            StringBuilder lpszSerialActive,
            [MarshalAs(UnmanagedType.U4)] uint uiCountof,
            ref SERIALDATA psdActive,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialNew,
            ref SERIALNUMBER psnNew,
            [MarshalAs(UnmanagedType.U4)] uint dwExtendedProp,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbySNv5Err,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbySNv5ErrEx,
            [MarshalAs(UnmanagedType.U4)] ref uint lpdwError);

        [DllImport("SPA5.dll", EntryPoint = "SPA5_Check", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        internal static extern byte SPA5_Check_x86(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbyGetActive,
            StringBuilder lpszSerialActive,
            [MarshalAs(UnmanagedType.U4)] uint uiCountof,
            ref SERIALDATA psdActive,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialNew,
            ref SERIALNUMBER psnNew,
            [MarshalAs(UnmanagedType.U4)] uint dwExtendedProp,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbySNv5Err,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbySNv5ErrEx,
            [MarshalAs(UnmanagedType.U4)] ref uint lpdwError);

        /// <summary>
        /// Tests for any overlap with the ERRAPMULTI_DENIED mask, not all of it. A value of 0
        /// returns false, and ERRAP_MULTI_INSTANCE alone also returns false, because 2147483648 is
        /// larger than the mask and shares no bit with it. Enum.HasFlag would instead need every
        /// mask bit set.
        /// </summary>
        public static bool IS_ERRAPMULTI_DENIED(ERRAP dwErrAP)
        {
            return (dwErrAP & ERRAP.ERRAPMULTI_DENIED) != 0;
        }

        /// <summary>
        /// Returns the native load result unchanged; the forced reload that follows reports nothing
        /// back to the caller.
        /// </summary>
        public static uint SPA5_Load(IntPtr hwndOwner)
        {
            uint retVal = Environment.Is64BitProcess ? SPA5_Load_x64(hwndOwner) : SPA5_Load_x86(hwndOwner);
            // Runs after the load in every call. Because both imports set SetLastError,
            // Marshal.GetLastWin32Error read after this wrapper returns reflects the reload call,
            // not the load.
            SPA5_ToForceReload();
            return retVal;
        }

        /// <summary>
        /// Public, so callers can also force a reload on its own without loading again.
        /// </summary>
        public static void SPA5_ToForceReload()
        {
            if (Environment.Is64BitProcess)
                SPA5_ToForceReload_x64();
            else
                SPA5_ToForceReload_x86();
        }

        /// <summary>
        /// Forwards pActive by ref all the way down, so whatever the native call writes into the
        /// struct reaches the caller's variable.
        /// </summary>
        public static void SPA5_Get(string lpszRegKey, string lpszSerialID, ref SPA5Info pActive, int fActivProd, IntPtr hwndOwner, int nTimer)
        {
            if (Environment.Is64BitProcess)
                SPA5_Get_x64(lpszRegKey, lpszSerialID, ref pActive, fActivProd, hwndOwner, nTimer);
            else
                SPA5_Get_x86(lpszRegKey, lpszSerialID, ref pActive, fActivProd, hwndOwner, nTimer);
        }

        /// <summary>
        /// The broadest of three nested predicates: demo, complete or add-users counts as success.
        /// For example, SNV5CHECK_ADD_USERS_ACTIVE passes this test but fails both narrower ones
        /// below, and SNV5CHECK_DEMO_EXPIRED fails all three.
        /// </summary>
        public static bool SNV5CHECK_SUCCESS(SNV5CHECK bySNv5Get)
        {
            return bySNv5Get == SNV5CHECK.SNV5CHECK_DEMO_ACTIVE
                || bySNv5Get == SNV5CHECK.SNV5CHECK_COMPLETE_ACTIVE
                || bySNv5Get == SNV5CHECK.SNV5CHECK_ADD_USERS_ACTIVE;
        }

        /// <summary>
        /// Middle tier: it drops add-users, so only an active demo or an active complete state
        /// passes.
        /// </summary>
        public static bool SNV5CHECK_SUCCESS_COMPLETE_OR_DEMO(SNV5CHECK bySNv5Get)
        {
            return bySNv5Get == SNV5CHECK.SNV5CHECK_DEMO_ACTIVE
                || bySNv5Get == SNV5CHECK.SNV5CHECK_COMPLETE_ACTIVE;
        }

        /// <summary>
        /// Narrowest tier: only SNV5CHECK_COMPLETE_ACTIVE passes, so an active demo returns false
        /// here.
        /// </summary>
        public static bool SNV5CHECK_SUCCESS_COMPLETE(SNV5CHECK bySNv5Get)
        {
            return bySNv5Get == SNV5CHECK.SNV5CHECK_COMPLETE_ACTIVE;
        }

        /// <summary>
        /// Calls the seven-argument, void overload; the struct passed by ref carries the new data
        /// in and may be updated on return.
        /// </summary>
        public static void SPA5_Set(string lpszRegKey, string lpszSerialID, string lpszSerialNew, ref SPA5Info pNew, int fActivProd, IntPtr hwndOwner, int nTimer)
        {
            if (Environment.Is64BitProcess)
                SPA5_Set_x64(lpszRegKey, lpszSerialID, lpszSerialNew, ref pNew, fActivProd, hwndOwner, nTimer);
            else
                SPA5_Set_x86(lpszRegKey, lpszSerialID, lpszSerialNew, ref pNew, fActivProd, hwndOwner, nTimer);
        }

        /// <summary>
        /// Treats both a fresh registration and an existing one as success. SNV5WARNING_INVALID (0)
        /// and the demo and license warnings (3 to 5) all return false.
        /// </summary>
        public static bool SNV5WARNING_SUCCESS(SNV5WARNING bySNv5Set)
        {
            return bySNv5Set == SNV5WARNING.SNV5WARNING_REGISTER
                || bySNv5Set == SNV5WARNING.SNV5WARNING_ALREADY_REGISTERED;
        }

        /// <summary>
        /// True only for a new registration; SNV5WARNING_ALREADY_REGISTERED returns false here but
        /// true in SNV5WARNING_SUCCESS.
        /// </summary>
        public static bool SNV5WARNING_SUCCESS_REGISTER(SNV5WARNING bySNv5Set)
        {
            return bySNv5Set == SNV5WARNING.SNV5WARNING_REGISTER;
        }

        /// <summary>
        /// Private bitness switch for the six-argument SPA5_Set overload. It returns the native
        /// uint as is, and the two warning bytes come back through the ref parameters.
        /// </summary>
        private static uint css(string lpszRegKey, string lpszSerialID, byte fActivProd, uint dwParam, ref byte pbySNv5Warning, ref byte pbySNv5WarningEx)
        {
            if (Environment.Is64BitProcess)
                return SPA5_Set_x64(lpszRegKey, lpszSerialID, fActivProd, dwParam, ref pbySNv5Warning, ref pbySNv5WarningEx);
            return SPA5_Set_x86(lpszRegKey, lpszSerialID, fActivProd, dwParam, ref pbySNv5Warning, ref pbySNv5WarningEx);
        }

        /// <summary>
        /// The MarshalAs attributes on this managed method are metadata only; marshaling follows
        /// the extern declaration it forwards to. The StringBuilder and uiCountof travel together,
        /// since the count is the only buffer size the native side receives.
        /// </summary>
        public static byte SPA5_Check(
            [MarshalAs(UnmanagedType.LPWStr)] string lpszRegKey,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialID,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbyGetActive,
            StringBuilder lpszSerialActive,
            [MarshalAs(UnmanagedType.U4)] uint uiCountof,
            ref SERIALDATA psdActive,
            [MarshalAs(UnmanagedType.LPStr)] string lpszSerialNew,
            ref SERIALNUMBER psnNew,
            [MarshalAs(UnmanagedType.U4)] uint dwExtendedProp,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbySNv5Err,
            [MarshalAs(UnmanagedType.U1)] ref byte lpbySNv5ErrEx,
            [MarshalAs(UnmanagedType.U4)] ref uint lpdwError)
        {
            // Every ref argument is forwarded by ref, so all outputs the native code writes land
            // in the caller's variables. The byte result is returned unchanged.
            if (Environment.Is64BitProcess)
                return SPA5_Check_x64(lpszRegKey, lpszSerialID, ref lpbyGetActive, lpszSerialActive, uiCountof, ref psdActive, lpszSerialNew, ref psnNew, dwExtendedProp, ref lpbySNv5Err, ref lpbySNv5ErrEx, ref lpdwError);
            return SPA5_Check_x86(lpszRegKey, lpszSerialID, ref lpbyGetActive, lpszSerialActive, uiCountof, ref psdActive, lpszSerialNew, ref psnNew, dwExtendedProp, ref lpbySNv5Err, ref lpbySNv5ErrEx, ref lpdwError);
        }

        /// <summary>
        /// Int-based so it can hold -1 for an error; the same four values also appear as int
        /// constants further down.
        /// </summary>
        public enum ACTIV_STATUS
        {
            ACTIV_STATUS_ERROR = -1,
            ACTIV_STATUS_NO_SERVER_CHECK = 0,
            ACTIV_STATUS_ALLOWED = 1,
            ACTIV_STATUS_FORBIDDEN = 2,
        }

        /// <summary>
        /// Each named flag is a single bit, so one word can report several failures at once, but
        /// not every bit has a name (for example 32 and 2048 are unused). ERRAPMULTI_DENIED is a
        /// multi-bit mask, not a single failure.
        /// </summary>
        [Flags]
        public enum ERRAP : uint
        {
            ERRAP_REGKEY_UNKNOWN = 1u,
            ERRAP_READ_CONFIG = 2u,
            ERRAP_BAD_MASTER_NUMBER = 4u,
            ERRAP_BAD_SERIAL_NUMBER = 8u,
            ERRAP_CREATE_COOKIE_BYCONFIG = 16u,
            ERRAP_READ_CNXINFO = 64u,
            ERRAP_KEYTIME_NOT_DEFINE = 128u,
            ERRAP_KEYTIME_ERROR = 256u,
            ERRAP_KEYTIME_NOT_EQUAL = 512u,
            ERRAP_ANALYSE = 1024u,
            ERRAP_SET_ATOM = 4096u,
            ERRAP_GET_ATOM = 8192u,
            ERRAP_ATOM_NOT_IDENT = 16384u,
            ERRAP_SERVER_CHECK = 65536u,
            ERRAP_SERVER_DENIED = 131072u,
            ERRAP_WRITE_CONFIG = 262144u,
            ERRAP_BAD_MARKERS_SRV = 524288u,
            ERRAP_ASP_ERROR = 1048576u,
            ERRAP_BAD_HWND = 2097152u,
            ERRAP_INSUFFICIENT_BUFFER_SRV = 4194304u,
            ERRAP_WININET_SERVER_ERROR = 8388608u,
            ERRAP_CRYPT_SRV = 67108864u,
            ERRAP_DECRYPT_SRV = 134217728u,
            ERRAP_WRITE_SERIAL = 268435456u,
            ERRAP_SEND_HTTP_REQUEST = 536870912u,
            ERRAP_BAD_LICENSE_TERMINATE = 1073741824u,
            ERRAP_MULTI_INSTANCE = 2147483648u,
            /// <summary>
            /// Because this value spans several bits, Enum.ToString on a word that contains some of
            /// them may list individual flags rather than this name.
            /// </summary>
            ERRAPMULTI_DENIED = 141246989u,
        }

        /// <summary>
        /// Byte-based so it matches the one-byte byExpireMode field of SERIALNUMBER; the values run
        /// from 1 to 7 with no 0 member.
        /// </summary>
        public enum EXPIRE_MODE : byte
        {
            EXPIRE_COUNT_RUNS = 1,
            EXPIRE_TIME_WEEKS = 2,
            EXPIRE_TIME_DAYS = 3,
            EXPIRE_SIZE_MB = 4,
            EXPIRE_SIZE_100MB = 5,
            EXPIRE_LENGTH_MN = 6,
            EXPIRE_COUNT_TRANSAC = 7,
        }

        /// <summary>
        /// Byte-based to match the one-byte byInstallMode field of SERIALNUMBER; values run from 1
        /// to 6.
        /// </summary>
        public enum INSTALL_MODE : byte
        {
            INSTALL_MODE_FULL = 1,
            INSTALL_MODE_DEMO = 2,
            INSTALL_MODE_ADD_USERS = 3,
            INSTALL_MODE_REISSUE = 4,
            INSTALL_MODE_OEM = 5,
            INSTALL_MODE_SUBSCRIPTION = 6,
        }

        /// <summary>
        /// Byte-based status with 0 as DEMO_INVALID; the same values are repeated as byte constants
        /// DEMO_INVALID to DEMO_NOT_EXPIRED.
        /// </summary>
        public enum IS_EXPIRED : byte
        {
            DEMO_INVALID = 0,
            DEMO_NOT_LOADED = 1,
            DEMO_NOT_EXIST = 2,
            DEMO_EXPIRED = 3,
            DEMO_NOT_EXPIRED = 4,
        }

        /// <summary>
        /// Byte-based to match the byProductType field; 0 means undefined.
        /// </summary>
        public enum PRODUCTTYPE : byte
        {
            PRODUCTTYPE_UNDEFINED = 0,
            PRODUCTTYPE_SINGLE_USER = 1,
            PRODUCTTYPE_LICENSE = 2,
        }

        /// <summary>
        /// Passed by ref to native code with C#'s default sequential layout, so field order and
        /// types define the native layout. With default packing the 20-byte SERIALNUMBER is
        /// followed by the ushort at offset 20, and the struct is padded to 24 bytes for 4-byte
        /// alignment.
        /// </summary>
        public struct SERIALDATA
        {
            public SERIALNUMBER serialNumber;
            public ushort wLibraryVersion;
        }

        /// <summary>
        /// Default sequential layout gives these offsets: 0, 4, 8, 9, 10, 12, 13, 14, then one
        /// padding byte so dwConfigParam aligns at 16, for 20 bytes in all. Reordering or retyping
        /// a field shifts these offsets and breaks the match with the native side.
        /// </summary>
        public struct SERIALNUMBER
        {
            public uint dwProductId;
            public uint dwSerialRank;
            public byte byVersion;
            public byte byProductType;
            public ushort wUsers;
            public byte byInstallMode;
            public byte byExpireMode;
            public byte byExpireValue;
            public uint dwConfigParam;
        }

        /// <summary>
        /// Byte-based so a status byte from the native side can be cast straight to it before
        /// calling the SNV5CHECK_SUCCESS predicates.
        /// </summary>
        public enum SNV5CHECK : byte
        {
            SNV5CHECK_INVALID = 0,
            SNV5CHECK_NO_DATA = 1,
            SNV5CHECK_DEMO_ACTIVE = 2,
            SNV5CHECK_DEMO_EXPIRED = 3,
            SNV5CHECK_COMPLETE_ACTIVE = 4,
            SNV5CHECK_ADD_USERS_ACTIVE = 5,
        }

        /// <summary>
        /// Zero means success and every other value names one failure; this is a plain enumeration,
        /// not flags, so codes are never combined.
        /// </summary>
        public enum SNV5ERROR : byte
        {
            SNV5ERROR_SUCCESS = 0,
            SNV5ERROR_SPLIT_SERIAL_ID = 1,
            SNV5ERROR_SPLIT_SERIAL = 2,
            SNV5ERROR_BAD_CORRELATION = 3,
            SNV5ERROR_INVALID_FUNCTION = 4,
            SNV5ERROR_OPEN_FILE_TO_READ = 5,
            SNV5ERROR_OPEN_FILE_TO_WRITE = 6,
            SNV5ERROR_WINDOWS_CHECKFILE = 7,
            SNV5ERROR_BAD_CHECKFILE = 8,
            SNV5ERROR_INVALID_INSTALL_MODE = 9,
            SNV5ERROR_COMPLETE_ALREADY_EXISTS = 10,
            SNV5ERROR_DEMO_ALREADY_EXISTS = 11,
            SNV5ERROR_DEMO_INVALID = 12,
            SNV5ERROR_DEMO_EXPIRED = 13,
            SNV5ERROR_COMPLETE_NEEDED = 14,
            SNV5ERROR_ADD_USERS_NOT_LOADED = 15,
            SNV5ERROR_WINDOWS_READ_HEADER = 16,
            SNV5ERROR_READ_HEADER = 17,
            SNV5ERROR_DECRYPT_HEADER = 18,
            SNV5ERROR_WINDOWS_WRITE_HEADER = 19,
            SNV5ERROR_WRITE_HEADER = 20,
            SNV5ERROR_ENCRYPT_HEADER = 21,
            SNV5ERROR_WINDOWS_READ_SERIAL_FILE = 22,
            SNV5ERROR_READ_SERIAL_FILE = 23,
            SNV5ERROR_DECRYPT_SERIAL_FILE = 24,
            SNV5ERROR_WINDOWS_WRITE_SERIAL_FILE = 25,
            SNV5ERROR_WRITE_SERIAL_FILE = 26,
            SNV5ERROR_ENCRYPT_SERIAL_FILE = 27,
            SNV5ERROR_DEMO_NOT_EXIST = 28,
            SNV5ERROR_DATA_NOT_LOADED = 29,
            SNV5ERROR_SRV_INSUFFICIENT_BUFFER = 30,
            SNV5ERROR_SRV_HTTP_SEND_REQUEST = 31,
            SNV5ERROR_SRV_WININET_ERROR = 32,
            SNV5ERROR_SRV_PAGE_ERROR = 33,
            SNV5ERROR_SRV_ENCRYPT_REQUEST = 34,
            SNV5ERROR_SRV_DECRYPT_RESPONSE = 35,
            SNV5ERROR_MULTI_INSTANCE = 36,
            SNV5ERROR_CKECK_REGKEY = 37,
            SNV5ERROR_GET_B32STRING = 38,
            SNV5ERROR_ADD_USERS_ALREADY_LOADED = 39,
            SNV5ERROR_INVALID_FORMAT = 40,
            SNV5ERROR_INVALID_PARAMETER = 41,
            SNV5ERROR_ADD_USERS_WITHOUT_COMPLETE = 42,
            SNV5ERROR_NO_USER_REGISTERED = 43,
            SNV5ERROR_SRV_NO_DATA = 44,
            SNV5ERROR_SRV_AUTHENTICATION = 45,
            SNV5ERROR_SRV_PAGE_NOT_FOUND = 46,
            SNV5ERROR_DEMO_NOT_ACTIVE = 47,
        }

        /// <summary>
        /// Flags over a byte: every one of the eight bits has a name, so 255 means all checks
        /// failed and 0 means none.
        /// </summary>
        [Flags]
        public enum SNV5ERR_CRYPT : byte
        {
            SNV5ERR_CRYPT_PRODUCT_ID = 1,
            SNV5ERR_CRYPT_SERIAL_RANK = 2,
            SNV5ERR_CRYPT_PRODUCT_TYPE = 4,
            SNV5ERR_CRYPT_LICENCE_USERS = 8,
            SNV5ERR_CRYPT_INSTALL_MODE = 16,
            SNV5ERR_CRYPT_EXPIRE_MODE = 32,
            SNV5ERR_CRYPT_EXPIRE_VALUE = 64,
            SNV5ERR_CRYPT_BAD_CRC = 128,
        }

        /// <summary>
        /// Byte-based so the warning bytes from the native set calls can be cast to it before using
        /// the SNV5WARNING predicates.
        /// </summary>
        public enum SNV5WARNING : byte
        {
            SNV5WARNING_INVALID = 0,
            SNV5WARNING_REGISTER = 1,
            SNV5WARNING_ALREADY_REGISTERED = 2,
            SNV5WARNING_DEMO_SINGLE = 3,
            SNV5WARNING_DEMO_EXPIRED = 4,
            SNV5WARNING_LICENSE_REQUIRED = 5,
        }

        /// <summary>
        /// From here on, the enum values are repeated as untyped constants; comparing one with an
        /// enum member needs an explicit cast.
        /// </summary>
        public const byte PRODUCTTYPE_SINGLE_USER = 1;
        public const byte PRODUCTTYPE_LICENSE = 2;
        public const byte INSTALL_MODE_FULL = 1;
        public const byte INSTALL_MODE_DEMO = 2;
        public const byte INSTALL_MODE_ADD_USERS = 3;
        public const byte INSTALL_MODE_REISSUE = 4;
        public const byte INSTALL_MODE_OEM = 5;
        public const byte INSTALL_MODE_SUBSCRIPTION = 6;
        public const byte EXPIRE_COUNT_RUNS = 1;
        public const byte EXPIRE_TIME_WEEKS = 2;
        public const byte EXPIRE_TIME_DAYS = 3;
        public const byte EXPIRE_SIZE_MB = 4;
        public const byte EXPIRE_SIZE_100MB = 5;
        public const byte EXPIRE_LENGTH_MN = 6;
        public const byte EXPIRE_COUNT_TRANSAC = 7;
        /// <summary>
        /// Exists only as a constant, with no EXPIRE_MODE member; casting 8 to EXPIRE_MODE gives an
        /// unnamed value whose ToString is "8".
        /// </summary>
        public const byte EXPIRE_TIME_MONTHS = 8;
        public const byte DEMO_INVALID = 0;
        public const byte DEMO_NOT_LOADED = 1;
        public const byte DEMO_NOT_EXIST = 2;
        public const byte DEMO_EXPIRED = 3;
        public const byte DEMO_NOT_EXPIRED = 4;
        public const byte SNV5ERR_CRYPT_PRODUCT_ID = 1;
        public const byte SNV5ERR_CRYPT_SERIAL_RANK = 2;
        public const byte SNV5ERR_CRYPT_PRODUCT_TYPE = 4;
        public const byte SNV5ERR_CRYPT_LICENCE_USERS = 8;
        public const byte SNV5ERR_CRYPT_INSTALL_MODE = 16;
        public const byte SNV5ERR_CRYPT_EXPIRE_MODE = 32;
        public const byte SNV5ERR_CRYPT_EXPIRE_VALUE = 64;
        public const byte SNV5ERR_CRYPT_BAD_CRC = 128;
        public const byte SNV5ERROR_SUCCESS = 0;
        public const byte SNV5ERROR_SPLIT_SERIAL_ID = 1;
        public const byte SNV5ERROR_SPLIT_SERIAL = 2;
        public const byte SNV5ERROR_BAD_CORRELATION = 3;
        public const byte SNV5ERROR_INVALID_FUNCTION = 4;
        public const byte SNV5ERROR_OPEN_FILE_TO_READ = 5;
        public const byte SNV5ERROR_OPEN_FILE_TO_WRITE = 6;
        public const byte SNV5ERROR_WINDOWS_CHECKFILE = 7;
        public const byte SNV5ERROR_BAD_CHECKFILE = 8;
        public const byte SNV5ERROR_INVALID_INSTALL_MODE = 9;
        public const byte SNV5ERROR_COMPLETE_ALREADY_EXISTS = 10;
        public const byte SNV5ERROR_DEMO_ALREADY_EXISTS = 11;
        public const byte SNV5ERROR_DEMO_INVALID = 12;
        public const byte SNV5ERROR_DEMO_EXPIRED = 13;
        public const byte SNV5ERROR_COMPLETE_NEEDED = 14;
        public const byte SNV5ERROR_ADD_USERS_NOT_LOADED = 15;
        public const byte SNV5ERROR_WINDOWS_READ_HEADER = 16;
        public const byte SNV5ERROR_READ_HEADER = 17;
        public const byte SNV5ERROR_DECRYPT_HEADER = 18;
        public const byte SNV5ERROR_WINDOWS_WRITE_HEADER = 19;
        public const byte SNV5ERROR_WRITE_HEADER = 20;
        public const byte SNV5ERROR_ENCRYPT_HEADER = 21;
        public const byte SNV5ERROR_WINDOWS_READ_SERIAL_FILE = 22;
        public const byte SNV5ERROR_READ_SERIAL_FILE = 23;
        public const byte SNV5ERROR_DECRYPT_SERIAL_FILE = 24;
        public const byte SNV5ERROR_WINDOWS_WRITE_SERIAL_FILE = 25;
        public const byte SNV5ERROR_WRITE_SERIAL_FILE = 26;
        public const byte SNV5ERROR_ENCRYPT_SERIAL_FILE = 27;
        public const byte SNV5ERROR_DEMO_NOT_EXIST = 28;
        public const byte SNV5ERROR_DATA_NOT_LOADED = 29;
        public const byte SNV5ERROR_SRV_INSUFFICIENT_BUFFER = 30;
        public const byte SNV5ERROR_SRV_HTTP_SEND_REQUEST = 31;
        public const byte SNV5ERROR_SRV_WININET_ERROR = 32;
        public const byte SNV5ERROR_SRV_PAGE_ERROR = 33;
        public const byte SNV5ERROR_SRV_ENCRYPT_REQUEST = 34;
        public const byte SNV5ERROR_SRV_DECRYPT_RESPONSE = 35;
        public const byte SNV5ERROR_MULTI_INSTANCE = 36;
        public const byte SNV5ERROR_CKECK_REGKEY = 37;
        public const byte SNV5ERROR_GET_B32STRING = 38;
        public const byte SNV5ERROR_ADD_USERS_ALREADY_LOADED = 39;
        public const byte SNV5ERROR_INVALID_FORMAT = 40;
        public const byte SNV5ERROR_INVALID_PARAMETER = 41;
        public const byte SNV5ERROR_ADD_USERS_WITHOUT_COMPLETE = 42;
        public const byte SNV5ERROR_NO_USER_REGISTERED = 43;
        public const byte SNV5ERROR_SRV_NO_DATA = 44;
        public const byte SNV5ERROR_SRV_AUTHENTICATION = 45;
        public const byte SNV5ERROR_SRV_PAGE_NOT_FOUND = 46;
        public const byte SNV5ERROR_DEMO_NOT_ACTIVE = 47;
        /// <summary>
        /// Byte constants for serial ID and serial lengths, each given in a canonical form and a
        /// hyphenated form.
        /// </summary>
        public const byte LENGTH_SERIALID_CANONICAL = 12;
        public const byte LENGTH_SERIALID_HYPHEN = 14;
        public const byte LENGTH_SERIAL_CANONICAL = 36;
        public const byte LENGTH_SERIAL_HYPHEN = 41;
        /// <summary>
        /// A uint constant with no enum counterpart.
        /// </summary>
        public const uint MSG_ACTIVATION_CLOSE = 3276132497u;
        /// <summary>
        /// Int copies of the ACTIV_STATUS enum, including -1, which a byte could not hold.
        /// </summary>
        public const int ACTIV_STATUS_ERROR = -1;
        public const int ACTIV_STATUS_NO_SERVER_CHECK = 0;
        public const int ACTIV_STATUS_ALLOWED = 1;
        public const int ACTIV_STATUS_FORBIDDEN = 2;
        /// <summary>
        /// Uint copies of the ERRAP flags; IS_ERRAPMULTI_DENIED takes the enum, so raw values must
        /// be cast before calling it.
        /// </summary>
        public const uint ERRAP_REGKEY_UNKNOWN = 1u;
        public const uint ERRAP_READ_CONFIG = 2u;
        public const uint ERRAP_BAD_MASTER_NUMBER = 4u;
        public const uint ERRAP_BAD_SERIAL_NUMBER = 8u;
        public const uint ERRAP_CREATE_COOKIE_BYCONFIG = 16u;
        public const uint ERRAP_READ_CNXINFO = 64u;
        public const uint ERRAP_KEYTIME_NOT_DEFINE = 128u;
        public const uint ERRAP_KEYTIME_ERROR = 256u;
        public const uint ERRAP_KEYTIME_NOT_EQUAL = 512u;
        public const uint ERRAP_ANALYSE = 1024u;
        public const uint ERRAP_SET_ATOM = 4096u;
        public const uint ERRAP_GET_ATOM = 8192u;
        public const uint ERRAP_ATOM_NOT_IDENT = 16384u;
        public const uint ERRAP_SERVER_CHECK = 65536u;
        public const uint ERRAP_SERVER_DENIED = 131072u;
        public const uint ERRAP_WRITE_CONFIG = 262144u;
        public const uint ERRAP_BAD_MARKERS_SRV = 524288u;
        public const uint ERRAP_ASP_ERROR = 1048576u;
        public const uint ERRAP_BAD_HWND = 2097152u;
        public const uint ERRAP_INSUFFICIENT_BUFFER_SRV = 4194304u;
        public const uint ERRAP_WININET_SERVER_ERROR = 8388608u;
        public const uint ERRAP_CRYPT_SRV = 67108864u;
        public const uint ERRAP_DECRYPT_SRV = 134217728u;
        public const uint ERRAP_WRITE_SERIAL = 268435456u;
        public const uint ERRAP_SEND_HTTP_REQUEST = 536870912u;
        public const uint ERRAP_BAD_LICENSE_TERMINATE = 1073741824u;
        public const uint ERRAP_MULTI_INSTANCE = 2147483648u;
        public const uint ERRAPMULTI_DENIED = 141246989u;
        public const int IS_VALID_SIGNATURE = 262144;
        /// <summary>
        /// Declared as int while the SNV5CHECK enum is byte-based, so mixing the two needs a cast.
        /// </summary>
        public const int SNV5CHECK_INVALID = 0;
        public const int SNV5CHECK_NO_DATA = 1;
        public const int SNV5CHECK_DEMO_ACTIVE = 2;
        public const int SNV5CHECK_DEMO_EXPIRED = 3;
        public const int SNV5CHECK_COMPLETE_ACTIVE = 4;
        public const int SNV5CHECK_ADD_USERS_ACTIVE = 5;
        /// <summary>
        /// Int copies of SNV5WARNING, with the same cast rule against the byte-based enum.
        /// </summary>
        public const int SNV5WARNING_INVALID = 0;
        public const int SNV5WARNING_REGISTER = 1;
        public const int SNV5WARNING_ALREADY_REGISTERED = 2;
        public const int SNV5WARNING_DEMO_SINGLE = 3;
        public const int SNV5WARNING_DEMO_EXPIRED = 4;
        public const int SNV5WARNING_LICENSE_REQUIRED = 5;
        /// <summary>
        /// Two counter codes with no enum counterpart.
        /// </summary>
        public const int SNV5_DEMO_COUNTER_ADD = 1;
        public const int SNV5_DEMO_COUNTER_UPDATE = 2;
    }
}
