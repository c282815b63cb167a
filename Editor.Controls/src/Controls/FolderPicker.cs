using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;

namespace Calretec.Controls
{
    /// <summary>
    /// Provides WPF dialog that lets user to select a path/folder.
    /// </summary>
    public sealed class FolderPicker
    {
        /// <summary>
        /// Held in a field for the whole ShowDialog call so the delegate passed to native code is
        /// not collected while the dialog can still invoke it.
        /// </summary>
        private NativeMethods.BrowseDialogCallback callback;

        /// <summary>
        /// Creates new instance of the folder picker.
        /// </summary>
        public FolderPicker()
        {
            RootFolder = Environment.SpecialFolder.Desktop;
            Flags = BrowseInfoFlag.NewDialogStyle;
        }

        /// <summary>
        /// Gets or sets the owner window.
        /// </summary>
        public Window Owner { get; set; }

        /// <summary>
        /// Gets or sets dialog title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the root folder where the browsing starts from.
        /// </summary>
        public Environment.SpecialFolder RootFolder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a text field in the dialog is visible where the user can enter folder path.
        /// </summary>
        public bool IncludeTextBox
        {
            get { return (Flags & BrowseInfoFlag.IncludeTextBox) != 0; }
            set { SetFlag(BrowseInfoFlag.IncludeTextBox, value); }
        }

        /// <summary>
        /// Gets or sets selected path.
        /// </summary>
        public string SelectedPath { get; set; }

        /// <summary>
        /// Gets actual display name.
        /// </summary>
        public string DisplayName { get; private set; }

        private BrowseInfoFlag Flags { get; set; }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public bool ShowDialog()
        {
            callback = FolderPickerCallback;
            // With no Owner, the thread's active window is used as owner, so the dialog remains
            // modal to whatever window is in front.
            IntPtr owenerHandle = Owner == null ? NativeMethods.GetActiveWindow() : new WindowInteropHelper(Owner).Handle;
            IntPtr pidlPtr = IntPtr.Zero;

            // The HRESULT is ignored; failure is found by the PIDL still being zero, which then
            // makes ShowDialog return false without showing a dialog.
            NativeMethods.SHGetSpecialFolderLocation(owenerHandle, (int)RootFolder, ref pidlPtr);

            if (pidlPtr == IntPtr.Zero)
            {
                return false;
            }

            IntPtr bufferPtr = IntPtr.Zero;
            IntPtr selectedFolderPidlPtr = IntPtr.Zero;
            bool returnValue = false;

            try
            {
                // Display-name buffer of 260 characters, sized by the system default char size, so
                // it is 520 bytes when characters are two bytes wide.
                bufferPtr = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                NativeMethods.BrowseInfo browseInfo = new NativeMethods.BrowseInfo();
                browseInfo.Owner = owenerHandle;
                browseInfo.Buffer = bufferPtr;
                browseInfo.PidlRoot = pidlPtr;
                browseInfo.Callback = callback;
                browseInfo.Flags = (int)Flags;
                browseInfo.Data = IntPtr.Zero;
                // An empty or null Title falls back to the built-in caption.
                browseInfo.Title = string.IsNullOrEmpty(Title) ? "Select Folder or Path" : Title;

                selectedFolderPidlPtr = NativeMethods.SHBrowseForFolder(ref browseInfo);
                if (selectedFolderPidlPtr != IntPtr.Zero)
                {
                    StringBuilder path = new StringBuilder(260);
                    // The success result is ignored, so a selection with no file-system path, such
                    // as a virtual folder, sets SelectedPath to an empty string while still
                    // returning true.
                    NativeMethods.SHGetPathFromIDList(selectedFolderPidlPtr, path);
                    SelectedPath = path.ToString();
                    // DisplayName comes from the native buffer that the dialog wrote, not from the
                    // path.
                    DisplayName = Marshal.PtrToStringAuto(browseInfo.Buffer);
                    returnValue = true;
                }
            }
            finally
            {
                // Every native allocation is released in finally, so a throw during setup or the
                // dialog still frees the root PIDL, the chosen PIDL and the buffer.
                if (pidlPtr != IntPtr.Zero)
                {
                    NativeMethods.CoTaskMemFree(pidlPtr);
                }
                if (selectedFolderPidlPtr != IntPtr.Zero)
                {
                    NativeMethods.CoTaskMemFree(selectedFolderPidlPtr);
                }
                if (bufferPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(bufferPtr);
                }
                // Dropped only after the dialog returns, once native code can no longer call it.
                callback = null;
            }

            return returnValue;
        }

