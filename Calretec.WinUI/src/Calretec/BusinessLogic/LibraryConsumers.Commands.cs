using System.ComponentModel;
using System.Diagnostics;
using System.Reactive.Linq;
using Calretec.BusinessLogic.WebAlbums;
using Calretec.UI.Keywords;
using GraphicProcessor;
using uCoreServices;
using uPhoto;
using uPhoto.Controls;
using uStorage;
using uStorage.Command;
using uStorage.Data;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The commands of the menus, the toolbar and the panels beyond the library's flags, trash and
    /// rotation: safes, places, dates, keywords, merges, and what is handed to the system (mail,
    /// print, share, wallpaper, export) or to the web album services.
    /// </summary>
    public sealed partial class LibraryConsumers
    {
        /// <summary>
        /// Asks the user for a text (title, the text shown at first, whether it is a password);
        /// null when the user cancels. The window sets it (Calretec.WinUI.Dialogs.CommandDialogs).
        /// </summary>
        public Func<string, string, bool, Task<string>> AskText { get; set; } = (_, _, _) => Task.FromResult<string>(null);

        /// <summary>Tells the user why a command did nothing (a wrong password, a refused upload).</summary>
        public Action<string> TellUser { get; set; } = uCoreServices.Logger.Logger.Append;

        /// <summary>Lets the user choose a folder (the folder picker over the main window); null when cancelled.</summary>
        public Func<Task<string>> ChooseFolder { get; set; } = () => PickFolder(Owner);

        /// <summary>Hands a document or an address to the system with a verb (null: open; "print").</summary>
        public Action<string, string> ShellOpen { get; set; } = OpenWithShell;

        /// <summary>Opens the system's share panel for the files.</summary>
        public Action<List<string>> ShareFiles { get; set; } = _ => { };

        /// <summary>Makes a picture the desktop wallpaper, filling the screen (true) or fitted in it.</summary>
        public Action<string, bool> SetWallpaper { get; set; } = Calretec.Platform.Win.Wallpaper.Set;

        /// <summary>
        /// The library tree, asked to show the library again after a command adds, merges, protects
        /// or restores albums, folders or events, or opens a safe, and after an import (the window sets it).
        /// </summary>
        public uCoreServices.TreeView.ILibraryNavigation Tree { get; set; }

        /// <summary>The keywords panel is in its edit mode (its switch says so); else it searches.</summary>
        private bool keywordsEditing;

        /// <summary>The keywords clicked in search mode (Shift adds to them).</summary>
        private readonly List<string> searchKeywords = new List<string>();

        private void SubscribeCommands(Messages bus)
        {
            Add(bus.Observe<ToolbarThumbnailLayout>(), e => uCoreServices.Settings.ProjectSettings.ThumbViewer.LayoutMode = e.layout);
            Add(bus.Observe<PlacesElementSelected>(), _ => Run(() => ChangePlace(SelectedFiles())));
            Add(bus.Observe<InfoPanelKeywordChange>(), e => Run(() => ChangeKeyword(e.keyword)));
            Add(bus.Observe<KeywordSwitchToEdit>(), _ => this.keywordsEditing = true);
            Add(bus.Observe<KeywordSwitchToSearch>(), _ => this.keywordsEditing = false);
            Add(bus.Observe<KeywordClick>(), e => OnKeywordClick(e.info?.Keyword, e.append));
            Add(bus.Observe<ToolbarAddNewItem>(), _ => Run(AddNewItem));
            // The panels and the settings follow the toolbar's toggles; after a keyword edit (handled
            // above) the panels show the pictures again.
            Add(bus.Observe<ToolbarToggleInfopanel>(), e => uCoreServices.Settings.ProjectSettings.MainWindow.InfoPanel = e.visible);
            Add(bus.Observe<ToolbarToggleKeywords>(), e => uCoreServices.Settings.ProjectSettings.MainWindow.KeywordsPanel = e.visible);
            Add(bus.Observe<ToolbarToggleFilmstrip>(), e => uCoreServices.Settings.ProjectSettings.ThumbViewer.Stripe_Visibility = e.visible);
            Add(bus.Observe<InfoPanelKeywordAdd>().Select(_ => 0).Merge(bus.Observe<KeywordAddKeywords>().Select(_ => 0)).Merge(bus.Observe<InfoPanelKeywordDelete>().Select(_ => 0)),
                _ => SelectionChanged());
        }

        /// <summary>
        /// The menu actions (MenuExecuteAction): the safes, the selection and the date; an action
        /// named after a toolbar command (a ContextItem) is that command. The import, settings,
        /// library and store actions have their own consumer; other names are ignored.
        /// </summary>
        private void OnMenuAction(string action)
        {
            switch (action)
            {
                case "AddSafe":
                    Run(AddAndShowSafe);
                    break;
                case "OpenSafe":
                    Run(OpenSafe);
                    break;
                case "SelectAll":
                    DataContext.Instance.SetSelection(DataContext.Instance.Thumbnails.Where(t => t.IsVisible));
                    break;
                case "SelectNone":
                    DataContext.Instance.SetSelection(null);
                    break;
                case "ChangeDate":
                    Run(ChangeDate);
                    break;
                default:
                    if (action != null && Enum.IsDefined(typeof(ContextItem), action))
                    {
                        Messages.Instance.Publish(new ToolbarClickHandler(Enum.Parse<ContextItem>(action)));
                    }
                    break;
            }
        }

        private void OnCommand(ContextItem item, List<PictureFile> files, object current)
        {
            List<string> paths = files.Select(f => f.GetFullFilePath()).Where(p => !string.IsNullOrEmpty(p)).ToList();
            switch (item)
            {
                case ContextItem.SubMergeEvents:
                    Merge(SelectedObjects<Event>(), (target, sources) => new Event_Merge(target, sources));
                    break;
                case ContextItem.SubMergeAlbums:
                    Merge(SelectedObjects<Album>(), (target, sources) => new Album_Merge(target, sources));
                    break;
                case ContextItem.SubProtect:
                    Run(Protect);
                    break;
                case ContextItem.SubUnprotect:
                    Unprotect();
                    break;
                case ContextItem.SubGeoTagImages:
                    Run(() => ChangePlace(files));
                    break;
                case ContextItem.SubEmail:
                case ContextItem.SendByEmail:
                    if (paths.Count > 0)
                    {
                        // The mail client gets a new message naming the photos (mailto carries no attachment).
                        ShellOpen(MailTo(string.Join(", ", paths.Select(Path.GetFileName)), string.Join("\r\n", paths)), null);
                    }
                    break;
                case ContextItem.ReportProblem:
                    ShellOpen(MailTo(ResourceStrings.Menu.Report_a_problem, string.Join("\r\n",
                        "Photolife " + typeof(LibraryConsumers).Assembly.GetName().Version, Environment.OSVersion.ToString(),
                        uCoreServices.Logger.Logger.Instance.Filename)), null);
                    break;
                case ContextItem.SubPrint:
                case ContextItem.Print:
                    paths.ForEach(p => ShellOpen(p, "print"));
                    break;
                case ContextItem.Export:
                    Run(() => Export(paths));
                    break;
                case ContextItem.SubShare:
                    if (paths.Count > 0)
                    {
                        ShareFiles(paths);
                    }
                    break;
                case ContextItem.SubSetAsWallpaper:
                case ContextItem.WallpaperFillIn:
                case ContextItem.WallpaperFillOut:
                    if (paths.Count > 0)
                    {
                        SetWallpaper(paths[0], item != ContextItem.WallpaperFillOut);
                    }
                    break;
                case ContextItem.SubFlickr:
                case ContextItem.SubGoogle:
                case ContextItem.Flickr:
                case ContextItem.Google:
                    SendToWebAlbum(item, files, null);
                    break;
                case ContextItem.SubFlickrSync:
                case ContextItem.SubGoogleSync:
                    if (current is WebAlbum album)
                    {
                        SendToWebAlbum(item, DB.DBInstance.Executor.PictureFileParent_GetPictures(album), album);
                    }
                    break;
            }
        }

        /// <summary>Runs a command that asks the user; what goes wrong after a question is logged like the others.</summary>
        private static async void Run(Func<Task> job)
        {
            try
            {
                await job();
            }
            catch (Exception ex)
            {
                uCoreServices.Logger.Logger.Append("Command: " + ex);
            }
        }

        private void Merge<T>(List<T> selected, Func<T, List<T>, BaseCommand> merge)
        {
            if (selected.Count > 1)
            {
                this.exec(merge(selected[0], selected.Skip(1).ToList()));
                TreeChanged();
                DataContext.Instance.Refresh();
            }
        }

        /// <summary>Asks a name and a password and adds a safe (open until it is closed); null when cancelled.</summary>
        private async Task<Safe> AddSafe()
        {
            string name = await AskText(ResourceStrings.Protected.Safe_name, string.Empty, false);
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            string password = await AskText(ResourceStrings.Protected.Password, null, true);
            if (string.IsNullOrEmpty(password))
            {
                return null;
            }
            this.exec(new Safe_Add(name.Trim(), password));
            return DB.DBInstance.Executor.Safes.LastOrDefault(s => s.Name == name.Trim());
        }

        private async Task AddAndShowSafe()
        {
            if (await AddSafe() != null)
            {
                ShowSafes();
            }
        }

        /// <summary>Asks a password: the safes it belongs to open; a wrong one opens none and the user is told.</summary>
        private async Task OpenSafe()
        {
            string password = await AskText(ResourceStrings.Protected.Open_safe, null, true);
            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            List<Safe> closed = DB.DBInstance.Executor.Safes.Where(s => !s.IsOpened()).ToList();
            this.exec(new Safe_OpenSafeByPassword(password));
            if (!closed.Any(s => s.IsOpened()))
            {
                TellUser(ResourceStrings.Protected.Wrong_password);
                return;
            }
            ShowSafes();
        }

        /// <summary>The safes page (the tree's Protected section) shows the safes, the open ones with what they hold.</summary>
        private void ShowSafes()
        {
            TreeChanged();
            if (DataContext.Instance.CurrentState?.SelectedObject is Calretec.Models.Node_Protected)
            {
                DataContext.Instance.Refresh();
            }
            else
            {
                DataContext.Instance.Navigate(LibraryTree.Protected);
            }
        }

        /// <summary>Puts the selected items into the safe shown, else the first open one, else a new one.</summary>
        private async Task Protect()
        {
            List<DbPhysical> items = SelectedObjects<DbPhysical>();
            if (items.Count == 0)
            {
                return;
            }
            Safe safe = DataContext.Instance.CurrentState?.SelectedObject as Safe
                ?? DB.DBInstance.Executor.Safe_GetAllOpen().FirstOrDefault()
                ?? await AddSafe();
            if (safe != null)
            {
                this.exec(new Safe_AddItems(safe, items));
                TreeChanged();
                DataContext.Instance.Refresh();
            }
        }

        /// <summary>Takes the selected items out of the open safes holding them.</summary>
        private void Unprotect()
        {
            List<DbPhysical> items = SelectedObjects<DbPhysical>();
            foreach (Safe safe in DB.DBInstance.Executor.Safe_GetAllOpen().ToList())
            {
                List<DbPhysical> held = DB.DBInstance.Executor.Safe_GetSafedObjects(safe).Intersect(items).ToList();
                if (held.Count > 0)
                {
                    this.exec(new Safe_RemoveItems(safe, held));
                }
            }
            TreeChanged();
            DataContext.Instance.Refresh();
        }

        /// <summary>
        /// Asks the place of the pictures as text ("Sublocation, City, State, Country", shown with
        /// the first picture's place); an empty text takes their place away.
        /// </summary>
        private async Task ChangePlace(List<PictureFile> files)
        {
            if (files.Count == 0)
            {
                return;
            }
            string text = await AskText(ResourceStrings.Places.Add_a_Location, files[0].MetaDataArray.IPTC?.ToString() ?? string.Empty, false);
            if (text != null)
            {
                this.exec(new PictureFile_SetPlace(files, MetaData_IPTC.Parse(text)));
                SelectionChanged();
            }
        }

        /// <summary>Asks the date taken of the selected pictures (shown with the first one's).</summary>
        private async Task ChangeDate()
        {
            List<PictureFile> files = SelectedFiles();
            if (files.Count == 0)
            {
                return;
            }
            string text = await AskText(ResourceStrings.InfoPanel.Date_taken, files[0].MetaDataArray.EXIF_TimeDigitized.ToString("g"), false);
            if (DateTime.TryParse(text, out DateTime date))
            {
                files.ForEach(f => this.exec(new PictureFile_SetCreationTime(f, date)));
                DataContext.Instance.Refresh();
            }
        }

        /// <summary>Asks the new text of a keyword and puts it in its place on the selected pictures.</summary>
        private async Task ChangeKeyword(string keyword)
        {
            List<PictureFile> files = SelectedFiles().Where(f => f.MetaDataArray.IPTC_Keywords?.Contains(keyword) == true).ToList();
            if (files.Count == 0)
            {
                return;
            }
            string text = await AskText(string.Format(ResourceStrings.Keyword.ContextMenu_ChangeKeyword, keyword), keyword, false);
            if (!string.IsNullOrWhiteSpace(text) && text != keyword)
            {
                files.ForEach(f => this.exec(new ReplaceKeywordsInPictureFile(f, keyword, text.Trim())));
                SelectionChanged();
            }
        }

        /// <summary>
        /// A keyword chip clicked. In search mode the photos with the keyword are shown (Shift: with
        /// the keywords clicked before as well); in edit mode the keyword is added to the selected
        /// photos (their other keywords stay; the chip's menu deletes one).
        /// </summary>
        private void OnKeywordClick(string keyword, bool append)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                return;
            }
            if (!this.keywordsEditing)
            {
                if (!append)
                {
                    this.searchKeywords.Clear();
                }
                this.searchKeywords.Add(keyword);
                DataContext.Instance.Navigate(DB.DBInstance.Executor.Keywords_GetPictureFileByWords_And(this.searchKeywords.Distinct().ToList(), new List<string>()));
                return;
            }
            foreach (PictureFile file in SelectedFiles())
            {
                this.exec(new AddKeywordsToPictureFile(file, keyword));
            }
            SelectionChanged();
        }

        /// <summary>
        /// The Add button: a safe among the safes, else a new album holding the selected photos
        /// (named by the user), which is then shown.
        /// </summary>
        private async Task AddNewItem()
        {
            if (DataContext.Instance.CurrentState?.SelectedObject is Calretec.Models.Node_Protected)
            {
                await AddAndShowSafe();
                return;
            }
            List<PictureFile> files = SelectedFiles();
            string name = await AskText(ResourceStrings.Tooltips.Add_new_item_to_the_Library, string.Empty, false);
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }
            DB db = DB.DBInstance;
            Album album = db.ExecCommand(new Album_CreateNewInFolder(db.Executor.RootFolder, name.Trim()));
            if (album != null && files.Count > 0)
            {
                this.exec(new PictureFileParent_AddPictureFiles(album, files));
            }
            TreeChanged();
            DataContext.Instance.Navigate(album);
        }

        /// <summary>Copies the photos into a folder the user chooses; a name already there gets a number.</summary>
        private async Task Export(List<string> paths)
        {
            if (paths.Count == 0 || await ChooseFolder() is not string folder)
            {
                return;
            }
            await Task.Run(() =>
            {
                foreach (string path in paths.Where(File.Exists))
                {
                    string name = Path.GetFileNameWithoutExtension(path), extension = Path.GetExtension(path);
                    string target = Path.Combine(folder, name + extension);
                    for (int n = 2; File.Exists(target); n++)
                    {
                        target = Path.Combine(folder, name + " (" + n + ")" + extension);
                    }
                    File.Copy(path, target);
                }
            });
        }

        /// <summary>The web album services are outside hosts: their stand-in refuses, and the user is told why.</summary>
        private void SendToWebAlbum(ContextItem service, List<PictureFile> files, WebAlbum album)
        {
            if (files.Count > 0 && !WebAlbumService.Send(service, files, album, out string error))
            {
                TellUser(error);
            }
        }

        /// <summary>The tree shows the library again (its albums, folders, events or safes changed).</summary>
        private void TreeChanged() => Tree?.RefreshDataSource();

        /// <summary>The info and keywords panels show the selection again (its pictures changed).</summary>
        private static void SelectionChanged()
        {
            if (DataContext.Instance.CurrentState != null)
            {
                Messages.Instance.Publish(new ContextSelectionChanged(DataContext.Instance.CurrentState));
            }
        }

        private static string MailTo(string subject, string body) =>
            "mailto:?subject=" + Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(body ?? string.Empty);

        private static void OpenWithShell(string target, string verb)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(target) { UseShellExecute = true, Verb = verb ?? string.Empty });
            }
            catch (Exception ex) when (ex is Win32Exception || ex is InvalidOperationException)
            {
                uCoreServices.Logger.Logger.Append("Shell " + verb + " " + target + ": " + ex.Message);
            }
        }
    }
}
