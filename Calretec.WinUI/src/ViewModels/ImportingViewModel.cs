/*
 * Shows the progress of the current import job on the importing page. On navigation it subscribes
 * to import update messages, sampled every 50 ms, and draws the current job at once. Each update
 * shows one of three cards (pending start, collecting files or progress), chosen by the job's
 * Pending flag and then its phase. All changes to controls are queued on the view's dispatcher.
 * The observable properties write their new values straight into named view controls through their
 * partial change handlers, and leaving the page disposes the subscription.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Graphics.Canvas.Text;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.IO;
using Calretec.BusinessLogic.Import;
using System;
using System.IO;
using System.Reactive.Linq;
using uCoreServices;
using uCoreServices.Jobs;
using uPhoto;
using uStorage;
using uStorage.Data;

namespace Calretec.WinUI.ViewModels
{
    public partial class ImportingViewModel : BaseViewModel<ImportingView, ImportingViewModel>
    {
        /// <summary>
        /// Subscription to import updates, created in OnNavigatedTo and disposed in
        /// OnNavigatedFrom.
        /// </summary>
        IDisposable messageHandle;
        /// <summary>
        /// Blank 512x512 bitmap that fills the thumbnail until the first imported file's thumbnail
        /// replaces it.
        /// </summary>
        WriteableBitmap initialBitmap;
        [ObservableProperty] private string caption;
        [ObservableProperty] private string captionPreparing;
        [ObservableProperty] private string captionWaitingToStart;
        [ObservableProperty] private string captionFilesCount;
        /// <summary>
        /// The Picasa panel is only made visible while a Picasa import enumerates its files.
        /// </summary>
        [ObservableProperty] private Visibility picasaVisibility = Visibility.Collapsed;
        [ObservableProperty] private string captionPicasaAlbums;
        [ObservableProperty] private string captionPicasaPersons;
        [ObservableProperty] private string captionFOldersCount;
        /// <summary>
        /// All three cards start collapsed, and each branch of NavigationProgress makes exactly one
        /// of them visible.
        /// </summary>
        [ObservableProperty] private Visibility importProgressCardVisibility = Visibility.Collapsed;
        [ObservableProperty] private Visibility importPendingStartCardVisibility = Visibility.Collapsed;
        [ObservableProperty] private Visibility importCollectingFilesCardVisibility = Visibility.Collapsed;
        [ObservableProperty] private Visibility networkVisibility;
        [ObservableProperty] private Visibility removableVisibility;
        [ObservableProperty] private Visibility localVisibility;
        [ObservableProperty] private string captionFilesNetwork;
        [ObservableProperty] private string captionFilesRemovable;
        [ObservableProperty]
        private string captionCopyDestination;
        [ObservableProperty]
        private string captionFilesWillNotBeCopied = ResourceStrings.ImportOptions.Files_will_not_be_copied_to_this_PC;
        [ObservableProperty]
        private string captionFilesWillBeCopied = ResourceStrings.ImportOptions.Files_will_be_copied_to_this_PC;
        [ObservableProperty]
        private string captionLocalFiles = ResourceStrings.Import.Calretec_does_not_copy_photos;
        [ObservableProperty] private string captionResult;

        // The cards and texts of the view follow the properties (set on the view's thread).
        partial void OnImportProgressCardVisibilityChanged(Visibility value) => View.ImportProgressCard.Visibility = value;
        partial void OnImportPendingStartCardVisibilityChanged(Visibility value) => View.ImportPendingStartCard.Visibility = value;
        partial void OnImportCollectingFilesCardVisibilityChanged(Visibility value) => View.ImportCollectingFilesCard.Visibility = value;
        /// <summary>
        /// Both the progress caption and the status text take this value, so percentages from
        /// enumeration and from importing appear in both places.
        /// </summary>
        partial void OnCaptionChanged(string value) => View.ProgressCaption.Text = View.ImportStatusText.Text = value;
        /// <summary>
        /// Shares ImportStatusText with Caption, so whichever of the two was set last is what the
        /// view shows.
        /// </summary>
        partial void OnCaptionPreparingChanged(string value) => View.ImportStatusText.Text = value;
        partial void OnCaptionWaitingToStartChanged(string value) => View.PendingSummary.Text = value;
        partial void OnCaptionFilesCountChanged(string value) => View.CollectingFiles.Text = value;
        partial void OnCaptionFOldersCountChanged(string value) => View.CollectingFolders.Text = value;
        partial void OnPicasaVisibilityChanged(Visibility value) => View.PicasaPanel.Visibility = value;
        partial void OnCaptionPicasaAlbumsChanged(string value) => View.PicasaAlbums.Text = value;
        partial void OnCaptionPicasaPersonsChanged(string value) => View.PicasaPersons.Text = value;
        partial void OnCaptionCopyDestinationChanged(string value) => View.ProgressDetails.Text = value;
        partial void OnCaptionResultChanged(string value) => View.ProgressResult.Text = value;

        public ImportingViewModel(System.Type viewType, uState state) : base(viewType, state)
        {
        }

        public override void OnNavigatedTo()
        {
            // Sample passes on only the latest update in each 50 ms window and drops the others,
            // which keeps per-file updates from flooding the UI. The handler can run off the UI
            // thread, which is why NavigationProgress queues its control changes on the
            // dispatcher.
            messageHandle = Messages.Instance
                    .Observe<OnJobImportUpdate>()
                    .Sample(TimeSpan.FromMilliseconds(50))
                    .Subscribe(NavigationProgress);

            initialBitmap = new WriteableBitmap(512, 512);

            View.ImportThumbnail.Source = initialBitmap;

            // Draws the job's present state at once, without waiting for the next message.
            NavigationProgress(DataContext.Instance.ImportJob);
        }
        public override void OnNavigatedFrom()
        {
            // The null-conditional call also works when no subscription was made.
            messageHandle?.Dispose();

            initialBitmap = null;
        }

        private void NavigationProgress(Job_Import job)
        {
            // Ignores updates from any job other than the one DataContext currently holds, such as
            // late messages from a replaced job.
            if (job == null || job != DataContext.Instance.ImportJob)
                return;

            // Pending is checked before the phase, so a pending job shows the start card whatever
            // its phase is.
            if (job.Pending)
            {
                // The files are collected and the job waits for Start or Cancel.
                View.DispatcherQueue.TryEnqueue(() =>
                {
                    ImportProgressCardVisibility = Visibility.Collapsed;
                    ImportCollectingFilesCardVisibility = Visibility.Collapsed;
                    ImportPendingStartCardVisibility = Visibility.Visible;
                    CaptionWaitingToStart = Import_CollectingFiles_NumFiles.Value(job.JobSize);
                    View.PendingDetails.Text = CaptionLocalFiles;
                });
                return;
            }

            if (job.Phase == ImportPhase.Enumerating)
            {
                View.DispatcherQueue.TryEnqueue(() =>
                {
                    ImportProgressCardVisibility = Visibility.Collapsed;
                    ImportPendingStartCardVisibility = Visibility.Collapsed;
                    ImportCollectingFilesCardVisibility = Visibility.Visible;
                    CaptionFilesCount = Import_CollectingFiles_NumFiles.Value(job.JobSize);

                    // Only a Job_PicasaImport with a loaded database gets the Picasa details.
                    // Other jobs stop after the file count.
                    var p = job as Job_PicasaImport;

                    if (p?.Picasa == null)
                        return;

                    // FilesCount 30 of TotalCount 120 gives 30/120*100 = 25, shown as "25%". A
                    // FilesCount of 0 shows the initializing text instead of a percentage.
                    Caption = p.Picasa.FilesCount == 0 ? Import_Caption_Initializing.Value :
                        Convert.ToInt32((double)p.Picasa.FilesCount / (double)p.Picasa.TotalCount * 100d) + "%";


                    // Replaces the job-size count set above with the Picasa database's own file
                    // count.
                    CaptionFilesCount = Import_CollectingFiles_NumFiles.Value(p.Picasa.FilesCount);
                    CaptionFOldersCount = Import_CollectingFiles_NumFolders.Value(p.Picasa.FoldersCount);
                    PicasaVisibility = Visibility.Visible;
                    CaptionPicasaAlbums = Import_CollectingFiles_Albums.Value(p.Picasa.AlbumsAddedCount);
                    CaptionPicasaPersons = Import_CollectingFiles_Persons.Value(p.Picasa.PersonsAddedCount);
                });

                return;
            }

            if (job.Phase == ImportPhase.PreparingPicasa)
            {
                // The database is read before the work is queued. When the job isn't a Picasa
                // import, the queued lambda returns without changing any card.
                var picasaDatabase = (job as Job_PicasaImport)?.Picasa;

                View.DispatcherQueue.TryEnqueue(() =>
                {
                    if (picasaDatabase == null)
                        return;

                    ImportProgressCardVisibility = Visibility.Collapsed;
                    ImportPendingStartCardVisibility = Visibility.Collapsed;
                    ImportCollectingFilesCardVisibility = Visibility.Visible;
                    CaptionPreparing = Import_CollectingFiles_Counting.Value(picasaDatabase.TotalCount);
                });

                return;
            }

            if (job.Phase == ImportPhase.Importing)
            {
                // JobProgress 45 of JobSize 180 gives 0.25*100, which is 25. A JobSize of 0 gives
                // 0. Convert.ToInt32 rounds to the nearest integer, and a half goes to the even
                // neighbour, so 12.5 becomes 12.
                var percent = Convert.ToInt32(((job.JobSize > 0 ? (double)job.JobProgress / (double)job.JobSize : 0d) * 100));

                // The thumbnail source depends on job.State. A PictureFile has its thumbnail read
                // from the database by ObjID, a byte array is wrapped in a MemoryStream, and any
                // other state leaves the stream null. The stream is built before dispatching,
                // while State still refers to this update's file.
                Stream stream = null;
                if (job.State is PictureFile)
                {
                    stream = uStorage.DB.DBInstance.Executor.Thumbnails_FileGet((job.State as PictureFile).ObjID);
                }
                else if (job.State is byte[])
                {
                    stream = new MemoryStream(job.State as byte[]);
                }

                // The text and card updates run first, and then the thumbnail load is awaited on
                // the dispatcher thread.
                View.DispatcherQueue.TryEnqueue(async () =>
                {
                    ImportProgressCardVisibility = Visibility.Visible;
                    ImportPendingStartCardVisibility = Visibility.Collapsed;
                    ImportCollectingFilesCardVisibility = Visibility.Collapsed;

                    Caption = percent + "%";

                    CaptionCopyDestination = Import_Details_NumPictures.Value(job.JobProgress, job.JobSize);
                    View.ImportProgressBar.Value = percent;
                    // When every file is done, what the import added (and, from Picasa, the albums and people).
                    var p = (job as Job_PicasaImport)?.Picasa;
                    // Stays empty until JobProgress reaches JobSize. After that it shows the added
                    // and existing counts, and a Picasa import also appends its album and person
                    // counts.
                    CaptionResult = job.JobProgress < job.JobSize ? string.Empty : Import_Result.Value(job.Added, job.Existing)
                        + (p == null ? string.Empty : ", " + Import_CollectingFiles_Albums.Value(p.AlbumsAddedCount) + ", " + Import_CollectingFiles_Persons.Value(p.PersonsAddedCount));
                    // The thumbnail of the file just imported replaces the one shown.
                    View.ImportThumbnail.Source = await WinBitmap.LoadWriteableBitmapFromStreamAsync(stream, WinBitmap.ItemGridWidth);
                });
            }
        }

        /// <summary>
        /// Handler for sampled messages. A job that isn't a Job_Import becomes null through the
        /// cast and is dropped by the null check.
        /// </summary>
        private void NavigationProgress(OnJobImportUpdate e)
        {
            NavigationProgress(e.job as Job_Import);
        }
    }
}