        /// <summary>
        /// Callback from the browse dialog: it pre-selects SelectedPath on open and enables OK only
        /// for items that resolve to a file-system path. It always returns 0.
        /// </summary>
        private int FolderPickerCallback(IntPtr hwnd, int msg, IntPtr lParam, IntPtr lpData)
        {
            switch (msg)
            {
                case (int)BrowseDialogEvent.Initialized:
                    if (!string.IsNullOrEmpty(SelectedPath))
                    {
                        // wParam 1 marks lParam as a path string rather than a PIDL; the message
                        // id matches the string width that the Auto charset marshals.
                        NativeMethods.SendMessage(new HandleRef(null, hwnd), NativeMethods.UM_SETSELW, 1, SelectedPath);
                    }
                    break;

                case (int)BrowseDialogEvent.SelectionChanged:
                    if (lParam != IntPtr.Zero)
                    {
                        // The path is converted only to test validity; the scratch buffer is freed
                        // at once and the text is never read.
                        IntPtr pathPtr = Marshal.AllocHGlobal(260 * Marshal.SystemDefaultCharSize);
                        bool valid = NativeMethods.SHGetPathFromIDList(lParam, pathPtr);
                        Marshal.FreeHGlobal(pathPtr);
                        NativeMethods.SendMessage(new HandleRef(null, hwnd), (int)BrowseDialogMessage.EnableOk, 0, valid ? 1 : 0);
                    }
                    break;

                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Sets or clears one bit and leaves the rest of Flags unchanged, so NewDialogStyle from
        /// the constructor survives IncludeTextBox changes.
        /// </summary>
        private void SetFlag(BrowseInfoFlag flag, bool value)
        {
            if (value)
            {
                Flags |= flag;
            }
            else
            {
                Flags &= ~flag;
            }
        }

        /// <summary>
        /// Options of the browse dialog.
        /// </summary>
        [Flags]
        private enum BrowseInfoFlag
        {
            IncludeTextBox = 16,
            NewDialogStyle = 64
        }

        /// <summary>
        /// Events the browse dialog reports to its callback.
        /// </summary>
        private enum BrowseDialogEvent
        {
            Initialized = 1,
            SelectionChanged = 2
        }

        /// <summary>
        /// Messages sent to the browse dialog.
        /// </summary>
        private enum BrowseDialogMessage
        {
            EnableOk = 1125,
            SetSelectionA = 1126,
            SetSelectionW = 1127
        }

        /// <summary>
        /// Native methods.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Picks the ANSI or wide set-selection message to match the character width that
            /// CharSet.Auto will marshal strings with.
            /// </summary>
            public static readonly int UM_SETSELW = Marshal.SystemDefaultCharSize == 1 ? (int)BrowseDialogMessage.SetSelectionA : (int)BrowseDialogMessage.SetSelectionW;

            /// <summary>
            /// Sends the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and does not return until the window procedure has processed the message. To send a message and return immediately, use the SendMessageCallback or SendNotifyMessage function.
            /// </summary>
            /// <param name="hWnd">Type: HWND
            /// A handle to the window whose window procedure will receive the message. If this parameter is HWND_BROADCAST ((HWND)0xffff), the message is sent to all top-level windows in the system, including disabled or invisible unowned windows, overlapped windows, and pop-up windows; but the message is not sent to child windows.
            /// Message-only windows are not top-level windows, and therefore are not recipients of a broadcast message. To broadcast a message to message-only windows as well as to top-level windows in the system, use the SendMessageTimeout function to send the message to each individual message-only window; that is, specify the hWnd of each message-only window. You can obtain their handles by using the FindWindowEx function.
            /// To get the HWND_BROADCAST definition, include the Winuser.h header file in your code.</param>
            /// <param name="Msg">Type: UINT
            /// The message to be sent.
            /// For lists of the system-defined messages, see System-Defined Messages (https://msdn.microsoft.com/en-us/library/windows/desktop/ms644880).</param>
            /// <param name="wParam">Type: WPARAM
            /// Additional message-specific information.</param>
            /// <param name="lParam">Type: LPARAM
            /// Additional message-specific information.</param>
            /// <returns>Type: LRESULT
            /// The return value specifies the result of the message processing; it depends on the message sent.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/ms644950</remarks>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(HandleRef hWnd, int Msg, int wParam, string lParam);

            /// <summary>
            /// Sends the specified message to a window or windows. The SendMessage function calls the window procedure for the specified window and does not return until the window procedure has processed the message. To send a message and return immediately, use the SendMessageCallback or SendNotifyMessage function.
            /// </summary>
            /// <param name="hWnd">Type: HWND
            /// A handle to the window whose window procedure will receive the message. If this parameter is HWND_BROADCAST ((HWND)0xffff), the message is sent to all top-level windows in the system, including disabled or invisible unowned windows, overlapped windows, and pop-up windows; but the message is not sent to child windows.
            /// Message-only windows are not top-level windows, and therefore are not recipients of a broadcast message. To broadcast a message to message-only windows as well as to top-level windows in the system, use the SendMessageTimeout function to send the message to each individual message-only window; that is, specify the hWnd of each message-only window. You can obtain their handles by using the FindWindowEx function.
            /// To get the HWND_BROADCAST definition, include the Winuser.h header file in your code.</param>
            /// <param name="Msg">Type: UINT
            /// The message to be sent.
            /// For lists of the system-defined messages, see System-Defined Messages (https://msdn.microsoft.com/en-us/library/windows/desktop/ms644880).</param>
            /// <param name="wParam">Type: WPARAM
            /// Additional message-specific information.</param>
            /// <param name="lParam">Type: LPARAM
            /// Additional message-specific information.</param>
            /// <returns>Type: LRESULT
            /// The return value specifies the result of the message processing; it depends on the message sent.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/ms644950</remarks>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SendMessage(HandleRef hWnd, int Msg, int wParam, int lParam);

            /// <summary>
            /// Retrieves a handle to the active window associated with the calling thread's message queue.
            /// </summary>
            /// <returns>Type: HWND
            /// The return value is the handle to the active window attached to the calling thread's message queue. Otherwise, the return value is NULL.
            /// If the calling thread's message queue does not have an associated active window, the return value is NULL.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/ms646292 </remarks>
            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr GetActiveWindow();

            /// <summary>
            /// Displays a dialog box that enables the user to select a Shell folder.
            /// </summary>
            /// <param name="lpbi">Type: LPBROWSEINFO
            /// A pointer to a BROWSEINFO structure that contains information used to display the dialog box.</param>
            /// <returns>Type: LPITEMIDLIST
            /// Returns a pointer to an item identifier list (PIDL) that specifies the location of the selected folder relative to the root of the namespace. The PIDL is allocated by the Shell and must be freed using the IMalloc interface returned in the BROWSEINFO structure pointed to by lpbi.
            /// If the user selects the Cancel button in the dialog box, the return value is NULL.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/bb773205.aspx</remarks>
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern IntPtr SHBrowseForFolder(ref BrowseInfo lpbi);

            /// <summary>
            /// Converts an item identifier list to a file system path.
            /// </summary>
            /// <param name="pidl">Type: LPCITEMIDLIST
            /// The address of an item identifier list that specifies a file or directory location relative to the root of the namespace (the desktop).</param>
            /// <param name="pszPath">Type: LPTSTR
            /// The address of a buffer to receive the file system path. This buffer must be at least MAX_PATH characters in size.</param>
            /// <returns>Type: BOOL
            /// Returns TRUE if successful, or FALSE otherwise.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/bb762194.aspx</remarks>
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern bool SHGetPathFromIDList(IntPtr pidl, IntPtr pszPath);

            /// <summary>
            /// Converts an item identifier list to a file system path.
            /// </summary>
            /// <param name="pidl">Type: LPCITEMIDLIST
            /// The address of an item identifier list that specifies a file or directory location relative to the root of the namespace (the desktop).</param>
            /// <param name="pszPath">Type: LPSTR
            /// The address of a buffer to receive the file system path. This buffer must be at least MAX_PATH characters in size.</param>
            /// <returns>Type: BOOL
            /// Returns TRUE if successful, or FALSE otherwise.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/bb762194</remarks>
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

            /// <summary>
            /// Retrieves the location of a special (system) folder.
            /// </summary>
            /// <param name="hwnd">Type: HWND
            /// This parameter is no longer used; always set it to NULL.</param>
            /// <param name="nFolder">Type: int
            /// A CSIDL value that identifies the folder whose location is to be retrieved. Only folders that are guaranteed to be present on a system are retrieved with SHGetSpecialFolderLocation. For example, the CSIDL_WINDOWS value is always available, but the CSIDL_MYMUSIC value is not. For systems upgraded from Microsoft Windows 95 and Windows 98, you can find the previous location of Startup, Desktop, StartMenu and Programs from the UserDataDirectory registry key as described in the Advanced Integration white paper. (The Advanced Integration white paper was available for Windows Vista and is no longer available.) The CSIDL values for which there are no Windows 9x equivalents will return CSIDL_DESKTOP in this case.
            /// Other valid CSIDL values are in the Shlobj.h file.
            /// If the calling application does not have sufficient security privilege to create CSIDL_COMMON folders for all users, the folder is returned without the CSIDL_FLAG_CREATE flag set. This allows the application to continue to function despite the failure.</param>
            /// <param name="ppidl">Type: LPITEMIDLIST*
            /// A returned pointer to an item ID list that specifies the folder's location relative to the root of the namespace (the desktop).
            /// If the function fails for any reason, the returned item ID list variable is set to NULL.
            /// You should always check the return value before examining the value of ppidl.</param>
            /// <returns>Type: HRESULT
            /// Returns S_OK if successful, or an error value otherwise.</returns>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/bb762203</remarks>
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            public static extern int SHGetSpecialFolderLocation(IntPtr hwnd, int nFolder, ref IntPtr ppidl);

            /// <summary>
            /// Frees a block of task memory previously allocated through a call to the CoTaskMemAlloc or CoTaskMemRealloc function.
            /// </summary>
            /// <param name="pv">Type: LPVOID
            /// Pointer to the memory block to be freed. If this parameter is NULL, the function has no effect.</param>
            /// <remarks>https://msdn.microsoft.com/en-us/library/windows/desktop/ff698364</remarks>
            [DllImport("ole32.dll", CharSet = CharSet.Auto, SetLastError = true)]
            internal static extern void CoTaskMemFree(IntPtr pv);

            /// <summary>
            /// Called by the dialog box to notify the application that an event has occurred.
            /// </summary>
            /// <param name="hwnd">Handle to the browse dialog box.</param>
            /// <param name="msg">Value that identifies the event.</param>
            /// <param name="lParam">Value whose use depends on the message.</param>
            /// <param name="data">Application-defined value that was specified in the BROWSEINFO structure.</param>
            /// <returns>Zero.</returns>
            public delegate int BrowseDialogCallback(IntPtr hwnd, int msg, IntPtr lParam, IntPtr data);

            /// <summary>
            /// Contains parameters for the SHBrowseForFolder function and receives information about the folder selected by the user.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 8)]
            public struct BrowseInfo
            {
                /// <summary>
                /// Type: HWND
                /// A handle to the owner window for the dialog box.
                /// </summary>
                public IntPtr Owner;
                /// <summary>
                /// Type: LPCITEMIDLIST
                /// The location of the root folder from which to start browsing.
                /// </summary>
                public IntPtr PidlRoot;
                /// <summary>
                /// Type: LPTSTR
                /// The address of a buffer to receive the display name of the folder selected by the user.
                /// </summary>
                public IntPtr Buffer;
                /// <summary>
                /// Type: LPCTSTR
                /// The title of the dialog box.
                /// </summary>
                public string Title;
                /// <summary>
                /// Type: UINT
                /// The flags that specify the options to be used when displaying the dialog box.
                /// </summary>
                public int Flags;
                /// <summary>
                /// Type: BFFCALLBACK
                /// The callback function to call when an event occurs.
                /// </summary>
                public BrowseDialogCallback Callback;
                /// <summary>
                /// Type: LPARAM
                /// An application-defined value passed back to the specified callback when the browse dialog calls it.
                /// </summary>
                public IntPtr Data;
                /// <summary>
                /// Type: int
                /// The image associated with the selected folder.
                /// </summary>
                public int Image;
            }
        }
    }
}
