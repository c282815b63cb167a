/*
 * Switches the Home page between a loading panel and a welcome panel by setting visibility values
 * on the bound HomeViewModel. The welcome panel shows a block for each library database found on
 * disk and loads that library's counts on a background thread. Link taps do no work themselves:
 * each publishes a MenuExecuteAction with a fixed command name. A drag-and-drop outline can be put
 * into an animated dashed state, and pointer and drag events tint its fill.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Media.Animation;
using Calretec.BusinessLogic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using uCoreServices.Logger;
using uPhoto;
using Visibility = Microsoft.UI.Xaml.Visibility;

namespace Calretec.WinUI;

public sealed partial class Home : Page
{
    /// <summary>
    /// Kept so ResetSpot can stop the animation; it stays null until ActivateSpot first runs, which
    /// is why ResetSpot uses a null-conditional call.
    /// </summary>
    Storyboard? _spotStoryboard;
    /// <summary>
    /// Gates only the pointer-hover tint; the drag-enter tint ignores it.
    /// </summary>
    bool _spotActive;

    /// <summary>
    /// Each caption is read from the resource strings once, when the page instance is constructed.
    /// </summary>
    readonly string _captionToGetStarted = ResourceStrings.frmMain.To_get_started_with_Calretec;
    readonly string _captionConnectCameraOrMemory = ResourceStrings.frmMain.Connect_a_camera_or_memory;
    readonly string _captionLoading = ResourceStrings.Home.Loading;
    readonly string _captionImportPhotos = ResourceStrings.Jobs.Import_photos;
    readonly string _captionImportFromPicasa = ResourceStrings.Home.Import_from_Picasa;
    readonly string _captionImportFromCalretec = ResourceStrings.Home.Import_from_Calretec;
    readonly string _captionImportLibrary = ResourceStrings.Home.Import_Library;
    readonly string _captionWlpg = ResourceStrings.Home.Windows_Live_Photo_Gallery;
    readonly string _captionFoundOnThisComputer = ResourceStrings.Home.Found_on_this_computer;
    readonly string _captionWelcome = ResourceStrings.Home.Welcome;
    readonly string _captionDragPhotosHere = ResourceStrings.Home.Drag_photos_here;
    readonly string _captionGoToFileImportIntoLibrary = ResourceStrings.Home.Go_to_File_Import_to_Library;
    readonly string _captionConnectCameraOrMemoryCard = ResourceStrings.Home.Connect_a_camera_or_memory_card;

    /// <summary>
    /// Public field that ShowLoading, ShowWelcome and both stats loaders write into, so the XAML
    /// bindings reflect the current state.
    /// </summary>
    public HomeViewModel ViewModel = new();

    public Home()
    {
        InitializeComponent();
        // Every Loaded event reruns ShowWelcome, so library detection and stats loading repeat
        // each time the page is loaded.
        Loaded += HomeOnLoaded;
    }

    void HomeOnLoaded(object? sender, RoutedEventArgs e)
    {
        ShowWelcome();
    }


    public void ShowLoading()
    {
        ViewModel.WelcomeVisibility = Visibility.Collapsed;
        ViewModel.LoadingVisibility = Visibility.Visible;
    }

    public void ShowWelcome()
    {
        ViewModel.WelcomeVisibility = Visibility.Visible;
        ViewModel.LoadingVisibility = Visibility.Collapsed;

        // Exists decides visibility up front; if Load later returns null, the loader collapses the
        // block again.
        bool picasa = PicasaDatabase.Exists();
        ViewModel.PicasaVisibility = picasa ? Visibility.Visible : Visibility.Collapsed;
        if (picasa)
        {
            // Fire-and-forget: the task is discarded and the loader catches and logs its own
            // exceptions.
            _ = LoadPicasaStatsAsync();
        }
        else
        {
            ViewModel.PicasaStatsVisibility = Visibility.Collapsed;
        }

        bool calretec = PhototecaDatabase.Exists();
        ViewModel.PhototecaVisibility = calretec ? Visibility.Visible : Visibility.Collapsed;
        if (calretec)
        {
            _ = LoadPhototecaStatsAsync();
        }
        else
        {
            ViewModel.PhototecaStatsVisibility = Visibility.Collapsed;
        }

        ViewModel.WlpgVisibility = WlpgDatabase.Exists() ? Visibility.Visible : Visibility.Collapsed;
        _ = ShowNewsAsync();
    }

    /// <summary>
    /// The news block, for the state the store's purchase check answers (a subscription or none);
    /// its button opens the store.
    /// </summary>
    async Task ShowNewsAsync()
    {
        // The success flag from the purchase check is the first argument to Init; the second is
        // always false here.
        NewsBlock.Init((await StoreStandIn.Validate()).success, false);
    }

    /// <summary>Load Picasa library stats off the UI thread.</summary>
    async Task LoadPicasaStatsAsync()
    {
        try
        {
            // Load runs on the thread pool, and the await resumes on the UI context, so the
            // view-model writes below happen on the UI thread.
            PicasaDatabase? pdb = await Task.Run(PicasaDatabase.Load);
            if (pdb == null)
            {
                ViewModel.PicasaVisibility = Visibility.Collapsed;
                return;
            }

            // Each caption is "label - count", e.g. 120 files gives the Photos label followed by "
            // - 120".
            ViewModel.CaptionPicasaFiles = $"{ResourceStrings.Tree.Photos} - {pdb.Files.Count}";
            ViewModel.CaptionPicasaAlbums = $"{ResourceStrings.Tree.ALBUMS} - {pdb.Albums.Count}";
            ViewModel.CaptionPicasaPersons = $"{ResourceStrings.Tree.People} - {pdb.Persons.Count}";
            ViewModel.PicasaStatsVisibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed, so stats visibility is not set to Visible and
            // the page keeps working.
            Logger.Append($"{nameof(Home)}.{nameof(LoadPicasaStatsAsync)}: {ex}");
        }
    }

    /// <summary>Load Calretec library stats off the UI thread.</summary>
    async Task LoadPhototecaStatsAsync()
    {
        try
        {
            PhototecaDatabase? pdb = await Task.Run(() => PhototecaDatabase.Load());
            if (pdb == null)
            {
                ViewModel.PhototecaVisibility = Visibility.Collapsed;
                return;
            }

            ViewModel.CaptionPhototecaFiles = $"{ResourceStrings.Tree.Photos} - {pdb.Files.Count}";
            // The album count adds three collections, e.g. 4 albums + 2 live + 1 smart gives " -
            // 7".
            ViewModel.CaptionPhototecaAlbums =
                $"{ResourceStrings.Tree.ALBUMS} - {pdb.Albums.Count + pdb.LiveAlbums.Count + pdb.SmartAlbums.Count}";
            ViewModel.CaptionPhototecaPersons = $"{ResourceStrings.Tree.People} - {pdb.Persons.Count}";
            ViewModel.PhototecaStatsVisibility = Visibility.Visible;
        }
        catch (Exception ex)
        {
            Logger.Append($"{nameof(Home)}.{nameof(LoadPhototecaStatsAsync)}: {ex}");
        }
    }


    /// <summary>Set Spot</summary>
    public void ActivateSpot()
    {
        // A dash pattern of 3 on and 3 off has a period of 6, matching From = 6, so each
        // one-second loop shifts exactly one period and the dashes appear to march without a jump.
        DragDropSpot.Stroke = new SolidColorBrush(Colors.Goldenrod);
        DragDropSpot.StrokeDashArray = new DoubleCollection { 3, 3 };

        // This animates the outline's StrokeDashOffset from 6 to 0 once a second, forever.
        // StrokeDashOffset is not a render property, so it must be a dependent animation, or it will not run.
        DoubleAnimation da = new()
        {
            From = 6,
            To = 0,
            Duration = TimeSpan.FromSeconds(1),
            RepeatBehavior = RepeatBehavior.Forever,
            EnableDependentAnimation = true,
        };

        Storyboard.SetTarget(da, DragDropSpot);
        Storyboard.SetTargetProperty(da, "(Shape.StrokeDashOffset)");

        // The field now points at this new storyboard, which is the one ResetSpot stops.
        _spotStoryboard = new Storyboard();
        _spotStoryboard.Children.Add(da);
        _spotStoryboard.Begin();

        _spotActive = true;
    }


    /// <summary>Reset Spot</summary>
    public void ResetSpot()
    {
        DragDropSpot.Stroke = new SolidColorBrush(Colors.Gray);
        // ClearValue returns the outline to its default stroke rather than setting an empty dash
        // collection.
        DragDropSpot.ClearValue(Microsoft.UI.Xaml.Shapes.Shape.StrokeDashArrayProperty);
        _spotStoryboard?.Stop();
        // Clears any hover or drag tint left on the outline.
        DragDropSpot.Fill = null;
        _spotActive = false;
    }

    private void Connect_TapManageCameraAndCard(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        // Publishes the command name on the shared Messages instance; whichever subscriber handles
        // MenuExecuteAction performs the action.
        Messages.Instance.Publish(new MenuExecuteAction("Connect"));
    }

    private void Import_TapManageCameraAndCard(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        Messages.Instance.Publish(new MenuExecuteAction("Import"));
    }

    private void MoveAndConnect_TapManageCameraAndCard(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        Messages.Instance.Publish(new MenuExecuteAction("MoveAndConnect"));
    }

    private void Import_LibraryTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        Messages.Instance.Publish(new MenuExecuteAction("ImportLibrary"));
    }

    void Grid_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        if (_spotActive)
        {
            // Translucent fill at 20% opacity, so the outline's contents stay visible.
            DragDropSpot.Fill = new SolidColorBrush(Colors.Goldenrod) { Opacity = 0.2 };
        }
    }

    void Grid_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        // Clears the fill whether or not the spot is active.
        DragDropSpot.Fill = null;
    }

    void Grid_DragEnter(object sender, DragEventArgs e)
    {
        // Tints on drag enter even when the spot is not active.
        DragDropSpot.Fill = new SolidColorBrush(Colors.Goldenrod) { Opacity = 0.2 };
    }

    void Grid_DragLeave(object sender, DragEventArgs e)
    {
        // Clears the tint when the drag leaves without a drop.
        DragDropSpot.Fill = null;
    }
}
