/*
 * Wraps three user32 calls so that callers can read or move the screen cursor and read the primary
 * screen's size in pixels. Each read makes a fresh native call, and nothing is cached.
 */
using System.Runtime.InteropServices;
using Calretec.Controls;

namespace Calretec.Engine.Tools.Behaviors
{
    /// <summary>
    /// The screen cursor position and the primary screen size, in pixels (Win32).
    /// </summary>
    public static class MouseHelper
    {
        /// <summary>
        /// These are the GetSystemMetrics indices for the primary screen's width (0) and height
        /// (1).
        /// </summary>
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out MousePoint point);

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        public static MousePoint CursorPos
        {
            get
            {
                // GetCursorPos fills point through the out parameter, and the bool it returns is
                // not checked.
                GetCursorPos(out MousePoint point);
                return point;
            }
            set => SetCursorPos(value.X, value.Y);
        }

        /// <summary>
        /// The size is queried on every access, so it follows a change of display resolution.
        /// </summary>
        public static int ScreenWidth => GetSystemMetrics(SM_CXSCREEN);

        public static int ScreenHeight => GetSystemMetrics(SM_CYSCREEN);
    }
}
