/*
 * Win32 user32 imports for setting the cursor, mouse capture and release, reading and moving the
 * cursor position, and querying system metrics. Window and cursor handles are passed as int here.
 */
using System.Runtime.InteropServices;

namespace System.Windows.Controls
{
    static class CoreNative
    {
        /// <summary>
        /// ExactSpelling makes the runtime bind to the export named exactly as the method, without
        /// adding an A or W suffix.
        /// </summary>
        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern int SetCursor(int hcursor);

        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern int GetCapture();

        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern int SetCapture(int hWnd);

        [DllImport("user32", ExactSpelling = true, CharSet = CharSet.Auto)]
        internal static extern int ReleaseCapture();

        /// <summary>
        /// GetCursorPos fills a Win32 POINT, so MousePoint has to be laid out as two consecutive
        /// 32-bit integers.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        internal static extern bool GetCursorPos(out Calretec.Controls.MousePoint pt);

        [DllImport("user32.dll")]
        internal static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetSystemMetrics(int nIndex);
    }
}
