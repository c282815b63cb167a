/*
 * Shows slideshow content full screen in its own window and forwards keys to it. SetWinUIArea
 * replaces the root grid's only child with the content, and ShowOnScreen parents the window to its
 * owner, places it on the given bounds and switches it to full screen. When the grid loads, the
 * nearest ScrollViewer above it stops being a tab stop and the grid takes focus. Preview key
 * events then go to that child whenever it implements IKeyEventReceiver.
 */
namespace Calretec.WinUI;

using Calretec.WinUI.Infrastructure;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.Graphics;
using WinRT.Interop;

public sealed partial class SlideShowHost : Window
{
    public SlideShowHost()
    {
        this.InitializeComponent();
        this.Title = ResourceStrings.Toolbar.Slideshow;
        this.rootGrid.Loaded += delegate
        {
            // Walks up the visual tree and stops at the first ScrollViewer found; if there is
            // none, only the focus call runs.
            for (var parent = VisualTreeHelper.GetParent(this.rootGrid); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is ScrollViewer scroll)
                {
                    scroll.IsTabStop = false;
                    break;
                }
            }

            this.rootGrid.Focus(FocusState.Programmatic);
        };
    }

    /// <summary>Places the slideshow content inside this window.</summary>
    public void SetWinUIArea(object content)
    {
        // Clearing first keeps at most one child, which CurrentContent reads at index 0; content
        // that is not a UIElement makes the cast throw.
        this.rootGrid.Children.Clear();
        this.rootGrid.Children.Add((UIElement)content);
    }

    /// <summary>Parents this window to the given owner, moves it to the target bounds, and
    /// switches it to fullscreen presentation.</summary>
    public void ShowOnScreen(RectInt32 bounds, nint owner)
    {
        if (owner != nint.Zero)
        {
            NativeWindowMethods.SetWindowLongPtrW(WindowNative.GetWindowHandle(this), -8, owner); // GWLP_HWNDPARENT
        }
        this.AppWindow.MoveAndResize(bounds);
        this.AppWindow.SetPresenter(AppWindowPresenterKind.FullScreen);
        this.Activate();
    }

    // Key presses and releases are forwarded to the slideshow content when it accepts them.
    private void OnPreviewKeyDown(object sender, KeyRoutedEventArgs args)
    {
        if (this.CurrentContent() is IKeyEventReceiver receiver)
        {
            receiver.PreviewKeyDown(this, args.Key);
        }
    }

    private void OnPreviewKeyUp(object sender, KeyRoutedEventArgs args)
    {
        if (this.CurrentContent() is IKeyEventReceiver receiver)
        {
            receiver.PreviewKeyUp(this, args.Key);
        }
    }

    private UIElement CurrentContent()
        => this.rootGrid.Children.Count > 0 ? this.rootGrid.Children[0] : null;
}
