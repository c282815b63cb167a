/*
 * Shows a library-management window whose labels come from resource strings and whose values and
 * button actions come from a LibraryManageContext. The constructor fills the text, and ShowAsync
 * then ties the window to an owner handle, sizes it for the monitor DPI, centers it, disables the
 * owner and returns a task. That task completes when the window closes, whether by the Close
 * button, Escape or the title bar. The Closed handler re-enables the owner only if ShowAsync
 * disabled it.
 */
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Graphics;
using Windows.System;
using WinRT;
using WinRT.Interop;

namespace Calretec.WinUI.LibraryManage
{
    public sealed partial class LibraryManageWindow : Window
    {
        /// <summary>
        /// Win32 window index that, when passed to SetWindowLongPtr, changes a top-level window's
        /// owner rather than its parent.
        /// </summary>
        private const int GWL_HWNDPARENT = -8;

        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        [DllImport("user32.dll")]
        private static extern bool IsWindowEnabled(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private readonly LibraryManageContext _context;
        /// <summary>
        /// Completed in the Closed handler. TrySetResult is used so that a second completion
        /// attempt is ignored instead of throwing.
        /// </summary>
        private readonly TaskCompletionSource _completion = new TaskCompletionSource();
        private IntPtr _ownerWindowHandle;
        /// <summary>
        /// True only when ShowAsync got a non-zero owner that was enabled and disabled it. An owner
        /// that was already disabled is left disabled on close.
        /// </summary>
        private bool _ownerWasEnabled;

        public LibraryManageWindow(LibraryManageContext context)
        {
            _context = context;

            InitializeComponent();

            AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Resources", "uPhoto.ico"));
            AppWindow.TitleBar.IconShowOptions = IconShowOptions.ShowIconAndSystemMenu;
            Title = ResourceStrings.frmLibraryManage.Manage_library;

            LIBRARY_SIZE.Text = ResourceStrings.frmLibraryManage.Library_size;
            ACCOUNT.Text = ResourceStrings.frmLibraryManage.Registered_account;
            DB_LOCATION.Text = ResourceStrings.frmLibraryManage.Library_location;
            PHOTOS_LOCATION.Text = ResourceStrings.frmLibraryManage.Local_photos_store;
            REMOVE_ACCOUNT.Content = ResourceStrings.Buttons.Remove;
            CHANGE_LIBRARY_LOCATION.Content = ResourceStrings.Buttons.Change___;
            CHANGE_STORAGE_LOCATION.Content = ResourceStrings.Buttons.Change___;
            FORGET_NOT_EXISTING_THUMBS.Content = ResourceStrings.frmLibraryManage.Forget_not_existing_thumbnails;
            RESCAN_ALL_FILES.Content = ResourceStrings.frmLibraryManage.Scan_all_images_for_changes;
            REMOVE_EMPTY_EVENTS.Content = ResourceStrings.frmLibraryManage.Remove_all_empty_Events_and_Albums;
            COPY.Content = ResourceStrings.frmLibraryManage.Copy_library___;
            CLEAR_LIBRARY.Content = ResourceStrings.frmLibraryManage.Clear_library;
            CLOSE.Content = ResourceStrings.Buttons.Close;

            LibrarySize = context.LibrarySize;
            AccountName = context.AccountName;
            DBPath = context.DatabasePath;
            StoragePath = context.StoragePath;
            REMOVE_ACCOUNT.IsEnabled = context.CanRemoveAccount;

            // The owner is re-enabled before focus is handed back to it, because a disabled window
            // cannot take the foreground.
            Closed += (_, _) =>
            {
                if (_ownerWasEnabled)
                {
                    EnableWindow(_ownerWindowHandle, true);
                    SetForegroundWindow(_ownerWindowHandle);
                }

                _completion.TrySetResult();
            };
        }

        public string LibrarySize
        {
            // Null is shown as empty text. These properties are write-only and write straight into
            // the display controls.
            set => LIBRARY_SIZE_VALUE.Text = value ?? string.Empty;
        }

        public string AccountName
        {
            set => ACCOUNT_NAME.Text = value ?? string.Empty;
        }

        public string DBPath
        {
            set => DB_LOCATION_VALUE.Text = value ?? string.Empty;
        }

        public string StoragePath
        {
            set => PHOTOS_LOCATION_VALUE.Text = value ?? string.Empty;
        }

        /// <summary>
        /// Expects a constructed, not yet shown window. An owner of IntPtr.Zero skips both owning
        /// and disabling.
        /// </summary>
        public Task ShowAsync(IntPtr owner, ElementTheme theme)
        {
            _ownerWindowHandle = owner;
            LayoutRoot.RequestedTheme = theme;

            var windowHandle = WindowNative.GetWindowHandle(this);
            if (owner != IntPtr.Zero)
            {
                // An owned window stays above its owner in z-order and is hidden when the owner is
                // minimized.
                NativeWindowMethods.SetWindowLongPtrW(windowHandle, GWL_HWNDPARENT, owner);
            }

            // The 760 by 400 client size is in 96-DPI units. For example, at 144 DPI the scale is
            // 1.5, so the client area becomes 1140 by 600 pixels.
            var scale = GetDpiForWindow(windowHandle) / 96.0;
            AppWindow.ResizeClient(new SizeInt32(
                (int)Math.Round(760 * scale),
                (int)Math.Round(400 * scale)));

            // Centering uses the outer AppWindow.Size after the resize, inside the work area of
            // the window's display, or of the primary display as a fallback. For example, a work
            // area at X 0 and 1920 wide with a window 1160 wide gives X = 380.
            var displayArea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Primary).WorkArea;
            AppWindow.Move(new PointInt32(
                displayArea.X + (displayArea.Width - AppWindow.Size.Width) / 2,
                displayArea.Y + (displayArea.Height - AppWindow.Size.Height) / 2));

            if (AppWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.IsMaximizable = false;
                presenter.IsMinimizable = false;
            }

            _ownerWasEnabled = owner != IntPtr.Zero && IsWindowEnabled(owner);
            if (_ownerWasEnabled)
            {
                EnableWindow(owner, false);
            }

            // If Activate throws, Close still raises Closed, which restores the owner and
            // completes the task before the exception is rethrown.
            try
            {
                Activate();
            }
            catch
            {
                Close();
                throw;
            }

            return _completion.Task;
        }

