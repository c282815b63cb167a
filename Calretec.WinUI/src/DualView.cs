/*
 * One secondary window at a time lives in static fields. Toggle closes the window when it is open;
 * otherwise it opens one, on another display when there is one. While the window is open, each
 * selection change rebuilds an image view of the first selected picture file. The window's Closed
 * handler disposes the subscription and the view and clears the fields, so the next Toggle opens a
 * new window.
 */
using Calretec.BusinessLogic;
using Calretec.WinUI.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using uCoreServices;

namespace Calretec.WinUI;

/// <summary>
/// The dual view: the photo selected in the main window, full screen on another display (in the
/// slideshow's window), following the selection until the toolbar button or the window closes it.
/// </summary>
public static class DualView
{
    private static SlideShowHost window;
    private static IDisposable following;
    private static ImageViewModel shown;

    public static void Toggle(FrameworkElement owner)
    {
        if (window != null)
        {
            window.Close();
            return;
        }
        WindowId main = owner.XamlRoot.ContentIslandEnvironment.AppWindowId;
        DisplayArea here = DisplayArea.GetFromWindowId(main, DisplayAreaFallback.Nearest);
        // With a single display, the window opens on the main window's own display.
        DisplayArea other = DisplayArea.FindAll().FirstOrDefault(d => d.DisplayId.Value != here.DisplayId.Value) ?? here;
        window = new SlideShowHost();
        window.Closed += (_, _) =>
        {
            following?.Dispose();
            shown?.Dispose();
            shown = null;
            window = null;
        };
        Show();
        following = Messages.Instance.Observe<ContextSelectionChanged>().ObserveOnUI().Subscribe(_ => Show());
        window.ShowOnScreen(other.OuterBounds, Win32Interop.GetWindowFromWindowId(main));
    }

    private static void Show()
    {
        object photo = DataContext.Instance.Selection.Select(t => t.DBObject).FirstOrDefault(o => o is uStorage.Data.PictureFile);
        // When no selected item is a picture file, the window keeps its last view.
        if (photo != null && window != null)
        {
            shown?.Dispose();
            shown = new ImageViewModel(typeof(ImageView), new uState(photo));
            window.SetWinUIArea(shown.View);
        }
    }
}
