/*
 * Wraps the native OLRegistu.dll online-registration library through P/Invoke and drives its
 * registration dialog. The three structs mirror the fixed-size native records, and the extern
 * functions read, write and display them against a registry path. OnLineRegister chains these
 * calls: it closes the helper process, loads parameters and user data, shows the dialog, then
 * enables or disables the helper depending on the result. The key name, window handle and product
 * title live in static fields, so every OLR instance shares them. CheckOLR is a static precheck
 * for whether the DLL file and its registry key are present.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Security.AccessControl;
using System.Web;
using System.Security.Principal;
using System.Security.Cryptography;


namespace Calretec.Boost
{
    /// <summary>
    /// Holds the interop declarations and a small stateful facade; the instance members all read
    /// and write process-wide static storage.
    /// </summary>
    public class OLR
    {
        // OlrInfo structure
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OLRINFO
        {
            /// <summary>
            /// Sequential Unicode layout gives 4 + 16*2 + 16*2 + 256*2 + 4*4 = 596 bytes for the
            /// whole record.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)] public int dwSize;

            /// <summary>
            /// ByValTStr with SizeConst counts UTF-16 characters including the terminator, so at
            /// most 15 visible characters fit here and longer strings are truncated.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
                                          public string szVersion;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
                                          public string szProductVersion;

            /// <summary>
            /// Inline buffer of 256 characters (512 bytes), the largest field of this record.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
                                          public string szURL;

            [MarshalAs(UnmanagedType.I4)] public int dwDelay;

            [MarshalAs(UnmanagedType.I4)] public int dwBlindRetries;

            /// <summary>
            /// Marshalled as a plain 4-byte integer, not as a Win32 BOOL, so any nonzero value the
            /// native side writes is kept as is.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)] public int blnOLRSpy;

            [MarshalAs(UnmanagedType.I4)] public int dwExecCount;
        }

        // OlrSpy struct info
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct OLRSPYINFO
        {
            /// <summary>
            /// This record is 20 bytes: dwSize, a 4-byte BOOL and three 4-byte integers.
            /// </summary>
            [MarshalAs(UnmanagedType.I4)] public int dwSize;

            /// <summary>
            /// UnmanagedType.Bool maps to the 4-byte Win32 BOOL, so the field occupies 4 bytes
            /// despite being a C# bool.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
                                          public bool blnShowIcon;

            [MarshalAs(UnmanagedType.I4)] public int dwTimerLaunch;

            [MarshalAs(UnmanagedType.I4)] public int dwTimerClose;

            [MarshalAs(UnmanagedType.I4)] public int dwTimerLoop;
        }

        // Structure of the UserInfo
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USERINFO
        {
            /// <summary>
            /// Each 32-character field takes 64 bytes; sixteen such fields, five 64-character
            /// fields and the 2-character field add up to 834 characters, or 1668 bytes, before
            /// byInstallMode.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szNom;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szPrenom;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szSociete;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szFonction;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
                                          public string szAdresse;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
                                          public string szVille;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
                                          public string szPays;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szEmail;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szTelephone;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szFax;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szCodePostal;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szNumMaster;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szNameSoftware;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szDisplaySoftware;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szVersionSoftware;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szLanguage;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
                                          public string szNumLicense;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szNumberOfPost;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szTypeOfProduct;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                                          public string szVersionOs;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
                                          public string szRemarque;

            /// <summary>
            /// Two characters leave room for one visible character plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
                                          public string szDisableModem;

            /// <summary>
            /// A single byte at offset 1668; the following character buffer needs 2-byte alignment,
            /// so one padding byte follows.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)] public byte byInstallMode;

            /// <summary>
            /// Starts at offset 1670 and spans 189*2 = 378 bytes, bringing the whole record to
            /// exactly 2048 bytes; changing any SizeConst above shifts this total and the native
            /// layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 189)]
                                          public string szReserve;
        }

        // Initialize the structure of register server information
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_InitInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref USERINFO pUserInfo,
                                               int dwParam);

        // Retrieved information server register
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_GetInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref USERINFO pUserInfo);

        // Saves the information register Server
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_SetInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref USERINFO pUserInfo);

        // Retrieved userinfo
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_GetUserInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref USERINFO pUserInfo);

        // Save the userinfo
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_SetUserInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref USERINFO pUserInfo);

        // Retrieved product information
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_GetProductInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                                     ref USERINFO pUserInfo);

        // Save the product information
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_SetProductInfo([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                                     ref USERINFO pUserInfo);

        // Initialize the structure OLRINFO
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_InitParam([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref OLRINFO pOlrInfo,
                                                int dwParam);

        // Retrieved information OLRINFO
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_GetParam([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                               [MarshalAs(UnmanagedType.Struct)] ref OLRINFO pOlrInfo);

        // Saves the information OLRINFO
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_SetParam([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref OLRINFO pOlrInfo);

        // Indicates whether to activate OLRSpy
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_IsSpy([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath, ref OLRINFO pOlrInfo);

        // Enables or disables OLRSpy
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_EnableSpy([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                                [MarshalAs(UnmanagedType.LPWStr)] string pszAppPath,
                                                [MarshalAs(UnmanagedType.LPWStr)] string pszProductName, bool blnEnable);

        // Indicates if the product is registered
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_IsRegistered([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath);

        // Register the product without giving any user information
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_Register([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath);

        // Execute olrspy
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_OpenSpy([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                              [MarshalAs(UnmanagedType.LPWStr)] string pszPathFolder,
                                              [MarshalAs(UnmanagedType.LPWStr)] string pszProductName);

        // Terminates OLRSpy
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_CloseSpy([MarshalAs(UnmanagedType.LPWStr)] string pszProductName);

        // Remove the date retry
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_SetDateRetry([MarshalAs(UnmanagedType.LPWStr)] string pszPathReg);

        //run applet OLR
        /* RESULTS
        *   0 : OLR Complete successfully
        *   1 : The OLR is not ciurrectly launched
        *   2 : The OLR was cancelled 
        *   3 : An error occured that not concerned the License Manager
        */
        //TYPE DE REGISTRATION
        /* TYPE
        *   2   : For OLRSpy 
        *   1   : For menu
        *   0;3 : For Normal delimpe
        */
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern int OLR_OpenOLR(IntPtr hwndParent, [MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                             [MarshalAs(UnmanagedType.Struct)] ref OLRINFO pOlrInfo,
                                             [MarshalAs(UnmanagedType.Struct)] ref USERINFO pUserInfo, int dwTypeOLR,
                                             int dwFlags);

        // Indicates whether the configuration allows Internet access
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_IsInternetConfigured();

        // Changing installation mode (forces or removes OLRSpy)
        /* InstallMode = 'S' => OLRSpy is forced
        *   InstallMode = 'N' => OLRSpy is removed
        */
        [DllImport("OLRegistu.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        public static extern bool OLR_UpdateModeInstall([MarshalAs(UnmanagedType.LPWStr)] string pszRegPath,
                                                        byte byInstallMode, int dwNewRegistration);

        /// <summary>
        /// Static, so the registry path set by the most recent constructor or setter is seen by
        /// every instance and by OnLineRegister.
        /// </summary>
        private static string _szKeyName;
        /// <summary>
        /// Static parent window handle passed to OLR_OpenOLR; shared across instances like the key
        /// name.
        /// </summary>
        private static IntPtr _hWnd;
        /// <summary>
        /// Starts empty, so OLR_CloseSpy receives an empty product name unless szTitleProd is
        /// assigned first.
        /// </summary>
        private static string _szTitleProd = string.Empty;

        /// <summary>
        /// Stores the key name and resets the shared window handle to IntPtr.Zero, which also
        /// overwrites a handle set by an earlier instance.
        /// </summary>
        public OLR(string KeyName)
        {
            szKeyName = KeyName;
            hWnd = IntPtr.Zero;
        }

        /// <summary>
        /// The parameter hides the property name, hence this.hWnd on the assignment below.
        /// </summary>
        public OLR(string KeyName, IntPtr hWnd)
        {
            szKeyName = KeyName;
            this.hWnd = hWnd;
        }

        /// <summary>
        /// Instance accessor over the static _hWnd; a set here is visible to all OLR objects.
        /// </summary>
        public IntPtr hWnd
        {
            get { return _hWnd; }
            set { _hWnd = value; }
        }

        /// <summary>
        /// Registry path passed as pszRegPath to each native call in OnLineRegister.
        /// </summary>
        public string szKeyName
        {
            get { return _szKeyName; }
            set { _szKeyName = value; }
        }

        public string szTitleProd
        {
            get { return _szTitleProd; }
            set { _szTitleProd = value; }
        }

        /// <summary>
        /// bMenu selects the registration type code passed to OLR_OpenOLR: 1 when opened from a
        /// menu, 2 for the spy-triggered flow. The Boolean return values of the native calls are
        /// not checked; false comes back only when something throws, for example when the DLL
        /// cannot be loaded, and true otherwise, whatever the dialog result.
        /// </summary>
        public bool OnLineRegister(bool bMenu)
        {
            // Zero-initialised structs; their dwSize fields are left at 0 before being handed to
            // the native getters.
            var olrInfo = new OLRINFO();
            var userInfo = new USERINFO();

            try
            {
                // Closes any running helper first, using the shared product title, before the
                // dialog is shown.
                OLR_CloseSpy(szTitleProd);
                // Fills olrInfo and then userInfo from the registry path, so the dialog below
                // starts from stored values.
                OLR_GetParam(_szKeyName, ref olrInfo);
                OLR_GetInfo(_szKeyName, ref userInfo);

                // Both branches differ only in the type argument (1 or 2); flags are always 0, and
                // olrInfo and userInfo go by reference so the native side can update them.
                switch (bMenu
                            ? OLR_OpenOLR(hWnd, _szKeyName, ref olrInfo, ref userInfo, 1, 0)
                            : OLR_OpenOLR(hWnd, _szKeyName, ref olrInfo, ref userInfo, 2, 0))
                {
                    // Result 0 is the completed registration; only here is the helper possibly
                    // turned back on.
                    case 0:
                        // Full path of the entry executable, passed to OLR_EnableSpy as the
                        // application path.
                        var appPath = Path.GetFullPath(Assembly.GetEntryAssembly().Location);

                        // Reuses the same olrInfo that OLR_OpenOLR just received by reference to
                        // decide whether the helper should run.
                        if (OLR_IsSpy(_szKeyName, ref olrInfo))
                        {
                            OLR_EnableSpy(_szKeyName, appPath, userInfo.szNameSoftware, true);
                        }

                        break;
                    // Result 2 means the user cancelled, so the helper is disabled for the
                    // software name read into userInfo; no application path is needed, hence null.
                    case 2:
                        OLR_EnableSpy(_szKeyName, null, userInfo.szNameSoftware, false);
                        // Results 1 and 3, or any other value, fall through with no further action
                        // and the method still returns true.
                        break;
                }
            }
            catch (Exception something)
            {
                // Exceptions are only written to the console; the caller sees just the false
                // return.
                Console.WriteLine(something);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when both the DLL file exists in the application directory and the
        /// registry key can be opened; the registry probe is skipped when the file is missing.
        /// </summary>
        public static bool CheckOLR(String regKey)
        {
            // The path is built by plain concatenation with a backslash, so AppDirectory is
            // expected without a trailing separator.
            bool ret = File.Exists(Calretec.Core.AppUtil.AppDirectory + "\\OLRegistu.dll");

            if (ret)
            {
                // regKey is treated as a path under HKEY_LOCAL_MACHINE with a fixed subkey name
                // appended; e.g. regKey "SOFTWARE\\Foo" probes
                // "SOFTWARE\\Foo\\A34B91E75E884423AA24973EECD102F5", and a null result from
                // OpenSubKey means the key is absent or could not be opened.
                ret = Registry.LocalMachine.OpenSubKey(
                        regKey +
                        "\\A34B91E75E884423AA24973EECD102F5") != null;
            }

            return ret;
        }
    }
}
