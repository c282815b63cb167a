/*
 * Shows a small owned window that asks how to trash items and reports the choice as Cancel,
 * AlbumsOnly or FilesAlso. ShowAsync makes the window owned by the given handle, sizes it for the
 * current DPI and centres it on a monitor's work area. It then disables the owner and activates
 * the window, returning a task that completes only when the window closes. Buttons and Escape
 * store a result and call Close. The Closed handler re-enables the owner and completes the task
 * with the stored result.
 */
using Microsoft.UI;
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
using WinRT.Interop;

namespace Calretec.WinUI.Dialogs;

public sealed partial class TrashItemsDialog : Window
{
    /// <summary>
    /// Index passed to SetWindowLongPtrW to set the owner of the dialog's window.
    /// </summary>
    private const int GWL_HWNDPARENT = -8;

    /// <summary>
    /// Stays Cancel unless button 2 or 3 sets it, so Escape, the Cancel button or the title-bar
    /// close all yield Cancel.
    /// </summary>
    private TrashItemsResult result = TrashItemsResult.Cancel;
    private IntPtr owner;
    private bool reEnableOwner;
    private readonly TaskCompletionSource<TrashItemsResult> taskComplete = new();

    public TrashItemsDialog()
    {
        InitializeComponent();
        AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Resources", "main.ico"));
        AppWindow.TitleBar.IconShowOptions = IconShowOptions.ShowIconAndSystemMenu;
        Title = uPhoto.ResourceStrings.frmMain.Trash_1;
        lb.Text = uPhoto.ResourceStrings.frmMain.Trash_2;
        btn1.Content = uPhoto.ResourceStrings.Buttons.Cancel;
        btn2.Content = uPhoto.ResourceStrings.frmMain.Trash_3;
        btn3.Content = uPhoto.ResourceStrings.frmMain.Trash_4;
        root.Loaded += TrashItemsDialog_Loaded;
        Closed += TrashItemsDialog_Closed;
    }

    public Task<TrashItemsResult> ShowAsync(IntPtr owner, ElementTheme theme)
    {
        this.owner = owner;
        root.RequestedTheme = theme;
        if (owner!= IntPtr.Zero)
            NativeWindowMethods.SetWindowLongPtrW(WindowNative.GetWindowHandle(this), GWL_HWNDPARENT, owner);
        // Moving onto the owner first makes the display lookup below pick the owner's monitor.
        if (GetWindowRect(owner, out WindowRect rect))
            AppWindow.Move(new(rect.Left, rect.Top));
        // At 120 DPI the factor is 1.25, so the client area becomes 614 by 239 pixels after
        // rounding.
        double scalingFactor = GetDpiForWindow(WindowNative.GetWindowHandle(this)) / 96.0;
        AppWindow.ResizeClient(new((int)Math.Round(491 * scalingFactor), (int)Math.Round(191 * scalingFactor)));
        var workArea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Primary).WorkArea;
        AppWindow.Move(new(workArea!.X + (workArea.Width - AppWindow.Size.Width) / 2, workArea.Y + (workArea.Height - AppWindow.Size.Height) / 2));
        if (AppWindow.Presenter is OverlappedPresenter p)
        {
            p.IsMaximizable = false;
            p.IsMinimizable = false;
        }
        // Only an owner that was enabled here is disabled, so the Closed handler never enables one
        // that was already disabled.
        reEnableOwner = owner!= IntPtr.Zero && IsWindowEnabled(owner);
        if (reEnableOwner)
            EnableWindow(owner, false);
        try
        {
            Activate();
        }
        catch
        {
            // Closing runs the Closed handler, which restores the owner and completes the task
            // before the exception is rethrown.
            Close();
            throw;
        }
        return taskComplete.Task;
    }

    [DllImport("user32.dll")]
    static extern uint GetDpiForWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    static extern bool GetWindowRect(IntPtr hwnd, out WindowRect lpRect);

    [DllImport("user32.dll", SetLastError = true)]
    static extern bool EnableWindow(IntPtr hwnd, bool enable);

    [DllImport("user32.dll", SetLastError = true)]
    static extern bool IsWindowEnabled(IntPtr hwnd);

    [DllImport("user32.dll")]
    static extern bool SetForegroundWindow(IntPtr hWnd);

    private void TrashItemsDialog_Closed(object sender, WindowEventArgs args)
    {
        if (reEnableOwner)
        {
            // The owner is enabled before it is brought to the foreground.
            EnableWindow(owner, true);
            SetForegroundWindow(owner);
        }
        // TrySetResult does not throw if the task already has a result.
        taskComplete.TrySetResult(result);
    }

    private void TrashItemsDialog_Loaded(object sender, RoutedEventArgs args)
    {
        // Keyboard focus starts on the Cancel button.
        btn1.Focus(FocusState.Programmatic);
    }

    private void TrashItemsDialog_KeyDown(object sender, KeyRoutedEventArgs args)
    {
        if (args.Key == VirtualKey.Escape)
        {
            // Marked handled so the key is not routed further.
            args.Handled = true;
            Close();
        }
    }

    private void Button1_Click(object sender, RoutedEventArgs args)
    {
        Close();
    }

    private void Button2_Click(object sender, RoutedEventArgs args)
    {
        result = TrashItemsResult.AlbumsOnly;
        Close();
    }

    private void Button3_Click(object sender, RoutedEventArgs args)
    {
        result = TrashItemsResult.FilesAlso;
        Close();
    }

    /// <summary>
    /// Field order matches the Win32 RECT layout that GetWindowRect fills.
    /// </summary>
    private struct WindowRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
