using Calretec.WinUI.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using uCoreServices;
using uPhoto.Controls;

namespace Calretec.WinUI;

/// <summary>
/// The slideshow: the photos shown now, one viewer at a time in the full-screen slideshow
/// window over the main window; the viewer's slideshow panel moves, pauses and ends it.
/// </summary>
public sealed class Slideshow
{
    private readonly List<ThumbInfo> photos;
    private readonly SlideShowHost window = new SlideShowHost();
    private readonly DispatcherQueueTimer timer;
    private int index;
    private ImageViewModel current;

    private Slideshow(List<ThumbInfo> photos, int index, DispatcherQueue queue)
    {
        this.photos = photos;
        this.index = index;
        this.timer = queue.CreateTimer();
        this.timer.Interval = TimeSpan.FromMilliseconds(10000);
        this.timer.Tick += (_, _) => Move(1);
        this.window.Closed += (_, _) => this.timer.Stop();
    }

    /// <summary>Starts with the first selected photo (else the first shown) on the screen of the main window.</summary>
    public static void Start(FrameworkElement owner)
    {
        List<ThumbInfo> shown = DataContext.Instance.Thumbnails.Where(t => t.IsVisible && t.DBObject is uStorage.Data.PictureFile).ToList();
        if (shown.Count == 0)
        {
            return;
        }
        int first = Math.Max(0, shown.FindIndex(t => DataContext.Instance.Selection.Contains(t)));
        var show = new Slideshow(shown, first, owner.DispatcherQueue);
        show.Show();
        WindowId main = owner.XamlRoot.ContentIslandEnvironment.AppWindowId;
        show.window.ShowOnScreen(DisplayArea.GetFromWindowId(main, DisplayAreaFallback.Nearest).OuterBounds, Win32Interop.GetWindowFromWindowId(main));
        show.timer.Start();
    }

    private void Show()
    {
        var model = new ImageViewModel(typeof(ImageView), new uState(this.photos[this.index].DBObject));
        model.SlideshowPanelVisibility = Visibility.Visible;
        // The panel with the slideshow's buttons has its room whether the film strip is on or off.
        model.View.FilmRow.Height = GridLength.Auto;
        model.OnSlideshowForward = () => Move(1);
        model.OnSlideshowBackward = () => Move(-1);
        model.OnSlideshowBegin = () => Move(-this.index);
        model.OnSlideshowStartPause = () => { if (this.timer.IsRunning) this.timer.Stop(); else this.timer.Start(); };
        model.OnSlideshowInterval = ms => this.timer.Interval = TimeSpan.FromMilliseconds(ms);
        model.OnSlideshowExit = this.window.Close;
        this.window.SetWinUIArea(model.View);
        this.current?.Dispose();
        this.current = model;
    }

    /// <summary>The next (1) or previous (-1) photo, round the list.</summary>
    private void Move(int step)
    {
        this.index = ((this.index + step) % this.photos.Count + this.photos.Count) % this.photos.Count;
        Show();
    }
}
