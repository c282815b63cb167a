/*
 * Drives the visibility and content of a context-sensitive button bar from messages on the shared
 * Messages bus. Attach subscribes through ObserveOnUI to five message types. Context object
 * changes choose which sub-bar shows (trash, safe, protected or web album), and selection changes
 * enable the close-safe button. Upload messages update the progress or retry panels. Web album
 * updates apply only when that album is the selected object in DataContext's current state, so
 * messages about other albums are ignored. Commands wrap handler methods through RelayCommand.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Notifications;
using Calretec.Models;
using uCoreServices;
using uPhoto.Controls;
using uStorage.Data;

namespace Calretec.WinUI.ViewModels;

[WinRT.WinRTRuntimeClassName("Microsoft.UI.Xaml.Data.INotifyPropertyChanged")]
[WinRT.WinRTExposedType(typeof(NotifyDisposableExposedTypes))]
public partial class ButtonsBarViewModel : ContextViewModel
{
    /// <summary>
    /// The generated BarVisibility property raises change notification; the whole bar stays
    /// collapsed until a context object change arrives.
    /// </summary>
    [ObservableProperty]
    private Visibility barVisibility = Visibility.Collapsed;

    public ICommand CommandTrashCan;

    public ICommand CommandSafebox;

    [ObservableProperty]
    private Visibility safeboxBarVisibility =  Visibility.Collapsed;

    [ObservableProperty]
    private Visibility trashcanBarVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility protectedBarVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private bool closeSafeButtonEnabled = false;

    internal string emptyTrashLabel = uPhoto.ResourceStrings.General.Empty_Trash;

    public ICommand CommandProtectedAddSafe;
    internal string closeSafeLabel = uPhoto.ResourceStrings.Protected.Close_safe;
    internal string addSafeLabel = uPhoto.ResourceStrings.Protected.Add_safe;
    internal string openSafeLabel = uPhoto.ResourceStrings.Protected.Open_safe;
    public ICommand CommandProtectedOpen;
    internal string closeProtectedLabel = uPhoto.ResourceStrings.Protected.Close_safe;
    public ICommand CommandProtectedClose;
    [ObservableProperty]
    private Visibility webalbumsBarVisibility = Visibility.Collapsed;
    
    [ObservableProperty]
    private string webStatusLabelText = string.Empty;

    internal string cancelUploadLabel = uPhoto.ResourceStrings.SharePhotos.Cancel_Upload;
    public ICommand CommandWebRetry;
    internal string retryUploadLabel = uPhoto.ResourceStrings.SharePhotos.Retry_Upload;
    public ICommand CommandWebCancel;

    /// <summary>
    /// Number of pictures already uploaded, measured against the progress bar's Maximum, which is
    /// set alongside it.
    /// </summary>
    [ObservableProperty]
    private int webProgress;

    /// <summary>
    /// This field and webUploadPanelVisibility have no initializer, so they start at Visible, the
    /// enum's zero value.
    /// </summary>
    [ObservableProperty]
    private Visibility webProgressbarVisibility;

    [ObservableProperty]
    private Visibility webUploadPanelVisibility;

    [ObservableProperty]
    private Visibility webRetryPanelVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility webCancelUploadButtonVisibility = Visibility.Collapsed;

    public ButtonsBarViewModel()
    {
        this.CommandTrashCan = new RelayCommand(OnTrashCan);
        this.CommandSafebox = new RelayCommand(OnSafebox);
        this.CommandProtectedAddSafe = new RelayCommand(OnProtectedAddSafe);
        this.CommandProtectedOpen = new RelayCommand(OnProtectedOpen);
        this.CommandProtectedClose = new RelayCommand(OnProtectedClose);
        this.CommandWebCancel = new RelayCommand(OnWebCancel);
        this.CommandWebRetry = new RelayCommand(OnWebRetry);
    }

    public void Dispose()
    {
        this.Subscriptions.Clear();
    }

    /// <summary>
    /// Returns null when View is not a ButtonsBar; the web methods dereference the result directly,
    /// so they require a ButtonsBar view.
    /// </summary>
    private ButtonsBar GetButtonsBar()
    {
        return View as ButtonsBar;
    }

    public override void Attach()
    {
        // Each call to Attach adds another handler per message type, so calling it twice makes
        // every message run its handler twice.
        Subscriptions.Add(Messages.Instance.Observe<ContextObjectChanged>().ObserveOnUI().Subscribe(OnContextObjectChanged));
        Subscriptions.Add(Messages.Instance.Observe<ContextSelectionChanged>().ObserveOnUI().Subscribe(OnContextSelectionChanged));
        Subscriptions.Add(Messages.Instance.Observe<WebRefreshBar>().ObserveOnUI().Subscribe(OnWebRefreshBar));
        Subscriptions.Add(Messages.Instance.Observe<Notification_WebAlbumUploading>().ObserveOnUI().Subscribe(OnWebAlbumUploading));
        Subscriptions.Add(Messages.Instance.Observe<Notification_WebAlbumUploadComplete>().ObserveOnUI().Subscribe(OnWebAlbumUploadComplete));
    }

    /// <summary>
    /// The outer bar shows for any of four object types, and each inner bar matches exactly one.
    /// For example, selecting a Safe makes BarVisibility and SafeboxBarVisibility Visible and the
    /// trash and protected bars Collapsed, while the web properties keep their previous values.
    /// </summary>
    private void RefreshBars(uState state)
    {
        object obj = state.SelectedObject;

        BarVisibility = obj is Node_Trash || obj is Node_Protected || obj is Safe || obj is WebAlbum ? Visibility.Visible : Visibility.Collapsed;

        TrashcanBarVisibility = state.SelectedObject is Node_Trash ? Visibility.Visible : Visibility.Collapsed;
        SafeboxBarVisibility = state.SelectedObject is Safe ? Visibility.Visible : Visibility.Collapsed;
        ProtectedBarVisibility = state.SelectedObject is Node_Protected ? Visibility.Visible : Visibility.Collapsed;

        if (state.SelectedObject is WebAlbum webAlbum)
        {
            this.RefreshWebAlbumBar(webAlbum);
        }

        // A null property name notifies a change to every property, so bindings re-read all values
        // at once.
        this.OnPropertyChanged((string)null);
    }

    private void RefreshProtectedBar(uState state)
    {
        // True only for a protected node with exactly one selected item that is a Safe; two
        // selected safes give false.
        this.CloseSafeButtonEnabled = state.SelectedObject is Node_Protected &&
                                        state.Selection.Count == 1 &&
                                        state.Selection[0].DBObject is Safe;

        base.OnPropertyChanged((string)null);
    }

    private void RefreshWebAlbumBar(WebAlbum webAlbum)
    {
        // Reference comparison with the current selection; for an album that is not selected,
        // nothing changes.
        if (webAlbum == DataContext.Instance.CurrentState.SelectedObject)
        {
            // A non-null Task means an upload is queued or running, so the progress panel replaces
            // the retry panel.
            if (webAlbum.Task != null)
            {
                WebRetryPanelVisibility = Visibility.Collapsed;
                WebUploadPanelVisibility = Visibility.Visible;

                this.GetButtonsBar().UploadProgressBar.Minimum = 0.0;
                this.GetButtonsBar().UploadProgressBar.Maximum = webAlbum.Task.AllPictures.Count;
                // For example, with 10 pictures in total and 3 still to upload, progress is 7 out
                // of a maximum of 10.
                this.WebProgress = webAlbum.Task.AllPictures.Count - webAlbum.Task.PicturesToUpload.Count;

                WebStatusLabelText = webAlbum.Task.Running ? uPhoto.ResourceStrings.SharePhotos.Uploading : uPhoto.ResourceStrings.SharePhotos.Pending;
                WebProgressbarVisibility = webAlbum.Task.Running ? Visibility.Visible : Visibility.Collapsed;
                // Cancel is offered only while the task is pending; once it runs, the progress bar
                // shows instead.
                this.WebCancelUploadButtonVisibility = !webAlbum.Task.Running ? Visibility.Visible : Visibility.Collapsed;
                this.WebalbumsBarVisibility = Visibility.Visible;

                return;
            }
            else
            {
                // The retry panel appears when a retry is flagged or the album was never published
                // (PublishedTime still DateTime.MinValue); otherwise the whole web bar collapses.
                if (webAlbum.HaveToRetry || webAlbum.PublishedTime == DateTime.MinValue)
                {
                    WebRetryPanelVisibility = Visibility.Visible;
                    WebUploadPanelVisibility = Visibility.Collapsed;
                    this.WebalbumsBarVisibility = Visibility.Visible;

                    return;
                }
                else
                {
                    WebRetryPanelVisibility = Visibility.Collapsed;
                    WebUploadPanelVisibility = Visibility.Collapsed;
                    this.WebalbumsBarVisibility = Visibility.Collapsed;
                }
            }
        }
    }

    /// <summary>
    /// Takes totals from the notification instead of the album's task. Marqueue switches the bar to
    /// indeterminate mode, and the cancel button stays hidden during an upload.
    /// </summary>
    public void UploadProgress(Notification_WebAlbumUploading n)
    {
        if (n.Album == DataContext.Instance.CurrentState.SelectedObject)
        {
            WebRetryPanelVisibility = Visibility.Collapsed;
            WebUploadPanelVisibility = Visibility.Visible;

            this.GetButtonsBar().UploadProgressBar.Minimum = 0;
            this.GetButtonsBar().UploadProgressBar.Maximum = n.Total;
            // For example, with Total 20 and Left 5, progress shows 15 of 20.
            this.WebProgress = n.Total - n.Left;

            WebStatusLabelText = n.Status;

            this.GetButtonsBar().UploadProgressBar.IsIndeterminate = n.Marqueue;
            WebProgressbarVisibility = Visibility.Visible;
            this.WebCancelUploadButtonVisibility = Visibility.Collapsed;
            this.WebalbumsBarVisibility = Visibility.Visible;
        }
    }

    public void UploadCompleted(Notification_WebAlbumUploadComplete n)
    {
        if (n.Album == DataContext.Instance.CurrentState.SelectedObject)
        {
            // On completion the retry panel shows if the album still needs a retry; otherwise the
            // web bar is hidden.
            if (n.Album.HaveToRetry)
            {
                WebRetryPanelVisibility = Visibility.Visible;
                WebUploadPanelVisibility = Visibility.Collapsed;
                this.WebalbumsBarVisibility = Visibility.Visible;
                return;

            }
            else
            {
                WebRetryPanelVisibility = Visibility.Collapsed;
                WebUploadPanelVisibility = Visibility.Collapsed;
                this.WebalbumsBarVisibility = Visibility.Collapsed;
            }
        }
    }

    private void OnContextObjectChanged(ContextObjectChanged e)
    {
        RefreshBars(e.state);
    }

    /// <summary>
    /// Selection changes refresh only the close-safe button, not the bar visibilities.
    /// </summary>
    private void OnContextSelectionChanged(ContextSelectionChanged e)
    {
        RefreshProtectedBar(e.state);
    }

    private void OnWebRefreshBar(WebRefreshBar e)
    {
        RefreshWebAlbumBar(e.album);
    }

    private void OnWebAlbumUploading(Notification_WebAlbumUploading e)
    {
        this.UploadProgress(e);
    }

    private void OnWebAlbumUploadComplete(Notification_WebAlbumUploadComplete e)
    {
        this.UploadCompleted(e);
    }
}
