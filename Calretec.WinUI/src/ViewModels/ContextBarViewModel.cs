/*
 * Keeps a context bar in step with the current selection by turning message-bus notifications into
 * the observable texts, brushes and subpanel visibilities the bar binds to. Attach subscribes to
 * selection, object, viewport and web-album upload messages; object changes go through Update,
 * which sets filters, subpanels, the count and the title. Viewport changes are sampled, then
 * passed to Reveal as a ViewPortState snapshot that Startup builds on the UI thread. A shared
 * latestRefresh counter lets background work started by an older Update quit once a newer one has
 * begun.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.Notifications;
using Calretec.Models;
using Calretec.UI.TopBar;
using Calretec.WinUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using uCoreServices;
using uCoreServices.Interfaces;
using uCoreServices.Text;
using uCoreServices.TreeView;
using uPhoto;
using uPhoto.Controls;
using uStorage;
using uStorage.Data;
using uStorage.ViewModel;
using Windows.Foundation;

namespace Calretec.WinUI.ViewModels
{
    public partial class ContextBarViewModel : ContextViewModel
    {
        /// <summary>
        /// Brush for the selection text when the selected node is a Node_Photos; Update picks
        /// brushBlak for everything else.
        /// </summary>
        readonly Microsoft.UI.Xaml.Media.SolidColorBrush brushLuk = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.WhiteSmoke);
        /// <summary>
        /// Fallback selection brush, built from the current theme's primary text colour when the
        /// view model is created.
        /// </summary>
        readonly Microsoft.UI.Xaml.Media.SolidColorBrush brushBlak = new Microsoft.UI.Xaml.Media.SolidColorBrush(Theme.Current.TextFillColorPrimaryBrush);

        /// <summary>
        /// Incremented once per Update; each background task captures its value and returns early
        /// if another Update has raised it since.
        /// </summary>
        long latestRefresh = 0;

        /// <summary>
        /// Rebuilt on every Update and read only while the title text is assembled.
        /// </summary>
        private TopbarModel topbarModel;

        /// <summary>
        /// Update and Startup both read ThumbsView.ViewModel, so this must be assigned before any
        /// context message arrives.
        /// </summary>
        public ThumbsView ThumbsView;

        [ObservableProperty]
        public partial string SelectionText { get; set; }

        [ObservableProperty]
        public partial string TitleText { get; set; }

        [ObservableProperty]
        public partial string SubTitleText { get; set; }

        [ObservableProperty]
        public partial string CountText { get; set; }

        [ObservableProperty]
        public partial string DateText { get; set; }

        [ObservableProperty]
        public partial string LocationText { get; set; }

        [ObservableProperty]
        public partial string UrlText { get; set; }

        [ObservableProperty]
        public partial Uri UrlHref { get; set; }

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelFacesVisibility { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelFilterVisibility { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelFilterHolidayVisibility { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelFolderVisibility { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelWebalbum { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelWebalbumUploaded { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelWebalbumUploading { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Visibility SubpanelWebalbumPending { get; set; } = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        public partial Microsoft.UI.Xaml.Media.SolidColorBrush SelectionBrush { get; set; }

        #region webalbum

        internal string PhotosLabel => uPhoto.ResourceStrings.Tree.Photos;
        internal string FacesLabel => uPhoto.ResourceStrings.Tree.Faces;
        internal string FlatShortLabel => uPhoto.ResourceStrings.Thumbview.Flat_short;
        internal string NestedShortLabel => uPhoto.ResourceStrings.Thumbview.Nested_short;
        internal string UploadedLabel => uPhoto.ResourceStrings.SharePhotos.Uploaded;
        internal string UploadingLabel => uPhoto.ResourceStrings.SharePhotos.Uploading;
        internal string PendingUploadLabel => uPhoto.ResourceStrings.SharePhotos.Pending_upload;

        /// <summary>
        /// Null unless View is a ContextBar; Update and the selector handlers dereference it
        /// without a check.
        /// </summary>
        private ContextBar ctx => View as ContextBar;

        public ContextBarViewModel()
        {
        }

        /// <summary>
        /// Returns false for the photo, event, year, month and face tree nodes and true for any
        /// other object, null included; for example a Node_Faces gives start = true, so the result
        /// is false.
        /// </summary>
        public static bool Visible(object selectedObject)
        {
            bool start;
            if ((selectedObject is Node_Photos) || (selectedObject is Node_Events) || (selectedObject is Node_Years) || (selectedObject is Node_Months) || (selectedObject is Node_Faces))
                start = true;
            else
                start = false;
            return !(start);
        }

        #endregion

        /// <summary>
        /// Each subscription goes into Subscriptions, and each handler runs on the UI thread
        /// through ObserveOnUI.
        /// </summary>
        public override void Attach()
        {
            Subscriptions.Add(Messages.Instance.Observe<ContextSelectionChanged>().ObserveOnUI().Subscribe(e =>
            {
                // Only items flagged IsSelected count, so a selection of one leaves SelectionText
                // empty, while three gives the formatted text for three photos.
                int count = e.state.Selection.Count(x => x.IsSelected);
                SelectionText = count > 1 ? uCoreServices.Text.TextFormatter.FormatPhotosSelected(count) : string.Empty;
            }));

            Subscriptions.Add(Messages.Instance.Observe<ContextObjectChanged>().ObserveOnUI().Subscribe(e => Update(e.state)));
            // Viewport changes are sampled at most once per 200 ms; Startup reads view state on
            // the UI thread, and Reveal then runs on the default scheduler off the UI thread.
            Subscriptions.Add(Messages.Instance.Observe<ContextViewPortChanged>().Sample(TimeSpan.FromMilliseconds(200)).ObserveOnUI().Select(e => Startup(e.state)).ObserveOn(System.Reactive.Concurrency.Scheduler.Default).Subscribe(s => Reveal(s)));

            Subscriptions.Add(Messages.Instance.Observe<Notification_WebAlbumUploading>().ObserveOnUI()
                .Subscribe(UploadProgress));

            Subscriptions.Add(Messages.Instance.Observe<Notification_WebAlbumUploadComplete>().ObserveOnUI()
                .Subscribe(UploadCompleted));
        }

        /// <summary>
        /// Order matters: subpanel visibilities and web-album state are set first, then count and
        /// title, and the viewport snapshot last, so Reveal sees the same selection the texts were
        /// built from.
        /// </summary>
        private void Update(uState state)
        {

            #region BrowserControl

            // The filter control takes the selection's filter, and the holiday filter control
            // takes the project-wide setting, on every object change.
            this.ctx.FilterControl.ViewModel.Set(state.GetFilter());

            this.ctx.HolidayFilterControl.ViewModel.Set(Settings.ProjectSettings.Family.HolidayFilter);

            #endregion

            #region show subpanels
            //faces
            SubpanelFacesVisibility = (state?.SelectedObject is uStorage.Data.Person || state?.SelectedObject is uStorage.ViewModel.FaceViewModel) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            
            //filters
            SubpanelFilterVisibility = ((state?.SelectedObject as Node_Photos) != null) ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;

            // The holiday filter panel appears only when a Node_Photos_ByHolidays is selected.
            Node_Photos_ByHolidays allphotosByHolidays = state?.SelectedObject as Node_Photos_ByHolidays;
            SubpanelFilterHolidayVisibility = (allphotosByHolidays != null) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

            //folders
            SubpanelFolderVisibility = (state!.SelectedObject switch
            {
                Folder or FirstPath or List<FirstPath> or string or VirtualFolderNode => true,
                _ => false,
            }) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

            // The two layout items mirror Folders_ShowNestedContent: the first is selected for
            // nested content and the second for flat, matching the flag OnFoldersLayoutTapped
            // sends.
            this.ctx.SecondSelectorItem.IsSelected = !Settings.ProjectSettings.ThumbViewer.Folders_ShowNestedContent;
            this.ctx.FirstSelectorItem.IsSelected = Settings.ProjectSettings.ThumbViewer.Folders_ShowNestedContent;
            #endregion

            //webalbums
            WebAlbumRefresh(state.SelectedObject);

            // Only a Node_Photos selection gets the WhiteSmoke brush; a selection that is not a
            // Node_Base becomes null after the cast and falls to brushBlak.
            SelectionBrush = 
                (state.SelectedObject as Node_Base) switch
                {
                    Node_Photos => brushLuk,
                    _ => brushBlak,
                };

            SubTitleText = GetSubTitleText(state.SelectedObject);
            // The count reflects every thumb in the state, not only the visible ones; date and
            // location are cleared on each change.
            CountText = FormatThumbCount(state.Thumbs.ToList(), state.SelectedObject);
            DateText = string.Empty;
            LocationText = string.Empty;

            // The list is copied before the task starts, so the background work does not enumerate
            // state.Thumbs while it changes.
            List<IThumbObject> thumbs = state.Thumbs.Select(t => t as IThumbObject).ToList();
            // The pre-increment gives this call a fresh id; a later Update makes id stale, and
            // both tasks below then return without work.
            long id = ++latestRefresh;
            _ = Task.Run(() =>
            {
                if (id != latestRefresh) return;

                // The label strip is 90 percent of the virtual rectangle's width and 40 units
                // high, and is measured only when the current selection is an AtAssetsList.
                double wA = DataContext.Instance.GetVirtualRect()!.Value.Width * 0.9;
                double hA = 40;
                Rect labelRect = new Rect(0, 0, wA, hA);

                if (DataContext.Instance.CurrentState.SelectedObject is AtAssetsList atal)
                    DataContext.Instance.GetListRectOnVirtual(atal, thumbs, labelRect, 0, hA - 15, 8);
            });

            #region TopbarText

            // The title source is chosen in order: a node's Name, else the thumb object's GetName,
            // else the generic folder label for a FirstPath; otherwise Title is left as the new
            // model has it.
            Node_Base nb = DataContext.Instance.CurrentState.SelectedObject as Node_Base;
            IThumbObject tb = DataContext.Instance.CurrentState.SelectedObject as IThumbObject;
            List<ThumbInfo> visible = ThumbsView.ViewModel.VisibleThumbs.ToList();
            topbarModel = new TopbarModel();
            if (nb != null)
            {
                topbarModel.Title = nb.Name;
            }
            else if (tb != null)
            {
                topbarModel.Title = tb.GetName();
            }
            else
            {
                if (DataContext.Instance.CurrentState.SelectedObject is FirstPath fp)
                    topbarModel.Title = uPhoto.ResourceStrings.General.Folder;
            }

            // A date range is computed only for Node_Photos and Node_Photos_ByDays selections,
            // from the thumbs visible at this moment.
            if (nb is Node_Photos || nb is Node_Photos_ByDays)
            {
                TopbarSetDateRange(visible, topbarModel);
            }

            // When TopbarSetDateRange produced a range, the title is Month1 and Year1, plus " - "
            // and Month2 and Year2 when a second date exists; an empty Month1 falls back to
            // topbarModel.Title.
            if (!string.IsNullOrEmpty(topbarModel.Month1))
            {
                if (!string.IsNullOrEmpty(topbarModel.Month2) || !string.IsNullOrEmpty(topbarModel.Year1))
                {
                    // Example: 03.05. to 07.10. within 2023 leaves Year1 empty, giving "03.05. -
                    // 07.10.2023"; within one month only "03.05.2023" is built.
                    TitleText = topbarModel.Month1 + topbarModel.Year1;

                    if (!string.IsNullOrEmpty(topbarModel.Month2))
                    {
                        string i = " - ";
                        TitleText += i;
                        TitleText += topbarModel.Month2 + topbarModel.Year2;
                    }
                }
                else
                {
                    TitleText = topbarModel.Title;
                }
            }
            else
            {
                TitleText = topbarModel.Title;
            }
            #endregion
            // The snapshot is taken on the calling thread, so Reveal later works from lists copied
            // here rather than live view collections.
            ViewPortState snapshot = Startup(state);

            _ = Task.Run(() =>
            {
                // Skips the reveal if another Update started after this one.
                if (id != latestRefresh) return;
                Reveal(snapshot);
            });

            // A null property name tells bindings that every property may have changed.
            OnPropertyChanged(propertyName: null);
        }

        /// <summary>
        /// The argument is the selected object; any non-WebAlbum object collapses all web-album
        /// panels and shows no URL text.
        /// </summary>
        public void WebAlbumRefresh(object state)
        {
            SubpanelWebalbum = (state as WebAlbum != null) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            // Uploaded shows only for an album that has a published time, needs no retry and is
            // not synchronizing.
            SubpanelWebalbumUploaded = (state as WebAlbum != null && !(state as WebAlbum).HaveToRetry && (state as WebAlbum).PublishedTime != DateTime.MinValue && (state as WebAlbum).IsSynchronizing == false) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            // Uploading and pending depend on the album's Task: Running true shows uploading,
            // false shows pending, and a null Task shows neither.
            SubpanelWebalbumUploading = (state as WebAlbum)?.Task?.Running == true ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            SubpanelWebalbumPending = (state as WebAlbum)?.Task?.Running == false ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

            this.UrlText = (state as WebAlbum)?.UserFriendlyURL();
            // Without a web album the link points at about:blank, so the Uri constructor always
            // gets a non-null string.
            this.UrlHref = new Uri((state as WebAlbum) != null ? (state as WebAlbum).URLToGo() : "about:blank");
        }
        /// <summary>
        /// Upload messages refresh the panels only when their album is the one currently selected;
        /// messages for other albums are ignored.
        /// </summary>
        public void UploadProgress(Notification_WebAlbumUploading n)
        {

            if (n.Album == DataContext.Instance.CurrentState.SelectedObject)
            {
                WebAlbumRefresh(n.Album);
            }
        }
        public void UploadCompleted(Notification_WebAlbumUploadComplete n)
        {
            if (n.Album == DataContext.Instance.CurrentState.SelectedObject)
            {
                WebAlbumRefresh(n.Album);
            }
        }

        /// <summary>
        /// A FirstPath shows its path and a Node_WebAlbums its name; any other selection, null
        /// included, gives an empty subtitle.
        /// </summary>
        private static string GetSubTitleText(object selectedObject)
        {
            switch (selectedObject)
            {
                case FirstPath fp:
                    return fp.Path;
                case Node_WebAlbums nwa:
                    return nwa.Name;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Example: a FirstPath holding three PictureFile thumbs and one VideoFile yields
        /// FormatThumbs(3, 1, 0, 0); a Folder selection passes only the folder and
        /// VirtualFolderNode counts.
        /// </summary>
        internal static string FormatThumbCount(List<ThumbInfo> thumbs, object SelectedObject)
        {
            int nestedPictureCount = 0;
            int pictureCount = 0;
            int folderCount = 0;
            int nestedFolderCount = 0;

            // The thumbnails are counted in parallel, so every counter is raised with Interlocked
            // to keep increments from being lost. The case order matters: VideoFile is
            // tested before PictureFile, and each thumbnail is counted only once.
            thumbs.AsParallel().ForEach(t =>
            {
                // Thumbs matching none of these types, such as a FirstPath entry, are not counted
                // at all.
                switch (t.Thumb)
                {
                    case Folder:
                        Interlocked.Increment(ref folderCount);
                        break;
                    case VirtualFolderNode:
                        Interlocked.Increment(ref nestedFolderCount);
                        break;
                    case VideoFile:
                        Interlocked.Increment(ref pictureCount);
                        break;
                    case PictureFile:
                        Interlocked.Increment(ref nestedPictureCount);
                        break;
                }
            });

            // Selections other than a Folder, a PictureFileParent or a FirstPath get an empty
            // count, although the counting above still runs.
            return SelectedObject switch
            {
                Folder => uCoreServices.Text.TextFormatter.FormatThumbs(0, 0, folderCount, nestedFolderCount),
                PictureFileParent or FirstPath => uCoreServices.Text.TextFormatter.FormatThumbs(nestedPictureCount, pictureCount, 0, 0),
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Publishes the Tag text of the secondary bar's selected item as the faces view mode; the
        /// event arguments are not read.
        /// </summary>
        internal void OnFacesViewModeChanged(Microsoft.UI.Xaml.Controls.SelectorBar sender, Microsoft.UI.Xaml.Controls.SelectorBarSelectionChangedEventArgs args)
        {
            Messages.Instance.Publish(new ThumbnailsSetFacesViewMode(this.ctx.SecondarySelectorBar.SelectedItem.Tag.ToString()));
        }

        internal void OnFoldersLayoutTapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Any tag other than "flat" is taken as the nested layout.
            if ((sender as Microsoft.UI.Xaml.Controls.SelectorBarItem).Tag.ToString() == "flat")
            {
                DataContext.Instance.FoldersLayoutChange(false);
            }
            else
            {
                DataContext.Instance.FoldersLayoutChange(true);
            }
        }

        /// <summary>
        /// Count subtitle for a selected folder, album or photo node.
        /// </summary>
        private static string GetDateTextFor(Node_Base node, IThumbObject thumb, GroupInfo group,
                                              List<ThumbInfo> selection, List<ThumbInfo> visible, List<ThumbInfo> thumbs)
        {
            // Selected node is a folder → count of its children.
            if (thumb is Folder)
            {
                // The folder total counts both Folder and FirstPath children, whether visible or
                // not, while files count only visible PictureFile thumbs.
                int total  = thumbs.Count(z => (object)z.Thumb is Folder or FirstPath);
                int filesV = thumbs.Count(z => z.Thumb is PictureFile && z.IsVisible);
                return uCoreServices.Text.TextFormatter.FormatThumbs(filesV, 0, total, 0);
            }

            // Album → count of contained files.
            if (thumb is PictureFileParent)
            {
                // For an album, videos and photos go into separate slots, with visibility not
                // checked.
                int videos = thumbs.Count(t => t.Thumb is VideoFile);
                int photos = thumbs.Count(t => t.Thumb is PictureFile);
                return uCoreServices.Text.TextFormatter.FormatThumbs(photos, videos, 0, 0);
            }

            // Photo nodes and people show a single items count over all thumbs passed in.
            if (node is Node_Photos || thumb is uStorage.Data.Person)
            {
                return uPhoto.ResourceStrings.Count.Photos + " " + uCoreServices.Text.TextFormatter.FormatItems(thumbs.Count);
            }

            return string.Empty;
        }

        /// <summary>
        /// Date-range subtitle for an album, a files node or an event.
        /// </summary>
        private static string GetDateTextWebsite(Node_Base node, IThumbObject thumb, GroupInfo group,
                                                  List<ThumbInfo> selection, List<ThumbInfo> visible, List<ThumbInfo> thumbs)
        {
            // Folders get no date text, even though they match no later case.
            if (thumb is Folder) return string.Empty;

            // Album or files node: date range of contained photos.
            if (thumb is PictureFileParent || node is Node_FilesBase)
            {
                // Albums take dates from their own thumbs and files nodes from the viewport's
                // visible thumbs; undated entries, whose date is DateTime.MinValue, are dropped
                // before min and max are taken.
                var dates = ((thumb is PictureFileParent) ? thumbs.Where(z => z.IsVisible == true)
                             : visible.Where(z => z.IsVisible == true))
                            .Select(z => z.GetDate())
                            .Where(z => z > DateTime.MinValue)
                            .ToList();
                DateTime min = dates.Count > 0 ? dates.Min() : DateTime.MinValue;
                DateTime max = dates.Count > 0 ? dates.Max() : DateTime.MinValue;
                // An empty list leaves both ends at MinValue, so no range text is produced.
                if (min != DateTime.MinValue && max != DateTime.MinValue)
                    return uCoreServices.Text.TextFormatter.FormatDateRangeAlbum(min, max);
                return string.Empty;
            }

            // Single event: date range of event window.
            if (node is Node_Events)
            {
                // Here undated entries are kept, so one thumb dated DateTime.MinValue makes min
                // equal MinValue and the method returns an empty string.
                var dates = thumbs.Where(z => z.IsVisible == true)
                                  .Select(z => z.GetDate())
                                  .ToList();
                DateTime min = dates.Count > 0 ? dates.Min() : DateTime.MinValue;
                DateTime max = dates.Count > 0 ? dates.Max() : DateTime.MinValue;
                if (min != DateTime.MinValue && max != DateTime.MinValue)
                    return uCoreServices.Text.TextFormatter.FormatDateRangeAlbum(min, max);
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Location subtitle: folder path or web-album name.
        /// </summary>
        private static string GetLocationTextWebsite(Node_Base node, IThumbObject thumb, GroupInfo group,
                                                      List<ThumbInfo> selection, List<ThumbInfo> visible, List<ThumbInfo> thumbs, object nodeState)
        {
            // The path of a FirstPath state wins over a web-albums node name; node, thumb and
            // lists do not affect the result.
            if (nodeState is FirstPath fp2) return fp2.Path;
            if (node is Node_WebAlbums nwa) return nwa.Name;
            return string.Empty;
        }

        private void TopbarSetDateRange(List<ThumbInfo> visibleThumbs, TopbarModel model)
        {
            // Only PictureFile thumbs count; the query is lazy and is enumerated again by Count,
            // Min and Max.
            IEnumerable<PictureFile> files = visibleThumbs.Where(t => t.Thumb is PictureFile).Select(t => t.Thumb as PictureFile);
            if (files.Count() == 0)
            {
                // With no visible pictures all four parts are cleared, so Update falls back to the
                // plain title.
                model.Month2 = model.Month1 = model.Year2 = model.Year1 = string.Empty;
                return;
            }

            DateTime min = files.Min(f => f.CreationTime);
            DateTime max = files.Max(f => f.CreationTime);

            // Example: 03.05. and 03.20. of 2023 fill Month1 and Year1 only; 12.30.2022 to
            // 01.02.2023 fill all four parts.
            if (min.Year == max.Year && min.Month == max.Month)
            {
                model.Month1 = min.ToString("MM.dd.");
                model.Year1 = min.Year.ToString();
                model.Month2 = model.Year2 = string.Empty;
            }
            else if (min.Year == max.Year && min.Month != max.Month)
            {
                // Within one year the first year is left out, so the year is printed once after
                // the second date.
                model.Month1 = min.ToString("MM.dd.");
                model.Year1 = string.Empty;
                model.Month2 = max.ToString("MM.dd.");
                model.Year2 = max.Year.ToString();
            }
            else
            {
                model.Month1 = min.ToString("MM.dd.");
                model.Year1 = min.Year.ToString();
                model.Month2 = max.ToString("MM.dd.");
                model.Year2 = max.Year.ToString();
            }
        }

        /// <summary>
        /// Snapshot of the selected object, the group of the first visible
        /// thumbnail, and the selection, visible and thumbnail lists.
        /// </summary>
        private ViewPortState Startup(uState state)
        {
            // The selection is read from DataContext.Instance.CurrentState, not from the argument,
            // so the snapshot matches the data context when it runs.
            IThumbObject? selected = DataContext.Instance.CurrentState.SelectedObject as IThumbObject;
            Node_Base?    nb       = DataContext.Instance.CurrentState.SelectedObject as Node_Base;

            // The group is taken from the first visible thumbnail, which ties the snapshot to the
            // current scroll position.
            GroupInfo selectedGroup = ThumbsView.ViewModel.GroupOfThumb(DataContext.Instance.GetFirstVisibleThumbnail());

            List<ThumbInfo> subselection = DataContext.Instance.Selection.Where(x => x.IsVisible).ToList();
            List<ThumbInfo> visible      = ThumbsView.ViewModel.VisibleThumbs.ToList();
            // The thumbnail list leaves out folders and hidden thumbs, while the selection list
            // keeps only visible items.
            List<ThumbInfo> thumbs       = DataContext.Instance.Thumbnails.Where(t => !(t.Thumb is Folder) && t.IsVisible).ToList();

            return new ViewPortState(selected, nb, selectedGroup, subselection, visible, thumbs);
        }

        /// <summary>
        /// Immutable bundle handed from Startup to Reveal; the lists inside are fresh copies, so a
        /// later UI change does not alter them.
        /// </summary>
        private sealed record ViewPortState(
            IThumbObject SelectedObject,
            Node_Base Selected,
            GroupInfo SelectedGroup,
            List<ThumbInfo> Selection,
            List<ThumbInfo> VisibleThumbs,
            List<ThumbInfo> Thumbs);

    }
}
