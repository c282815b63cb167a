using System.Reactive.Linq;
using Calretec.BusinessLogic.Import;
using uCoreServices;
using uCoreServices.FAL;
using uCoreServices.Jobs;
using uStorage.Command;

namespace Calretec.BusinessLogic
{
    public sealed partial class LibraryConsumers
    {
        /// <summary>The menu actions of the import and of the windows it opens (Home's buttons, the toolbar's Import, the menu).</summary>
        private static readonly HashSet<string> ImportActions = new HashSet<string>
        {
            "Import", "Connect", "MoveAndConnect", "ImportLibrary", "Settings", "ManageLibrary", "News",
        };

        private FolderTracker tracker;

        partial void SubscribeImport(Messages bus)
        {
            Add(bus.Observe<ImportRequestRegular>(), e => StartImport(e.request));
            Add(bus.Observe<AppImportFilesRequestedDragDrop>(), e => StartImport(new ImportRequest { ElementsInDirectory = ToInfos(e.files) }));
            Add(bus.Observe<MenuExecuteAction>().Where(e => e.action != null && ImportActions.Contains(e.action)), e => OnImportAction(e.action));
            // New files of the tracked folders are imported quietly, with no page and no event.
            this.tracker = new FolderTracker(files => JobManager.Instance.Add(new Job_Import(files, null, false, confirmFirst: false)));
            this.subscriptions.Add(this.tracker);
            // An import that ended (its folders and event are in the library) shows in the tree:
            // the folders are rebuilt in the layout and sort chosen, then the tree is shown again.
            Add(bus.Observe<JobStatusDelete>().Where(e => e.job is Job_Import).ObserveOnUI(), _ =>
            {
                this.exec(new RebuildFoldersTree(true, Settings.ProjectSettings.TreePanel.LayoutNested));
                TreeChanged();
            });
        }

        /// <summary>The library has loaded: the tracked folders are looked at and watched.</summary>
        public void LibraryLoaded()
        {
            this.tracker.Start(Settings.ProjectSettings.TrackingFolders);
        }

        private void OnImportAction(string action)
        {
            switch (action)
            {
                case "Import":
                    DataContext.Instance.Navigate(new Calretec.Models.Node_ImportBrowser());
                    break;
                case "Connect":
                    // The first memory card or camera opens in the memory-card page.
                    DriveInfoExt card = DriveInfoExt.GetDrivesInfo().Values.FirstOrDefault(d => d.StorageType == FALStorage.Removable || d.StorageType == FALStorage.Device);
                    if (card != null)
                    {
                        DataContext.Instance.Navigate(new Calretec.UI.DriveNode(card));
                    }
                    break;
                case "MoveAndConnect":
                    PicasaDatabase picasa = PicasaDatabase.Load();
                    if (picasa != null)
                    {
                        StartJob(new Job_PicasaImport(picasa, confirmFirst: true));
                    }
                    break;
                case "ImportLibrary":
                    // The pictures library of Windows (the one Windows Live Photo Gallery shows); the people
                    // and tags that gallery wrote into the files come in with their metadata.
                    StartImport(new ImportRequest { ElementsInDirectory = ToInfos(new[] { Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) }) });
                    break;
                default:
                    OpenWindow(action);
                    break;
            }
        }

        /// <summary>Opens the settings, the library management or the store (the windows' part of the consumers).</summary>
        partial void OpenWindow(string action);

        private static void StartImport(ImportRequest request)
        {
            if (request?.ElementsInDirectory == null || request.ElementsInDirectory.Count == 0)
            {
                return;
            }
            StartJob(new Job_Import(request.ElementsInDirectory, request.EventName, request.StoreEventInDB, confirmFirst: !request.HasNoUI) { RemovableDrive = request.RemovableDrive });
        }

        private static void StartJob(Job_Import job)
        {
            DataContext.Instance.ImportJob = job;
            JobManager.Instance.Add(job);
            // The import progress page shows the job.
            DataContext.Instance.Navigate(job);
        }

        private static List<FileSystemInfoExt> ToInfos(IEnumerable<string> paths)
        {
            return (paths ?? Enumerable.Empty<string>())
                .Select(p => Directory.Exists(p) ? (FileSystemInfoExt)new DirectoryInfoExt(p) : File.Exists(p) ? new FileInfoExt(p) : null)
                .Where(i => i != null).ToList();
        }

    }

    public class ImportRequestRegular
    {
        public ImportRequest request;
        public ImportRequestRegular(ImportRequest request) { this.request = request; }
    }
}
