/*
 * Shows a modal settings dialog whose OK applies changes from every tab and whose other close
 * paths discard them. The constructor builds a fixed tab list and binds it to the navigation list.
 * ShowAsync gives the context the window handle, initializes each tab view, selects the starting
 * tab, sizes and centers the window, disables the owner, activates, and returns a pending task.
 * OnClosed releases each tab, re-enables the owner if this window disabled it, and completes the
 * task with the stored result, so ShowAsync must be called before the window closes.
 */
namespace Calretec.WinUI.SettingsUI;

using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Calretec.WinUI.Shell.Settings;
using Windows.Graphics;
using Windows.System;
using WinRT.Interop;

/// <summary>The Settings auxiliary window — navigation column on the left, the chosen tab's view
/// in the right area, OK / Cancel buttons at the bottom. The owner is disabled while it is open;
/// the caller awaits <see cref="ShowAsync"/> for the dialog result.</summary>
public sealed partial class SettingsWindow : Window
{
    private readonly SettingsContext context;
    /// <summary>
    /// Completed only from OnClosed; TrySetResult ignores any completion after the first, so a
    /// second Closed event cannot throw.
    /// </summary>
    private readonly TaskCompletionSource<bool> completion = new();
    private readonly List<SettingsTab> tabs;
    /// <summary>
    /// Stays false unless OnOk runs, so Cancel, Escape, the title-bar close and a failed activation
    /// all report false.
    /// </summary>
    private bool result;
    private nint ownerHandle;
    /// <summary>
    /// True only when this window itself disabled an enabled owner, so an owner that was already
    /// disabled is left disabled on close.
    /// </summary>
    private bool ownerReenabled;

