using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Calretec.Platform.Win
{
    /// <summary>The desktop wallpaper of the user, set through the system.</summary>
    public static class Wallpaper
    {
        private const int SPI_SETDESKWALLPAPER = 0x0014;
        private const int SPIF_UPDATEINIFILE = 0x01;
        private const int SPIF_SENDCHANGE = 0x02;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SystemParametersInfo(int action, int param, string value, int winIni);

        /// <summary>
        /// Makes the picture the wallpaper: filling the screen (cropped) or fitted in it (whole).
        /// A failure is logged; the wallpaper stays as it was.
        /// </summary>
        public static void Set(string path, bool fill)
        {
            try
            {
                using (RegistryKey desktop = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true))
                {
                    desktop?.SetValue("WallpaperStyle", fill ? "10" : "6");
                    desktop?.SetValue("TileWallpaper", "0");
                }
                if (!SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, path, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE))
                {
                    uCoreServices.Logger.Logger.Append("Wallpaper " + path + ": error " + Marshal.GetLastWin32Error());
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is PlatformNotSupportedException || ex is UnauthorizedAccessException)
            {
                uCoreServices.Logger.Logger.Append("Wallpaper " + path + ": " + ex.Message);
            }
        }
    }
}
