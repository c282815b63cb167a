/*
 * Reports whether the process runs with a package identity, caching the answer after the first
 * read. Windows 7 or lower gives false without a native call; otherwise GetCurrentPackageFullName
 * is called twice, first for the length, then with a buffer of that size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Calretec.Controls
{
    /// <summary>
    /// Provides a helper that allows you to manage with app's deployment.
    /// </summary>
    public class DesktopBridgeHelpers
    {
        /// <summary>
        /// Null until IsRunningAsUwp is first read; later reads return the cached value.
        /// </summary>
        private static bool? isRunningAsUWP = null;

        /// <summary>
        /// Gets a Boolean value indicating whether the app is running as UWP.
        /// </summary>
        public static bool IsRunningAsUwp
        {
            get
            {
                if (isRunningAsUWP == null)
                {
                    if (IsWindows7OrLower)
                    {
                        isRunningAsUWP = false;
                    }
                    else
                    {
                        // This first call only fills length with the needed size; its return value
                        // is ignored.
                        int length = 0;
                        var sb = new StringBuilder(0);
                        GetCurrentPackageFullName(ref length, sb);

                        sb = new StringBuilder(length);
                        // Any return code other than 15700 counts as running as UWP.
                        isRunningAsUWP = GetCurrentPackageFullName(ref length, sb) != 15700;
                    }
                }

                return isRunningAsUWP.Value;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        private static bool IsWindows7OrLower
        {
            get
            {
                var versionMajor = Environment.OSVersion.Version.Major;
                var versionMinor = Environment.OSVersion.Version.Minor;
                // Major 6 and minor 1 give 6.1; major 10 and minor 0 give 10.0.
                double version = versionMajor + (double)versionMinor / 10;
                return version <= 6.1;
            }
        }
    }
}
