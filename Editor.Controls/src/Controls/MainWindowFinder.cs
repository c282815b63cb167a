using System;
using System.Runtime.InteropServices;

#nullable enable

namespace Calretec.Controls
{
    /// <summary>
    /// Not thread-safe: each search keeps its state in instance fields shared by the callback.
    /// </summary>
    public class MainWindowFinder
    {
        private IntPtr bufferedHandle;
        private int bufferedProcessId;

        public delegate bool EnumThreadWindowsCallback(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// Retrieves the handle to sibling, child or parent window depending on the specified relationship.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindow(HandleRef hWnd, int uCmd);

        /// <summary>
        /// Determines the visibility state of the specified window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "IsWindowVisible", CharSet = CharSet.Auto)]
        public static extern bool IsWindowVisible(HandleRef hWnd);

        /// <summary>
        /// Retrieves the identifier of the thread that created the specified window and, optionally, the identifier of the process that created the window.
        /// </summary>
        /// <param name="processId">
        /// A pointer to a variable that receives the process identifier. 
        /// If this parameter is not NULL, GetWindowThreadProcessId copies the identifier of the process to the variable; otherwise, it does not.
        /// </param>
        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowThreadProcessId(HandleRef handle, out int processId);

        [DllImport("user32.dll", EntryPoint = "EnumWindows", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool EnumWindows(EnumThreadWindowsCallback callback, IntPtr extraData);

        /// <summary>
        /// Finds the visible top-level window without an owner that belongs to the specified process.
        /// </summary>
        public IntPtr FindMainWindow(int processId)
        {
            // The result is reset first, so a search that finds nothing returns IntPtr.Zero rather
            // than a previous result.
            this.bufferedHandle = IntPtr.Zero;
            this.bufferedProcessId = processId;

            var enumThreadWindowsCallback = new EnumThreadWindowsCallback(this.EnumWindowsCallback);
            EnumWindows(enumThreadWindowsCallback, IntPtr.Zero);
            // Keeps the delegate reachable until EnumWindows returns, so the native callback
            // cannot hit a collected delegate.
            GC.KeepAlive(enumThreadWindowsCallback);
            return this.bufferedHandle;
        }

        private bool IsMainWindow(IntPtr handle)
        {
            // A command value of 4 asks GetWindow for the owner. A zero result means an unowned
            // window, which must also be visible to qualify.
            return GetWindow(new HandleRef(this, handle), 4) == IntPtr.Zero && IsWindowVisible(new HandleRef(this, handle));
        }

        private bool EnumWindowsCallback(IntPtr handle, IntPtr lParam)
        {
            GetWindowThreadProcessId(new HandleRef(this, handle), out var processId);
            // 対象プロセスのメインウィンドウが見つかったら列挙を終了
            if (processId != this.bufferedProcessId || !this.IsMainWindow(handle))
            {
                // Returning true continues the enumeration. False stops it at the first match, so
                // only the first unowned visible window in enumeration order is returned.
                return true;
            }
            this.bufferedHandle = handle;
            return false;
        }
    }
}
