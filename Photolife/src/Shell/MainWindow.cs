/*
 * A WPF window that hosts WinUI content in XAML islands, WinForms controls and a WPF frame, and
 * lets the view model place content in each area through its Set methods. The constructor creates
 * the PhotolifeViewModel, makes it the DataContext and registers both it and the window with
 * ApplicationModel.CurrentModel. Each XamlIslandHost makes a child "static" window, puts a
 * DesktopWindowXamlSource on it and fills it with a shared background color. When a hosting grid
 * changes size, the matching island is resized in device pixels. Focus requests that arrive as
 * WindowFocus messages are handled later on the dispatcher.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.UI;
using Microsoft.UI.Content;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Hosting;
using Calretec.BusinessLogic;
using Windows.Foundation;
using Windows.Graphics;
using WinRT;
using Calretec.WinUI;
using Photolife;
using uCoreServices;
using uStorage;
using static uStorage.DB;
using uPhoto.Controls;
using System.Windows.Forms.Integration;

namespace Shell;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public sealed partial class MainWindow : System.Windows.Window, IMainWindow
{
    private readonly PhotolifeViewModel viewModel;

    public MainWindow()
    {
        uPhoto.Controls.FontManager.Init();
        this.InitializeComponent();
        this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        this.WindowState = WindowState.Maximized;
        this.Loaded += this.MainWindow_Loaded;
        // The view model gets a reference back to this window, and the same instance becomes the
        // binding context and the app-wide MainViewModel.
        this.viewModel = new PhotolifeViewModel()
        {
            Window = this
        };
        this.DataContext = this.viewModel;
        ApplicationModel.CurrentModel.MainViewModel = this.viewModel;
        ApplicationModel.CurrentModel.WpfWindow = this;
        this.Closing += this.MainWindow_Closing;
        Background = new SolidColorBrush(Theme.Current.SolidBackgroundFillColorBaseBrush.WpfColor());
        // BackgroundColor is static, so every island host paints with this one value;
        // ColorToWin32Uint converts the fixed dark or light color to the native COLORREF layout
        // that the host's paint code expects.
        XamlIslandHost.BackgroundColor = (Theme.IsDark ? new System.Windows.Media.Color() { A = 255, R = 32, G = 32, B = 32 } : new System.Windows.Media.Color() { A = 255, R = 250, G = 250, B = 250 }).ColorToWin32Uint();
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
        this.viewModel.WindowLoaded();
        this.RootGrid.Background = new SolidColorBrush(Theme.Current.SolidBackgroundFillColorBaseBrush.WpfColor());
        this.TreeSplitter.Background = new SolidColorBrush(Theme.Current.DividerStrokeColorDefaultBrush.WpfColor());
        this.KeywordsSplitter.Background = new SolidColorBrush(Theme.Current.DividerStrokeColorDefaultBrush.WpfColor());
        this.KeywordsGrid.Background = new SolidColorBrush(Theme.Current.SolidBackgroundFillColorBaseBrush.WpfColor());
        this.MainGrid.Background = new SolidColorBrush(Theme.Current.SolidBackgroundFillColorBaseBrush.WpfColor());
        // ObserveOnDispatcher delivers each WindowFocus message on this window's UI thread, which
        // FocusContent needs for its calls into WPF and the islands.
        Messages.Instance.Observe<WindowFocus>().ObserveOnDispatcher().Subscribe(this.Messages_WindowFocus);
    }

    /// <summary>
    /// Resizes an island's content to its grid's current size. It returns early when the host has
    /// no XAML source (not built yet, or already destroyed) or the size is NaN. DIPs become device
    /// pixels through the TransformToDevice scale and are rounded up, so 300.5 DIPs at a 1.5 scale
    /// gives 450.75, which becomes 451.
    /// </summary>
    private void ResizeIsland(XamlIslandHost container, FrameworkElement host)
    {
        if (container?.GetXamlSource()?.SiteBridge == null)
        {
            return;
        }

        double width = host.ActualWidth;
        double height = host.ActualHeight;
        if (double.IsNaN(width) || double.IsNaN(height))
        {
            return;
        }

        var dpiScale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
        container.GetXamlSource().SiteBridge.MoveAndResize(
            new RectInt32(0, 0, (int)Math.Ceiling(width * dpiScale.M11), (int)Math.Ceiling(height * dpiScale.M22)));
    }

    private void TopbarGrid_SizeChanged(object sender, SizeChangedEventArgs _)
    {
        ResizeIsland(this.TopbarHost, this.TopbarGrid);
    }

    private void ToolbarGrid_SizeChanged(object sender, SizeChangedEventArgs _)
    {
        ResizeIsland(this.ToolbarHost, this.ToolbarGrid);
    }

    private void WinUIAreaGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ResizeIsland(this.WinUIAreaHost, this.WinUIAreaGrid);
    }

    public void SetTopbar(object content)
    {
        // The bar's rows take the height they need: in a stack it is measured without a height limit,
        // and the top row follows its height.
        var bar = (Microsoft.UI.Xaml.FrameworkElement)content;
        // Each time the bar's height changes, the top grid takes that height; this fires
        // TopbarGrid_SizeChanged, which then resizes the island.
        bar.SizeChanged += (_, e) => this.TopbarGrid.Height = e.NewSize.Height;
        content = new Microsoft.UI.Xaml.Controls.StackPanel { Children = { bar } };
        this.TopbarHost.GetXamlSource().Content = (Microsoft.UI.Xaml.UIElement)content;
    }

    public void SetToolbar(object content)
    {
        this.ToolbarHost.GetXamlSource().Content = (Microsoft.UI.Xaml.UIElement)content;
    }

    public void SetWinUIArea(object content)
    {
        this.WinUIAreaHost.GetXamlSource().Content = (Microsoft.UI.Xaml.UIElement)content;
    }

    public void SetTreeArea(object content)
    {
        this.TreeIslandHost.GetXamlSource().Content = (Microsoft.UI.Xaml.UIElement)content;
    }

    public void SetWpfsArea(System.Windows.FrameworkElement content)
    {
        this.WpfAreaFrame.Content = content;
    }

    public void SetWinformsArea(System.Windows.Forms.Control control)
    {
        this.WinformsHost.Child = control;
        // The area stays collapsed while empty, so its host does not cover the pages.
        this.WinformsGrid.Visibility = control == null ? Visibility.Collapsed : Visibility.Visible;
    }

    private void OutlookBar1_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    public void SetTreeView(System.Windows.Forms.Control control)
    {
        this.TreeViewHost.Child = control;
        this.TreeViewHost.Visibility = control == null ? Visibility.Collapsed : Visibility.Visible;
    }

    private void TreeViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        ResizeIsland(this.TreeIslandHost, this.TreeViewGrid);
    }

    public void SetKeywords(System.Windows.Forms.Control control)
    {
        this.KeywordsHost.Child = control;
        // The keywords grid and its splitter are shown or hidden together, so no bare splitter is
        // left when there is no control.
        this.KeywordsGrid.Visibility = this.KeywordsSplitter.Visibility = control == null ? Visibility.Collapsed : Visibility.Visible;
    }

    private void KeywordsGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    public System.Windows.FrameworkElement WpfsArea()
    {
        // Returns null when the frame is empty or holds something that is not a FrameworkElement.
        return this.WpfAreaFrame.Content as System.Windows.FrameworkElement;
    }

    public void ShowTreeArea(bool visible)
    {
        // The tree's column and its splitter go; the column keeps its width for when it comes back.
        System.Windows.Controls.ColumnDefinition column = this.MainGrid.ColumnDefinitions[0];
        // Saves the width only when it is above zero, so hiding twice does not replace the saved
        // width with 0. For example, a 350 column hidden twice still comes back at 350. Before the
        // first hide, the saved value is the initial 280.
        if (!visible && column.Width.Value > 0)
        {
            this.treeWidth = column.Width;
        }
        // MinWidth must drop to 0 while hidden, or the 120 minimum would keep the column open.
        column.MinWidth = visible ? 120 : 0;
        column.Width = visible ? this.treeWidth : new GridLength(0);
        this.TreeViewGrid.Visibility = this.TreeSplitter.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    private GridLength treeWidth = new GridLength(280);

    internal void ScheduleFocus()
    {
        // Loaded priority makes FocusContent run only after the dispatcher has done its pending
        // higher-priority work, such as layout and rendering.
        base.Dispatcher.BeginInvoke(new System.Action(this.FocusContent), System.Windows.Threading.DispatcherPriority.Loaded, Array.Empty<object>());
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The window handle exists from OnSourceInitialized on, so this is the earliest point at
        // which the view model's WndProc can be hooked into the window's messages.
        System.Windows.Interop.HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle).AddHook(new System.Windows.Interop.HwndSourceHook(this.viewModel.WndProc));
    }

    private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        this.viewModel.WindowClosing();
    }

    private void Messages_WindowFocus(Calretec.BusinessLogic.WindowFocus _)
    {
        ScheduleFocus();
    }

    /// <summary>
    /// Focus moves in steps: first the WPF host, then into the island's XAML content, then the
    /// island's root content, and last the current view. The view is focused last, so it ends up
    /// holding focus.
    /// </summary>
    private void FocusContent()
    {
        this.WinUIAreaHost?.Focus();
        // The island's source is gone once its window is destroyed (DestroyWindowCore): nothing to focus then.
        if (this.WinUIAreaHost?.GetXamlSource() == null)
        {
            return;
        }
        WinUIAreaHost.GetXamlSource().NavigateFocus(new Microsoft.UI.Xaml.Hosting.XamlSourceFocusNavigationRequest(Microsoft.UI.Xaml.Hosting.XamlSourceFocusNavigationReason.Last));
        Messages.Instance.Publish(new ThumbnailsViewRefresh());
        WinUIAreaHost.GetXamlSource().Content.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
        var view = uCoreServices.DataContext.Instance.CurrentState?.View;
        view?.Focus(Microsoft.UI.Xaml.FocusState.Pointer);
    }
}

/// <summary>
/// An HwndHost that builds a native child window and attaches a DesktopWindowXamlSource to it. It
/// paints the child's background itself, and GetXamlSource returns null whenever no window exists.
/// </summary>
public sealed class XamlIslandHost : System.Windows.Interop.HwndHost
{
    private Microsoft.UI.Xaml.Hosting.DesktopWindowXamlSource xamlSource;

    [DllImport("user32.dll", EntryPoint = "FillRect")]
    private static extern int FillRect(nint deviceContext, ref Point rect, nint brush);

    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    private static extern bool DeleteObject(nint gdiObject);

    /// <summary>
    /// Zero whenever no child window exists; DestroyWindowCore checks it so the window is destroyed
    /// only once.
    /// </summary>
    private nint windowHandle = System.IntPtr.Zero;

    public XamlIslandHost()
    {
    }

    /// <summary>
    /// 窗口背景色，用于 WM_ERASEBKGND 绘制。通过 <see cref="uPhoto.Controls.DrawConvertorsExtension.ColorToWin32Uint"/> 设置。
    /// </summary>
    internal static uint BackgroundColor = 0xFFFF00u; // 本机颜色格式：0x00BBGGRR（COLORREF）

    public Microsoft.UI.Xaml.Hosting.DesktopWindowXamlSource GetXamlSource()
    {
        return xamlSource;
    }

    protected override unsafe HandleRef BuildWindowCore(HandleRef hwndParent)
    {
        // The child window starts at 100 by 100; its content is later sized through ResizeIsland.
        this.windowHandle = (nint)NativeMethods.CreateWindowEx(default(NativeWindowExStyle), "static", string.Empty, NativeWindowStyle.WS_CHILD | NativeWindowStyle.WS_VISIBLE, 0, 0, 100, 100, new WindowHandle(hwndParent.Handle), null, NativeMethods.GetModuleHandle(null), null);
        this.xamlSource = new Microsoft.UI.Xaml.Hosting.DesktopWindowXamlSource();
        this.xamlSource.Initialize(Microsoft.UI.Win32Interop.GetWindowIdFromWindow(windowHandle));
        // Fills the new window with BackgroundColor right away, using a DC that PaintBackground
        // gets for it.
        PaintBackground(windowHandle, null);
        return new HandleRef(this, windowHandle);
    }

    protected override void DestroyWindowCore(HandleRef hwnd)
    {
        xamlSource?.Dispose();
        // Clearing the field makes GetXamlSource return null, which ResizeIsland and FocusContent
        // check before they use the source.
        xamlSource = null!;
        if (windowHandle != System.IntPtr.Zero)
        {
            NativeMethods.DestroyWindow(new WindowHandle(windowHandle));
            windowHandle = System.IntPtr.Zero;
        }
    }

    protected override System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
    {
        const int WM_ERASEBKGND = 0x0014;
        const int WM_PAINT = 0x000F;

        if (msg == WM_ERASEBKGND)
        {
            // For WM_ERASEBKGND, wParam is the device context to draw on. Returning nonzero with
            // handled set tells Windows the background is already erased.
            PaintBackground(hwnd, new Region(wParam));
            handled = true;
            return new System.IntPtr(1);
        }

        if (msg == WM_PAINT)
        {
            // Fills only the invalid rectangle that BeginPaint reports, with a brush made for this
            // paint and deleted right after. EndPaint is called even when no DC was returned, and
            // the message then still goes on to base.WndProc.
            Region hdc = NativeMethods.BeginPaint(new WindowHandle(hwnd), out Layout ps);
            if (hdc != Region.Empty())
            {
                Point rect = ps.rcPaint;
                var brush = NativeMethods.CreateSolidBrush(new ColorRef(BackgroundColor));
                FillRect((nint)hdc, ref rect, brush);
                NativeMethods.DeleteObject((GdiObjectHandle)brush);
            }
            NativeMethods.EndPaint(new WindowHandle(hwnd), in ps);
        }

        return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
    }

    /// <summary>
    /// 设置窗口背景色并绘制：COLORREF 格式 0x00BBGGRR，与 HTML #RRGGBB 对应 BBGGRR．
    /// </summary>
    private static unsafe void PaintBackground(nint hwnd, Region? deviceContext)
    {
        // Uses the DC the caller passes in, or else gets the window's own; only a DC obtained here
        // is released at the end.
        Region hdc = deviceContext ?? NativeMethods.GetDC(new WindowHandle(hwnd));

        // The DC is the window's own, so the rectangle to fill is in client coordinates (not screen ones).
        NativeMethods.GetClientRect(new WindowHandle(hwnd), out Point rcPos);

        var brush = NativeMethods.CreateSolidBrush(new ColorRef(BackgroundColor));
        FillRect(hdc.Value, ref rcPos, brush.Value);
        DeleteObject(brush.Value);
        if (deviceContext == null)
            NativeMethods.ReleaseDC(new WindowHandle(hwnd), hdc);
    }
}
