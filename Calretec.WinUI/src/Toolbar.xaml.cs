/*
 * Hosts the toolbar control. The constructor builds a ToolbarViewModel around the control,
 * publishes it through ToolbarViewModel.Instance, makes it the DataContext and fills menu texts
 * from ResourceStrings. Icons are fetched later, after Loaded, from three resource sets and
 * converted to SoftwareBitmapSource images. Menu clicks do no work here: each is turned into a
 * ContextItem and published as a ToolbarClickHandler message through Messages.Instance, so
 * whatever subscribes there carries out the action.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Models.WinFormsBridge;
using Calretec.WinUI.ViewModels;
using uPhoto;
using uPhoto.Controls;

namespace Calretec.WinUI;

public sealed partial class Toolbar : UserControl
{
    /// <summary>
    /// Created once in the constructor and exposed read-only through ViewModel. The same object is
    /// also stored in the static ToolbarViewModel.Instance.
    /// </summary>
    private readonly ToolbarViewModel _viewModel;

    /// <summary>
    /// Localized strings read from ResourceStrings once, when the control is constructed. A later
    /// language change does not update these fields.
    /// </summary>
    private string sTranslate_Import_photos = ResourceStrings.Jobs.Import_photos;
    private string sTranslate_button_Import = ResourceStrings.Buttons.Import;
    private string sTranslate_button_Filmstrip = ResourceStrings.Tooltips.Filmstrip;
    private string sTranslate_ToolTip_Protect = ResourceStrings.Tooltips.Toolbar_Protect;
    private string sTranslate_ToolTip_Unprotect = ResourceStrings.Tooltips.Toolbar_Unprotect;
    private string sTranslate_ToolTip_Flickr = ResourceStrings.Tooltips.Toolbar_FlickrSync;
    private string sTranslate_ToolTip_Google = ResourceStrings.Tooltips.Toolbar_GoogleSync;
    private string sTranslate_ToolTip_Edit = ResourceStrings.Tooltips.Toolbar_Edit;
    private string sTranslate_ToolTip_Adjust = ResourceStrings.Tooltips.Toolbar_Adjust;
    private string sTranslate_ToolTip_Merge_Events = ResourceStrings.Tooltips.Toolbar_Merge;
    private string sTranslate_ToolTip_Merge_Albums = ResourceStrings.Tooltips.Toolbar_MergeAlbums;
    private string sTranslate_ToolTip_Rotate_photo = ResourceStrings.Jobs.Rotate_photos;
    private string sTranslate_ToolTip_Flag_photo = ResourceStrings.Tooltips.Toolbar_Flag;
    private string sTranslate_ToolTip_Flagdrop_photo = ResourceStrings.Tooltips.Toolbar_FlagDrop;
    private string sTranslate_ToolTip_Favorite_photo = ResourceStrings.Tooltips.Toolbar_Favorite;
    private string sTranslate_ToolTip_Favoritedrop_photo = ResourceStrings.Tooltips.Toolbar_FavoriteDrop;
    private string sTranslate_ToolTip_Cover_photo = ResourceStrings.Tooltips.Toolbar_Cover;
    private string sTranslate_ToolTip_Next_photo = ResourceStrings.Tooltips.Next_Photo;
    private string sTranslate_ToolTip_Prev_photo = ResourceStrings.Tooltips.Prev_Photo;
    private string sTranslate_ToolTip_Play_Slideshow = ResourceStrings.Tooltips.Play_Slideshow;
    private string sTranslate_ToolTip_Zoom_Actual = ResourceStrings.Tooltips.Zoom_Actual;
    private string sTranslate_ToolTip_Zoom_ToFit = ResourceStrings.Tooltips.Zoom_ToFit;
    private string sTranslate_ToolTip_Find = ResourceStrings.Tooltips.Toolbar_Find;
    private string sTranslate_ToolTip_Set_as_wallpaper = ResourceStrings.Tooltips.Toolbar_Wallpaper;
    private string sTranslate_ToolTip_Send_by_email = ResourceStrings.Tooltips.Toolbar_Email;
    private string sTranslate_ToolTip_Move_to_trash = ResourceStrings.Tooltips.Toolbar_Trash;
    private string sTranslate_ToolTip_Restore_from_trash = ResourceStrings.Tooltips.Toolbar_TrashRestore;
    private string sTranslate_ToolTip_Remove_from_trash = ResourceStrings.Tooltips.Toolbar_TrashRemove;
    private string sTranslate_ToolTip_Share = ResourceStrings.Tooltips.Toolbar_Share;
    private string sTranslate_MapAddALocationPin = ResourceStrings.Places.Add_a_Location;

    /// <summary>
    /// Toolbar label texts, captured at construction like the tooltip strings above.
    /// </summary>
    private string sTranslateEdit = ResourceStrings.Toolbar.Edit;
    private string sTranslateRestore = ResourceStrings.Toolbar.Restore;
    private string sTranslateDelete = ResourceStrings.Toolbar.Delete;

    public Toolbar()
    {
        InitializeComponent();
        // Runs after InitializeComponent, so the control passed in already has its named XAML
        // elements built.
        _viewModel = new ToolbarViewModel(this);
        ToolbarViewModel.Instance = ViewModel;
        // XAML bindings resolve against the view model from here on. RefreshButtonsState then runs
        // once, before the control is first shown.
        DataContext = ViewModel;
        ViewModel.RefreshButtonsState();
        // Pivot and menu texts come from several resource groups. The wallpaper pivot button shows
        // the share-target text, while mnuWallpaper shows the wallpaper text.
        BtnSendByEmailPivot.Text = ResourceStrings.SharePhotos.Send_by_email;
        BtnExport.Text = ResourceStrings.frmExportPhotos.Export_photos;
        BtnRotateClockwisePivot.Text = ResourceStrings.frmMain.Rotate_Clockwise;
        BtnRotateCounterclockwisePivot.Text = ResourceStrings.frmMain.Rotate_Counterclockwise;
        BtnSetAsWallpaperPivot.Text = ResourceStrings.SharePhotos.Select_share_target;
        BtnPrint.Text = ResourceStrings.SharePhotos.Print;
        BtnFlipPivot.Text = ResourceStrings.frmMain.Flip_Horizontal;
        mnuWallpaper.Text = ResourceStrings.SharePhotos.Set_as_wallpaper;
        BtnFillInPivot.Text = ResourceStrings.frmMain.Wallpaper_Fill_In;
        BtnFillOutPivot.Text = ResourceStrings.frmMain.Wallpaper_Fill_Out;
        // Icon loading waits for the Loaded event; see OnLoaded below.
        Loaded += OnLoaded;
    }

    public ToolbarViewModel ViewModel => _viewModel;

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Rather than loading icons inside the Loaded handler, this queues the parameterless
        // OnLoaded overload on the current thread's dispatcher queue. Icon loading therefore
        // starts after this handler returns and still runs on the UI thread. The result of
        // TryEnqueue is ignored.
        DispatcherQueue.GetForCurrentThread().TryEnqueue(OnLoaded);
    }

    private async Task<SoftwareBitmapSource> LoadResxIconAsync(string sIconResxName)
    {
        // Looks up the named entry with the invariant culture. If the entry is not a
        // System.Drawing.Bitmap, the as-cast yields null, and that null is what the helper
        // receives.
        System.Drawing.Bitmap iconBitmap = resx_Icons_2.GetObject(sIconResxName, CultureInfo.InvariantCulture) as System.Drawing.Bitmap;
        return await BitmapSourceHelpers.LoadAsStreamAsync(iconBitmap);
    }

    private async Task<SoftwareBitmapSource> LoadResxIcon3Async(string sIconResxName)
    {
        // Same steps as LoadResxIconAsync, but reads from resx_Icons_3.
        var iconBitmap = resx_Icons_3.GetObject(sIconResxName, CultureInfo.InvariantCulture) as System.Drawing.Bitmap;
        return await BitmapSourceHelpers.LoadAsStreamAsync(iconBitmap);
    }

    private async Task<SoftwareBitmapSource> LoadResxIconContextItemsAsync(string sIconResxName)
    {
        // Same steps again, reading from resxContextItems.
        var iconBitmap = resxContextItems.GetObject(sIconResxName, CultureInfo.InvariantCulture) as System.Drawing.Bitmap;
        return await BitmapSourceHelpers.LoadAsStreamAsync(iconBitmap);
    }

    private async void OnLoaded()
    {
        // Each icon is awaited in turn, so the icons load one after another in this order.
        // Continuations resume on the dispatcher that queued this method, which is why Source can
        // be set directly.
        IconSendByMail.Source = await LoadResxIconContextItemsAsync("Icon36_Email");
        IconSetAsWallpaper.Source = await LoadResxIconAsync("Icon36_Wallpaper");
        IconFlipHorizontal.Source = await LoadResxIconAsync("Icon36_FlipHorizontal");
        IconFlipVertical.Source = await LoadResxIconAsync("Icon36_FlipVertical");
        IconRotateClockwise.Source = await LoadResxIconContextItemsAsync("Icon36_RotateClockwise");
        IconRotateCounterclockwise.Source = await LoadResxIcon3Async("Icon36_RotateCounterclockwise");

        // The Explorer icon uses a context_ entry name rather than an Icon36_ name, from the same
        // context-items set.
        IconOpenInExplorer.Source = await LoadResxIconContextItemsAsync("context_Explorer");
    }

    private void OnPartClicked(object sender, RoutedEventArgs e)
    {
        // The clicked item's Tag must hold the name of a ContextItem member; for example, Tag
        // "RotateClockwise" parses to ContextItem.RotateClockwise. Enum.Parse here is
        // case-sensitive and throws on a name it does not recognise.
        ContextItem enumName = (ContextItem)Enum.Parse(typeof(ContextItem), (sender as MenuFlyoutItem).Tag.ToString());
        // The toolbar only announces the choice; subscribers of Messages.Instance carry it out.
        Messages.Instance.Publish(new ToolbarClickHandler(enumName));
    }

    private void OnPartClicked_Rotate(object sender, RoutedEventArgs e)
    {
        // Ignores the sender and always publishes RotateClockwise, whichever element raised the
        // click.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.RotateClockwise));
    }

    private void OnPartClicked_Flip(object sender, RoutedEventArgs e)
    {
        // Likewise always publishes FlipHorizontal, regardless of the sender.
        Messages.Instance.Publish(new ToolbarClickHandler(ContextItem.FlipHorizontal));
    }
}