    public SettingsWindow(SettingsContext context)
    {
        this.context = context;
        this.InitializeComponent();
        this.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "calretec.ico"));
        this.AppWindow.TitleBar.IconShowOptions = IconShowOptions.ShowIconAndSystemMenu;
        this.Title = ResourceStrings.Settings._Settings;
        this.okButton.Content = ResourceStrings.Buttons.Ok;
        this.cancelButton.Content = ResourceStrings.Buttons.Cancel;

        // Every view must implement ISettingsSection, because ShowAsync, OnOk and OnClosed cast
        // each view to it; list order is the navigation order.
        this.tabs = [
            new(SettingsSection.General, ResourceStrings.Buttons.General, Glyphs.General, new GeneralSettingsView()),
            new(SettingsSection.Appearance, ResourceStrings.Buttons.Appearance, Glyphs.Appearance, new AppearanceSettingsView()),
            new(SettingsSection.Import, ResourceStrings.Buttons.Import, Glyphs.Import, new ImportSettingsView()),
            new(SettingsSection.Viewer, ResourceStrings.Buttons.Viewer, Glyphs.Viewer, new RawSettingsView()),
            new(SettingsSection.Accounts, ResourceStrings.Buttons.Accounts, Glyphs.Accounts, new AccountsSettingsView()),
            new(SettingsSection.Language, ResourceStrings.Buttons.Language, Glyphs.Language, new LanguageSettingsView()),
            new(SettingsSection.Apps, ResourceStrings.Buttons.Apps, Glyphs.Apps, new AppsSettingsView()),
        ];
        this.tabsList.ItemsSource = this.tabs;
        this.Closed += this.OnClosed;
    }

    public Task<bool> ShowAsync(nint owner, ElementTheme theme)
    {
        this.ownerHandle = owner;
        this.RootGrid.RequestedTheme = theme;
        var hwnd = WindowNative.GetWindowHandle(this);

        // Hand the window handle to the context, then init each tab.
        this.context.SetWindowHandle(hwnd);
        // Runs after SetWindowHandle, so a view's Init can already use the handle through the
        // context.
        foreach (var tab in this.tabs) { ((ISettingsSection)tab.View).Init(this.context); }

        // Open the chosen tab.
        var initial = this.tabs.FirstOrDefault(t => t.Section == this.context.InitialSection) ?? this.tabs[0];
        this.tabsList.SelectedItem = initial;

        // Parent the window to the host (ownership ⇒ always above its owner), centered on the work area.
        if (owner != nint.Zero)
        {
            NativeWindowMethods.SetWindowLongPtrW(hwnd, -8, owner); // GWLP_HWNDPARENT
        }

        // Sizes are given at 96 DPI and scaled; at 144 DPI the scale is 1.5 and the client area
        // becomes 1290 by 990.
        var scale = GetDpiForWindow(hwnd) / 96.0;
        this.AppWindow.ResizeClient(new SizeInt32(
            (int)Math.Round(860 * scale),
            (int)Math.Round(660 * scale)));
        // Centering uses the outer size after the resize; with a 1920-wide work area at X 0 and a
        // 1300-wide window, the left edge is (1920 - 1300) / 2 = 310.
        var work = DisplayArea.GetFromWindowId(this.AppWindow.Id, DisplayAreaFallback.Primary).WorkArea;
        this.AppWindow.Move(new PointInt32(
            work.X + ((work.Width - this.AppWindow.Size.Width) / 2),
            work.Y + ((work.Height - this.AppWindow.Size.Height) / 2)));

        if (this.AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.IsMaximizable = false;
            presenter.IsMinimizable = false;
        }

        // Modal behavior: disable the owner window so it takes no user input until the
        // dialog closes.
        this.ownerReenabled = owner != nint.Zero && IsWindowEnabled(owner);
        if (this.ownerReenabled)
        {
            EnableWindow(owner, false);
        }

        try
        {
            this.Activate();
        }
        catch
        {
            // Do not leave the host disabled when activation is denied.
            this.Close();
            // The Close above has already raised OnClosed, which re-enabled the owner and
            // completed the task with false; rethrowing lets the caller see the activation
            // failure.
            throw;
        }
        return this.completion.Task;
    }

    [DllImport("user32.dll")] private static extern uint GetDpiForWindow(nint hwnd);
    [DllImport("user32.dll")] private static extern bool EnableWindow(nint hwnd, bool enable);
    [DllImport("user32.dll")] private static extern bool IsWindowEnabled(nint hwnd);
    [DllImport("user32.dll")] private static extern bool SetForegroundWindow(nint hwnd);

    private void OnClosed(object sender, WindowEventArgs args)
    {
        // Release runs on every close, whether or not Apply ran.
        foreach (var tab in this.tabs) { ((ISettingsSection)tab.View).Release(); }
        if (this.ownerReenabled)
        {
            // Restore the owner's input, then bring it forward explicitly.
            EnableWindow(this.ownerHandle, true);
            _ = SetForegroundWindow(this.ownerHandle);
        }
        // Reports true only if OnOk set the result before calling Close.
        this.completion.TrySetResult(this.result);
    }

    private void OnTabSelected(object sender, SelectionChangedEventArgs args)
    {
        // SelectedItem can be null, in which case the shown view is left as it is.
        if (this.tabsList.SelectedItem is SettingsTab tab)
        {
            this.contentPresenter.Content = tab.View;
        }
    }

    private void OnTabPointerPressed(object sender, PointerRoutedEventArgs args)
    {
        // Selects a row on a left-button press only; presses with other buttons, or on elements
        // without a SettingsTab data context, change nothing.
        if (sender is FrameworkElement row
            && row.DataContext is SettingsTab tab
            && args.GetCurrentPoint(null).Properties.IsLeftButtonPressed)
        {
            this.tabsList.SelectedItem = tab;
        }
    }

    private void OnTabContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
    {
        // Clears the container's default padding and minimum size so each row takes the height of
        // its own template, keeping a 2-pixel gap on the right.
        args.ItemContainer.Padding = new Thickness(0);
        args.ItemContainer.MinHeight = 0;
        args.ItemContainer.MinWidth = 0;
        args.ItemContainer.Margin = new Thickness(0, 0, 2, 0);
    }

    private void OnOk(object sender, RoutedEventArgs args)
    {
        // All tabs apply before the result is set; if an Apply throws, the result stays false and
        // the window stays open.
        foreach (var tab in this.tabs) { ((ISettingsSection)tab.View).Apply(); }
        this.result = true;
        this.Close();
    }

    /// <summary>
    /// Closes without applying, so OnClosed reports false.
    /// </summary>
    private void OnCancel(object sender, RoutedEventArgs args) => this.Close();

    private void OnRootKeyDown(object sender, KeyRoutedEventArgs args)
    {
        if (args.Key == VirtualKey.Escape)
        {
            // Marks the key handled so it goes no further, then closes as Cancel does.
            args.Handled = true;
            this.Close();
        }
    }
}
