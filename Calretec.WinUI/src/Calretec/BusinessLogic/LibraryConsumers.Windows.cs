using AppSettings;
using Calretec.WinUI;
using Calretec.WinUI.Dialogs;
using Calretec.WinUI.LibraryManage;
using Calretec.WinUI.SettingsUI;
using Microsoft.UI.Xaml;
using uCoreServices;
using uStorage;
using uStorage.Command;
using uStorage.Data;
using WinRT.Interop;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The windows the menu opens (settings, library management), the store page, and the question
    /// of a move to the trash inside an album or event; each action reaches the library.
    /// </summary>
    public sealed partial class LibraryConsumers
    {
        /// <summary>The main window, owner of the dialogs.</summary>
        private static nint Owner => System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

        private static ElementTheme RequestedTheme => Theme.IsDark ? ElementTheme.Dark : ElementTheme.Light;

        partial void OpenWindow(string action)
        {
            switch (action)
            {
                case "Settings":
                    ShowSettings();
                    break;
                case "ManageLibrary":
                    ShowLibraryManage();
                    break;
                case "News":
                    // The offer opens in the store page, whose purchase service is the stand-in.
                    var store = new StorePage();
                    StoreStandIn.Attach(store);
                    DataContext.Instance.Navigate(store);
                    break;
            }
        }

        private async void ShowSettings()
        {
            SettingsContext context = null;
            context = new SettingsContext
            {
                Settings = Settings.ProjectSettings,
                ChangeStorePath = async () => Settings.ProjectSettings.DB.LocalPhotoStorePath = await PickFolder(context.WindowHandle) ?? Settings.ProjectSettings.DB.LocalPhotoStorePath,
                ShowKnownFolders = async () => Track(await PickFolder(context.WindowHandle)),
            };
            if (await new SettingsWindow(context).ShowAsync(Owner, RequestedTheme))
            {
                // The settings are kept in the library: it has them to save.
                DB.DBInstance.DbLog.Put();
                Settings_Tracking tracking = Settings.ProjectSettings.TrackingFolders;
                _ = Task.Run(() => this.tracker.Start(tracking));
            }
        }

        /// <summary>The chosen folder becomes a tracked one (the folders tracking dialog has no window of its own).</summary>
        private static void Track(string folder)
        {
            if (folder == null)
            {
                return;
            }
            List<Settings_Tracking_Folder> folders = Settings.ProjectSettings.TrackingFolders.TrackedFolders;
            folders.RemoveAll(f => string.Equals(f.Path, folder, StringComparison.OrdinalIgnoreCase));
            folders.Add(new Settings_Tracking_Folder { Path = folder, TrackOption = TrackingFolder_Option.Track, DateAdded = DateTime.Now });
        }

        private async void ShowLibraryManage()
        {
            DB db = DB.DBInstance;
            var context = new LibraryManageContext
            {
                LibrarySize = uCoreServices.Text.TextFormatter.Format_FileSize((long)db.ExecCommand(new DBSizeCommand())),
                DatabasePath = AppSetting.Folder_Db,
                StoragePath = Settings.ProjectSettings.DB.LocalPhotoStorePath,
                // A new library place is taken at the next start.
                ChangeDatabasePath = async () =>
                {
                    AppSetting.RootPathToSwitch = await PickFolder(Owner);
                    AppSetting.Save();
                },
                ChangeStoragePath = async () => Settings.ProjectSettings.DB.LocalPhotoStorePath = await PickFolder(Owner) ?? Settings.ProjectSettings.DB.LocalPhotoStorePath,
                ForgetNotExistingThumbnails = () => Refreshed(() => db.ExecCommand(new PictureFile_DeleteNotExisting())),
                RescanFiles = () => Task.Run(() => db.Executor.GetAllFiles().ForEach(f => ReadAgain(f))),
                RemoveEmptyEvents = () => Refreshed(() => db.ExecCommand(new RemoveAllEmptyEventsCommand())),
                CopyLibrary = async () =>
                {
                    string target = await PickFolder(Owner);
                    if (target != null)
                    {
                        await Task.Run(() => CopyLibrary(db, target));
                    }
                },
                ClearLibrary = () => Refreshed(() => db.ExecCommand(new PictureFile_DeleteFromDB(db.Executor.GetAllFiles()))),
            };
            await new LibraryManageWindow(context).ShowAsync(Owner, RequestedTheme);
        }

        private static void Refreshed(Action change)
        {
            change();
            DataContext.Instance.Refresh();
        }

        /// <summary>The library is saved, then its files (database, face index, thumbnails) are copied into the folder.</summary>
        private static void CopyLibrary(DB db, string target)
        {
            db.sSaveDB();
            foreach (string file in Directory.EnumerateFiles(AppSetting.Folder_Db, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(target, Path.GetRelativePath(AppSetting.Folder_Db, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
        }

        private static async Task<string> PickFolder(nint owner)
        {
            var picker = new Windows.Storage.Pickers.FolderPicker();
            InitializeWithWindow.Initialize(picker, owner);
            picker.FileTypeFilter.Add("*");
            return (await picker.PickSingleFolderAsync())?.Path;
        }

        /// <summary>
        /// Inside an album or event the dialog asks whether the pictures only leave it or go to the
        /// trash; elsewhere they go to the trash.
        /// </summary>
        private async void MoveToTrash(List<PictureFile> files, object current)
        {
            PictureFileParent parent = current as PictureFileParent;
            if (parent != null)
            {
                TrashItemsResult answer = await AskTrash();
                if (answer == TrashItemsResult.Cancel)
                {
                    return;
                }
                parent = answer == TrashItemsResult.AlbumsOnly ? parent : null;
            }
            this.exec(new DbPhysical_MoveToTrashMultipleFiles(files, parent));
            DataContext.Instance.Refresh();
        }

        /// <summary>Reads the picture's file again (thumbnail and metadata).</summary>
        private void ReadAgain(PictureFile file)
        {
            var info = new uCoreServices.FAL.FileInfoExt(file.GetFullFilePath());
            uCoreServices.BusinessLogic.FileImportResult import = info.Exists ? Import.Job_Import.ReadForLibrary(info) : null;
            if (import != null)
            {
                this.exec(new PictureFile_RecreateThumbAndMetadata(file, info, import));
            }
        }

        private static Task<TrashItemsResult> AskTrash() => new TrashItemsDialog().ShowAsync(Owner, RequestedTheme);
    }
}