        /// <summary>
        /// Each button forwards to an optional context callback. A null callback makes the button
        /// do nothing, and the window stays open.
        /// </summary>
        private void RemoveAccount(object sender, RoutedEventArgs e) => _context.RemoveAccount?.Invoke();

        private void ChangeDatabaseLocation(object sender, RoutedEventArgs e) => _context.ChangeDatabasePath?.Invoke();

        private void ChangeStorageLocation(object sender, RoutedEventArgs e) => _context.ChangeStoragePath?.Invoke();

        private void ForgetNotExistingThumbs(object sender, RoutedEventArgs e) => _context.ForgetNotExistingThumbnails?.Invoke();

        private void RescanFiles(object sender, RoutedEventArgs e) => _context.RescanFiles?.Invoke();

        private void RemoveEmptyEvents(object sender, RoutedEventArgs e) => _context.RemoveEmptyEvents?.Invoke();

        private void Copy(object sender, RoutedEventArgs e) => _context.CopyLibrary?.Invoke();

        private void ClearLibrary(object sender, RoutedEventArgs e) => _context.ClearLibrary?.Invoke();

        private void Close(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Marking Escape as handled stops it routing further, and closing takes the same path as
        /// the Close button.
        /// </summary>
        private void Root_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Escape)
            {
                e.Handled = true;
                Close();
            }
        }
    }
}
