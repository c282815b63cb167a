/*
 * Drives the main window's toolbar by wiring the Toolbar view's controls to messages on the shared
 * Messages bus and keeping button colours, visibility and enabled state in step with local flags.
 * Command buttons are found through a dictionary from ContextItem to ToolButton, and a tap
 * publishes a ToolbarClickHandler carrying that key. Panel toggles flip a flag, publish the new
 * value, then repaint through RefreshButtonsState. NavigationCompleted, ToolbarShowEditMenu and
 * ToolbarThumbnailLayout messages are handled on the UI thread to change visibility, open an app
 * menu or record the chosen layout. Zoom slider moves go out as messages unless the value was set
 * from code through SetSliderValue.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Calretec.BusinessLogic;
using uCoreServices;
using uPhoto;
using uPhoto.Controls;

namespace Calretec.WinUI.ViewModels;

public partial class ToolbarViewModel : ObservableObject
{
    /// <summary>
    /// Backing field for the static Instance property; the constructor does not assign it, so it
    /// stays null until a caller sets Instance.
    /// </summary>
    private static ToolbarViewModel _instance;
    private readonly Microsoft.UI.Xaml.Media.SolidColorBrush _accentForegroundBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.DodgerBlue);
    /// <summary>
    /// Both state brushes are built once, from Theme.Current at construction, and
    /// RefreshButtonsState picks between them for every toggle and layout button.
    /// </summary>
    private Microsoft.UI.Xaml.Media.SolidColorBrush _activeBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Theme.Current.AccentTextFillColorTertiaryBrush);
    private Microsoft.UI.Xaml.Media.SolidColorBrush _inactiveBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Theme.Current.TextFillColorPrimaryBrush);

    /// <summary>
    /// Each [ObservableProperty] field gets a generated property of the same name without the
    /// underscore that raises PropertyChanged, so bindings follow it; code elsewhere in this class
    /// sets the generated property, never the field.
    /// </summary>
    [ObservableProperty]
    private bool _btnThumbnailLayoutEnabled;

    [ObservableProperty]
    private Microsoft.UI.Xaml.Visibility _btnDualViewVisibility;

    [ObservableProperty]
    private bool _btnInfoPanelEnabled = true;

    [ObservableProperty]
    private bool _sliderEnabled = true;

    /// <summary>
    /// Set only inside SetSliderValue so that a value written from code is not published back out
    /// as a TrackbarValueChanged message.
    /// </summary>
    private bool _disableTrackbarChange;
    private bool _infopanel;
    private bool _keywords;

    [ObservableProperty]
    private string _captionRotateCounterClockWise;

    [ObservableProperty]
    private string _captionRotateClockWise;

    private bool _treeview;
    public string TipBtnTreeview = uPhoto.ResourceStrings.Tooltips.Show_Hide_Collection;
    public string TipBtnKeywords = uPhoto.ResourceStrings.Tooltips.Show_Hide_Keywords_Panel;
    public string TipBtnAdd = uPhoto.ResourceStrings.Tooltips.Add_new_item_to_the_Library;
    public string TipBtnDual = uPhoto.ResourceStrings.Tooltips.Fullscreen_DualScreenOn;
    public string TipBtnInfo = uPhoto.ResourceStrings.Tooltips.Show_Hide_Properties_Panel;
    /// <summary>
    /// Keyed by ContextItem; entries whose Button is not a Button, such as SubFlickr, SubGoogle and
    /// SubPrint with no control, are skipped by every loop below.
    /// </summary>
    public Dictionary<ContextItem, ToolButton> Toolbar_buttons;
    private ThumbnailLayoutMode _selectedThumbnailLayout;

    [ObservableProperty]
    private Microsoft.UI.Xaml.Visibility _filmstripVisible = Microsoft.UI.Xaml.Visibility.Collapsed;

    [ObservableProperty]
    private string _filmstripButtonText;

    [ObservableProperty]
    private string _dualViewButtonText;

    [ObservableProperty]
    private Microsoft.UI.Xaml.Visibility _zoomButtonsVisible = Microsoft.UI.Xaml.Visibility.Collapsed;

    private Calretec.WinUI.Toolbar _view;
    private bool _filmstrip;

    public ToolbarViewModel(Toolbar view)
    {
        this._view = view;
        // ToDictionary throws ArgumentException if two entries share an ItemType, so each
        // ContextItem may appear only once in this list.
        Toolbar_buttons = new List<ToolButton>
        {
            new ToolButton {ItemType = ContextItem.SubMergeEvents, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Merge, Button = view.BtnMergeEvents},
            new ToolButton {ItemType = ContextItem.SubMergeAlbums, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_MergeAlbums, Button = view.BtnMergeAlbums},
            new ToolButton {ItemType = ContextItem.SubSetFlag, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Flag, Button = view.BtnFlagPhoto},
            new ToolButton {ItemType = ContextItem.SubGeoTagImages, Hint = uPhoto.ResourceStrings.Places.Add_a_Location, Button = view.BtnGeoTagPhoto},
            new ToolButton {ItemType = ContextItem.SubFlagDrop, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_FlagDrop, Button = view.BtnDropFlagPhoto},
            new ToolButton {ItemType = ContextItem.SubSetFavorite, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Favorite, Button = view.BtnFavoritePhoto},
            new ToolButton {ItemType = ContextItem.SubFavoriteDrop, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_FavoriteDrop, Button = view.BtnDropFavoritePhoto},
            new ToolButton {ItemType = ContextItem.SubRotate, Button = view.BtnRotate},
            new ToolButton {ItemType = ContextItem.SubMakeKey, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Cover, Button = view.BtnMakeKeyPhotoContext},
            new ToolButton {ItemType = ContextItem.SubProtect, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Protect, Button = view.BtnProtect},
            new ToolButton {ItemType = ContextItem.SubUnprotect, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Unprotect, Button = view.BtnUnprotect},
            new ToolButton {ItemType = ContextItem.SubEditExternal, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Edit, Button = view.BtnToolbar_EditWithExternal},
            new ToolButton {ItemType = ContextItem.SubEdit, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Adjust, Button = view.BtnEdit},
            new ToolButton {ItemType = ContextItem.SubOpenInExplorer, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Find, Button = view.BtnOpenInExplorer},
            new ToolButton {ItemType = ContextItem.SubSetAsWallpaper, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Wallpaper, Button = view.BtnWallpaper},
            new ToolButton {ItemType = ContextItem.SubEmail, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Email, Button = view.BtnEmailImages},
            new ToolButton {ItemType = ContextItem.SubShare, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Share, Button = view.BtnShare},
            new ToolButton {ItemType = ContextItem.SubFlickr, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Flickr},
            new ToolButton {ItemType = ContextItem.SubFlickrSync, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_FlickrSync, Button = view.BtnFlickrSynchronizeSet},
            new ToolButton {ItemType = ContextItem.SubGoogle, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Google},
            new ToolButton {ItemType = ContextItem.SubGoogleSync, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_GoogleSync, Button = view.BtnGoogleSynchronizeSet},
            new ToolButton {ItemType = ContextItem.SubPrint, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Print},
            new ToolButton {ItemType = ContextItem.SubMoveToTrash, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_Trash, Button = view.BtnMoveToTrash},
            new ToolButton {ItemType = ContextItem.SubTrashBin, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_TrashRemove, Button = view.BtnRemoveFromTrash},
            new ToolButton {ItemType = ContextItem.SubTrashBinRestore, Hint = uPhoto.ResourceStrings.Tooltips.Toolbar_TrashRestore, Button = view.BtnRestoreFromTrash},
            new ToolButton {ItemType = ContextItem.SubSlideshow, Hint = uPhoto.ResourceStrings.Tooltips.Play_Slideshow, Button = view.BtnSlideShow},
            new ToolButton {ItemType = ContextItem.SubSelectBack, Button = view.BtnBackward},
            new ToolButton {ItemType = ContextItem.SubSelectForw, Button = view.BtnForward},
            new ToolButton {ItemType = ContextItem.SubZoom100, Button = view.BtnZoom100},
            new ToolButton {ItemType = ContextItem.SubZoomFit, Button = view.BtnZoomFit}
        }.ToDictionary(x => x.ItemType, x => x);

        // Stores each key in its button's Tag so the shared tap handler can recover which command
        // was pressed from the sender alone.
        foreach (var toolButton in Toolbar_buttons)
        {
            // DropDownButton derives from Button, so it is excluded explicitly; buttons with a
            // null Button also fail the pattern and are skipped.
            if (!(toolButton.Value.Button is Microsoft.UI.Xaml.Controls.Button btn) ||
                toolButton.Value.Button is Microsoft.UI.Xaml.Controls.DropDownButton) continue;
            btn.Tag = toolButton.Key;
            // Share is left out here and wired to Click below instead, so it never publishes
            // twice.
            if (toolButton.Key != ContextItem.SubShare)
                btn.Tapped += (sender, _) => Messages.Instance.Publish(new ToolbarClickHandler((ContextItem)((Microsoft.UI.Xaml.Controls.Button) sender).Tag));
        }
        // Share opens the system's share panel over the window (the consumers hand the files to it).
        view.BtnShare.Click += (_, _) => Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.SubShare));

        // The tree view always starts shown, while the other panels, the layout and the filmstrip
        // start from the saved project settings.
        TreeView = true;
        InfoPanel = Settings.ProjectSettings.MainWindow.InfoPanel;
        Keywords = Settings.ProjectSettings.MainWindow.KeywordsPanel;
        SelectedThumbnailLayout = Settings.ProjectSettings.ThumbViewer.LayoutMode;
        Filmstrip = Settings.ProjectSettings.ThumbViewer.Stripe_Visibility;
        // Each panel toggle flips its flag first, publishes the new value, then repaints, so
        // listeners and the icon colours see the same state.
        _view.BtnTreeview.Tapped += (_, _) =>
        {
            TreeView = !TreeView;
            Messages.Instance.Publish(new ToolbarToggleTreeview(TreeView));
            RefreshButtonsState();
        };
        _view.BtnInfopanel.Tapped += (_, _) =>
        {
            InfoPanel = !InfoPanel;
            Messages.Instance.Publish(new ToolbarToggleInfopanel(InfoPanel));
            RefreshButtonsState();
        };
        _view.BtnKeywords.Tapped += (_, _) =>
        {
            Keywords = !Keywords;
            Messages.Instance.Publish(new ToolbarToggleKeywords(Keywords));
            RefreshButtonsState();
        };
        _view.BtnAdd.Tapped += (_, _) => Messages.Instance.Publish(new ToolbarAddNewItem());

        _view.BtnDualview.Tapped += (_, _) => Messages.Instance.Publish(new ToolbarDualView());

        // A layout click does not change SelectedThumbnailLayout itself; it publishes
        // ToolbarThumbnailLayout, and the subscription at the end of the constructor records the
        // layout and repaints.
        _view.BtnLayoutDefault.Click += (_, _) => LayoutButtonClickHandler(ThumbnailLayoutMode.Default);
        _view.BtnLayoutSquared.Click += (_, _) => LayoutButtonClickHandler(ThumbnailLayoutMode.Square);
        _view.BtnLayoutLineFlow.Click += (_, _) => LayoutButtonClickHandler(ThumbnailLayoutMode.LineFlow);

        _view.BtnFilmstrip.Tapped += (_, _) =>
        {
            Filmstrip = !Filmstrip;
            Messages.Instance.Publish(new ToolbarToggleFilmstrip(Filmstrip));
            RefreshButtonsState();
        };

        _view.BtnImport.Tapped += (_, _) => BtnImport_TappedHandler();
        // Both a pointer release and a lost capture publish TrackbarMouseUp, so the end of a drag
        // is reported even if the pointer capture ends without a release.
        _view.ZoomSlider.PointerReleased += (_, _) => { Messages.Instance.Publish(new TrackbarMouseUp()); };
        _view.ZoomSlider.PointerCaptureLost += (_, _) => { Messages.Instance.Publish(new TrackbarMouseUp()); };
        _view.ZoomSlider.PointerExited += (_, _) => { Messages.Instance.Publish(new TrackbarMouseLeave()); };
        // Convert.ToInt32 rounds a double to the nearest integer with ties to even, so a slider
        // value of 2.5 is sent as 2 and 3.5 as 4.
        _view.ZoomSlider.ValueChanged += (_, e) =>
        {
            if (!_disableTrackbarChange)
                Messages.Instance.Publish(new TrackbarValueChanged(Convert.ToInt32(e.NewValue)));
        };
        // Called after the flags above are loaded so the icons show the starting state before any
        // click.
        RefreshButtonsState();
        // ObserveOnUI delivers these messages on the UI thread, which the handlers need because
        // they touch view controls and bound properties.
        Messages.Instance.Observe<NavigationCompleted>().ObserveOnUI().Subscribe(Update_Toolbar_Context);
        Messages.Instance.Observe<ToolbarShowEditMenu>().ObserveOnUI().Subscribe(EditFunction_Handler);
        Messages.Instance.Observe<ToolbarThumbnailLayout>().ObserveOnUI().Subscribe(e =>
        {
            SelectedThumbnailLayout = e.layout;
            RefreshButtonsState();
        });
    }

    public static ToolbarViewModel Instance
    {
        get => _instance;
        set => _instance = value;
    }

    public bool InfoPanel
    {
        get => _infopanel;
        internal set => _infopanel = value;
    }

    public bool TreeView
    {
        get => _treeview;
        internal set => _treeview = value;
    }

    public bool Keywords
    {
        get => _keywords;
        internal set => _keywords = value;
    }

    public ThumbnailLayoutMode SelectedThumbnailLayout
    {
        get => _selectedThumbnailLayout;
        set => _selectedThumbnailLayout = value;
    }

    public bool Filmstrip
    {
        get => _filmstrip;
        internal set => _filmstrip = value;
    }

    public void Translate()
    {
        CaptionRotateClockWise = MainMenu.TranslatedMenu["Rotate_Clockwise"];
        CaptionRotateCounterClockWise = MainMenu.TranslatedMenu["Rotate_Counter_Clockwise"];
    }

    /// <summary>
    /// Filmstrip and zoom buttons appear only when the current view is an ImageView; the layout
    /// buttons are enabled in every other view, the opposite case.
    /// </summary>
    private void Update_Toolbar_Context(NavigationCompleted e)
    {
        FilmstripVisible = DataContext.Instance.CurrentState.View is ImageView
            ? Microsoft.UI.Xaml.Visibility.Visible
            : Microsoft.UI.Xaml.Visibility.Collapsed;
        ZoomButtonsVisible = DataContext.Instance.CurrentState.View is ImageView
            ? Microsoft.UI.Xaml.Visibility.Visible
            : Microsoft.UI.Xaml.Visibility.Collapsed;
        // The layout buttons act on a page of thumbnails, not on the viewer.
        BtnThumbnailLayoutEnabled = DataContext.Instance.CurrentState.View is not ImageView;
    }

    /// <summary>
    /// Sets Minimum before Maximum, which matters to callers: a new range lying wholly above the
    /// old Maximum meets the old upper bound while Minimum is being raised.
    /// </summary>
    public void SetSliderRange(int min, int max)
    {
        _view.ZoomSlider.Minimum = min;
        _view.ZoomSlider.Maximum = max;
    }

    /// <summary>
    /// The flag brackets the assignment because ValueChanged is raised during the Value setter;
    /// clearing it afterwards restores publishing for user moves.
    /// </summary>
    public void SetSliderValue(int value)
    {
        _disableTrackbarChange = true;
        _view.ZoomSlider.Value = value;
        _disableTrackbarChange = false;
    }

    /// <summary>
    /// Unlike the tap handlers, these setters repaint before publishing, and they publish even when
    /// the value passed equals the current one.
    /// </summary>
    public void ShowHideKeywords(bool keywords)
    {
        Keywords = keywords;
        RefreshButtonsState();
        Messages.Instance.Publish(new ToolbarToggleKeywords(Keywords));
    }

    public void ShowHideInfoPanel(bool panel)
    {
        InfoPanel = panel;
        RefreshButtonsState();
        Messages.Instance.Publish(new ToolbarToggleInfopanel(InfoPanel));
    }

    public void ShowHideTreeview(bool state)
    {
        TreeView = state;
        RefreshButtonsState();
        Messages.Instance.Publish(new ToolbarToggleTreeview(TreeView));
    }

    /// <summary>
    /// Repaints toggle and layout icons from the local flags, then applies each ToolButton's
    /// Enabled and Visible values to its control, writing a property only when it differs from what
    /// the control already has.
    /// </summary>
    public void RefreshButtonsState()
    {
        _view.BtnTreeViewIcon.Foreground = TreeView ? _activeBrush : _inactiveBrush;
        _view.BtnInfopanelIcon.Foreground = InfoPanel ? _activeBrush : _inactiveBrush;
        _view.BtnKeywordsIcon.Foreground = Keywords ? _activeBrush : _inactiveBrush;
        _view.BtnLayoutDefault.Foreground = SelectedThumbnailLayout == ThumbnailLayoutMode.Default ? _activeBrush : _inactiveBrush;
        _view.BtnLayoutSquared.Foreground = SelectedThumbnailLayout == ThumbnailLayoutMode.Square ? _activeBrush : _inactiveBrush;
        _view.BtnLayoutLineFlow.Foreground = SelectedThumbnailLayout == ThumbnailLayoutMode.LineFlow ? _activeBrush : _inactiveBrush;
        _view.BtnDualview.IsEnabled = true;

        // The filmstrip glyph switches between two icon codepoints according to the Filmstrip
        // flag.
        _view.FilmstripIcon.Glyph = Filmstrip ? "\uf630" : "\ue936";
        foreach (var c in Toolbar_buttons)
        {
            if (!(c.Value.Button is Microsoft.UI.Xaml.Controls.Button btn)) continue;
            if (btn.IsEnabled != c.Value.Enabled) btn.IsEnabled = c.Value.Enabled;
            var vis = c.Value.Visible ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            if (btn.Visibility != vis) btn.Visibility = vis;
        }
    }

    /// <summary>
    /// Forces every mapped button visible without touching Enabled or the ToolButton entries, so
    /// the next RefreshButtonsState puts back each entry's Visible value.
    /// </summary>
    public void DisableShowAllButtons()
    {
        foreach (var c in Toolbar_buttons)
        {
            if (!(c.Value.Button is Microsoft.UI.Xaml.Controls.Button btn)) continue;
            btn.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
        }
    }

    /// <summary>
    /// Disables controls directly and leaves the ToolButton entries unchanged, so a later
    /// RefreshButtonsState re-enables those whose entry says Enabled; clearing
    /// BtnThumbnailLayoutEnabled also makes LayoutButtonClickHandler ignore layout clicks.
    /// </summary>
    public void DisableAllButtons()
    {
        BtnThumbnailLayoutEnabled = false;
        foreach (var c in Toolbar_buttons)
        {
            if (!(c.Value.Button is Microsoft.UI.Xaml.Controls.Button btn)) continue;
            btn.IsEnabled = false;
        }
    }

    private void EditFunction_Handler(ToolbarShowEditMenu e)
    {
        ShowAppMenu(_view.BtnToolbar_EditWithExternal, e.apps);
    }

    /// <summary>
    /// Builds a new MenuFlyout on every call, one item per AppHandler in list order, and shows it
    /// anchored to targetElement's top-left edge; an empty list still shows an empty flyout.
    /// </summary>
    public void ShowAppMenu(Microsoft.UI.Xaml.FrameworkElement targetElement,
        List<AppHandler> apps)
    {
        var menu = new Microsoft.UI.Xaml.Controls.MenuFlyout();
        foreach (var h in apps)
        {
            var item = new Microsoft.UI.Xaml.Controls.MenuFlyoutItem
            {
                Text = h.Name,
                Icon = new Microsoft.UI.Xaml.Controls.ImageIcon { Source = h.IconSource },
                Tag = h
            };

            // The foreach variable is fresh for each pass, so every item's handler opens its own
            // AppHandler.
            item.Click += (_, _) => h.Open();

            menu.Items.Add(item);
        }

        menu.ShowAt(targetElement, new Microsoft.UI.Xaml.Controls.Primitives.FlyoutShowOptions
        {
            Placement = Microsoft.UI.Xaml.Controls.Primitives.FlyoutPlacementMode.TopEdgeAlignedLeft
        });
    }

    /// <summary>
    ///     Invokes the view model to handle clicks on layout button.
    /// </summary>
    /// <param name="layout">Thumbnail layout mode</param>
    private void LayoutButtonClickHandler(ThumbnailLayoutMode layout)
    {
        // Layout clicks are dropped while the layout buttons are disabled, which
        // Update_Toolbar_Context does in an ImageView and DisableAllButtons does always.
        if (!BtnThumbnailLayoutEnabled) return;
        Messages.Instance.Publish(new ToolbarThumbnailLayout(layout));
    }
}
