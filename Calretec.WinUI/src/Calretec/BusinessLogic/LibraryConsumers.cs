/*
 * Turns the messages that pages, menus and the toolbar publish on the Messages bus into library
 * commands or navigation calls on DataContext.Instance. The constructor subscribes every handler
 * through Add, which collects the subscriptions so Dispose ends them all and logs a failing
 * handler instead of letting its exception escape. Handlers read the current selection from
 * DataContext.Instance.Selection when the message arrives, not when they subscribe. The
 * constructor also installs LibraryItems.For as the navigation's item loader if none is set, and
 * calls the partial Subscribe methods after its own handlers are registered.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using uCoreServices;
using uCoreServices.FAL;
using uPhoto.Controls;
using uStorage;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.Albums;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The consumers of the messages that pages, menus and the toolbar publish: each does its
    /// job on the library through its commands, or moves the navigation.
    /// </summary>
    public sealed partial class LibraryConsumers : IDisposable
    {
        /// <summary>
        /// Every subscription made through Add goes here, so one Dispose call stops all handlers
        /// together.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>Runs a library command (the library's executor by default).</summary>
        private readonly Action<BaseCommand> exec;

        public LibraryConsumers(Action<BaseCommand> exec = null)
        {
            // The lambda reads DB.DBInstance each time a command runs, not once when the consumers
            // are built.
            this.exec = exec ?? (c => DB.DBInstance.ExecCommand(c));
            // The navigation shows what the library holds for each object.
            DataContext.Instance.LoadItems ??= LibraryItems.For;
            Messages bus = Messages.Instance;
            Add(bus.Observe<ToolbarClickHandler>(), e => OnToolbar(e.item));
            // Caption and description share one command: each message fills its own value and
            // passes null for the other.
            Add(bus.Observe<InfoPanelSetCaption>(), e => this.exec(new PictureFile_CaptionDescription(FilesOf(e.model), e.caption, null)));
            Add(bus.Observe<InfoPanelSetDescription>(), e => this.exec(new PictureFile_CaptionDescription(FilesOf(e.model), null, e.description)));
            // Unlike the caption, the rating runs one command per file.
            Add(bus.Observe<InfoPanelSetRating>(), e => FilesOf(e.model).ForEach(f => this.exec(new PictureFile_SetRating(f, e.rating))));
            Add(bus.Observe<InfoPanelKeywordAdd>(), e => AddKeywords(e.keyword));
            Add(bus.Observe<KeywordAddKeywords>(), e => AddKeywords(e.text));
            // The keyword is removed from each selected file with one command per file.
            Add(bus.Observe<InfoPanelKeywordDelete>(), e => SelectedFiles().ForEach(f => this.exec(new RemoveKeywordsInPictureFile(f, e.keyword))));
            Add(bus.Observe<NavigationToNode>(), e => DataContext.Instance.Navigate(e.node));
            // With no current state, null is passed as the object to go back from.
            Add(bus.Observe<NavigationGoBack>(), e => DataContext.Instance.NavigationBackExec(DataContext.Instance.CurrentState?.SelectedObject));
            // A tapped message without a thumbnail passes null.
            Add(bus.Observe<FilmstripImageTapped>(), e => DataContext.Instance.NavigateInList(e.thumb?.DBObject));
            Add(bus.Observe<MapShowPhotosCluster>(), e => DataContext.Instance.Navigate(e.files));
            Add(bus.Observe<MenuExecuteAction>(), e => OnMenuAction(e.action));
            SubscribeCommands(bus);
            SubscribeImport(bus);
            SubscribeNavigation(bus);
        }

        /// <summary>The import requests (the import part of the consumers).</summary>
        partial void SubscribeImport(Messages bus);

        /// <summary>The tabs and the search (the navigation part of the consumers).</summary>
        partial void SubscribeNavigation(Messages bus);

        public void Dispose() => this.subscriptions.Dispose();

        /// <summary>
        /// The try/catch sits inside the subscriber, so an exception thrown by a handler is logged
        /// and goes no further.
        /// </summary>
        private void Add<T>(IObservable<T> source, Action<T> handler)
        {
            this.subscriptions.Add(source.Subscribe(m =>
            {
                try
                {
                    handler(m);
                }
                catch (Exception ex)
                {
                    // The log line starts with the message type, e.g. "InfoPanelSetRating: "
                    // followed by the exception text.
                    uCoreServices.Logger.Logger.Append(typeof(T).Name + ": " + ex);
                }
            }));
        }

        /// <summary>
        /// The selection and the current object are read once, before the switch, and items with no
        /// case here go to OnCommand with those same values.
        /// </summary>
        private void OnToolbar(ContextItem item)
        {
            List<PictureFile> files = SelectedFiles();
            object current = DataContext.Instance.CurrentState?.SelectedObject;
            switch (item)
            {
                case ContextItem.SubSetFlag:
                case ContextItem.SubFlagDrop:
                    // One command covers all files: true for SubSetFlag and false for SubFlagDrop.
                    this.exec(new PictureFile_SetTaggedMultiple(files, item == ContextItem.SubSetFlag));
                    break;
                case ContextItem.SubSetFavorite:
                case ContextItem.SubFavoriteDrop:
                    this.exec(new PictureFile_SetFavoritedMultiple(files, item == ContextItem.SubSetFavorite));
                    break;
                case ContextItem.SubMoveToTrash:
                    MoveToTrash(files, current);
                    break;
                case ContextItem.SubTrashBinRestore:
                    this.exec(new Trash_RestoreMultipleObject(SelectedObjects<TrashObject>()));
                    // A restore tells the tree it changed and then refreshes; the bulk delete
                    // below only refreshes.
                    TreeChanged();
                    DataContext.Instance.Refresh();
                    break;
                case ContextItem.SubTrashBin:
                    this.exec(new Trash_BulkDelete(SelectedObjects<TrashObject>()));
                    DataContext.Instance.Refresh();
                    break;
                case ContextItem.SubMakeKey:
                    // A cover is set only while an album is shown and at least one file is
                    // selected; the first selected file becomes the cover.
                    if (current is AlbumBase album && files.Count > 0)
                    {
                        this.exec(new PictureFileParent_SetCover(album, files[0]));
                    }
                    break;
                case ContextItem.SubOpenInExplorer:
                    if (files.Count > 0)
                    {
                        // "/select," opens the file's folder with that file marked, and the quotes
                        // keep a path with spaces as one argument.
                        Calretec.Platform.Process.StartShell("explorer.exe", "/select,\"" + files[0].GetFullFilePath() + "\"");
                    }
                    break;
                case ContextItem.RotateClockwise:
                case ContextItem.RotateCounterclockwise:
                    // Rotation names a counter-clockwise turn: a clockwise quarter is Rotate270.
                    Rotate(files, item == ContextItem.RotateClockwise ? GraphicProcessor.Rotation.Rotate270 : GraphicProcessor.Rotation.Rotate90);
                    break;
                case ContextItem.FlipHorizontal:
                    Rotate(files, GraphicProcessor.Rotation.FlipHorizontal);
                    break;
                case ContextItem.SubSelectBack:
                case ContextItem.SubSelectForw:
                    // Forward steps +1 and back steps -1 through the shown items.
                    DataContext.Instance.NavigateSibling(item == ContextItem.SubSelectForw ? 1 : -1);
                    break;
                case ContextItem.SubEditExternal:
                    // Each configured application path is turned into a descriptor, paths that
                    // give none (null) are dropped, and the list is published for the edit menu.
                    Messages.Instance.Publish(new ToolbarShowEditMenu(uCoreServices.Settings.ProjectSettings.ApplicationsToEdit.ApplicationPaths
                        .Select(Calretec.Platform.Win.FileAssociations.GetApplicationDescriptor)
                        .Where(d => d != null)
                        .Select(d => new AppHandler { Name = d.AppName, Path = d.AppPath })
                        .ToList()));
                    break;
                case ContextItem.SubEdit:
                    if (files.Count > 0)
                    {
                        // Only the first selected file is opened.
                        StartEditor(files[0].GetFullFilePath());
                    }
                    break;
                default:
                    OnCommand(item, files, current);
                    break;
            }
        }

        /// <summary>Turns the files on disk, then has the library read them again (thumbnail and metadata).</summary>
        private void Rotate(List<PictureFile> files, GraphicProcessor.Rotation rotation)
        {
            // The file is turned on disk first and read afterwards, so the new thumbnail and
            // metadata show the turned image; when ReadForLibrary gives null, the library entry is
            // left as it was.
            foreach (PictureFile file in files)
            {
                string path = file.GetFullFilePath();
                var rotate = new GraphicProcessor.GraphicCmd_RotateFile { Input = new GraphicProcessor.GraphicCmd_RotateFile.InputParams { FilePath = path, RotationDirection = rotation } };
                GraphicProcessor.Commands.CommandBase.RunCommand(rotate);
                var info = new FileInfoExt(path);
                uCoreServices.BusinessLogic.FileImportResult import = Import.Job_Import.ReadForLibrary(info);
                if (import != null)
                {
                    this.exec(new PictureFile_RecreateThumbAndMetadata(file, info, import));
                }
            }
        }

        /// <summary>
        /// Starts the editor program (beside this one) on a photo; it returns to this program
        /// when the edit is done ("-editandreturn" and the path of this program).
        /// </summary>
        public static void StartEditor(string file)
        {
            // The editor is looked for in this program's base directory.
            string editor = Path.Combine(AppContext.BaseDirectory, "Engine.exe");
            // When the process path is unknown, an empty argument is passed in its place.
            string self = Environment.ProcessPath ?? string.Empty;
            // With UseShellExecute off, each ArgumentList entry reaches the editor as one
            // argument, even a path that contains spaces.
            var info = new ProcessStartInfo(editor) { UseShellExecute = false };
            info.ArgumentList.Add("-editandreturn");
            info.ArgumentList.Add(self);
            info.ArgumentList.Add(file);
            // The editor is started without waiting for it to exit.
            System.Diagnostics.Process.Start(info);
        }

        private void AddKeywords(string text)
        {
            // Commas and semicolons separate keywords, blanks are trimmed and empty entries
            // dropped: "sky, sea;; beach " gives sky, sea and beach; null text gives no words and
            // so no commands.
            List<string> words = (text ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            foreach (PictureFile file in SelectedFiles())
            {
                foreach (string word in words)
                {
                    // One command per file and word: 3 selected files and 2 words run 6 commands.
                    this.exec(new AddKeywordsToPictureFile(file, word));
                }
            }
        }

        private static List<PictureFile> SelectedFiles() => SelectedObjects<PictureFile>();

        /// <summary>
        /// Selected items whose DBObject is not a T are skipped, so a mixed selection gives only
        /// the matching objects.
        /// </summary>
        private static List<T> SelectedObjects<T>() => DataContext.Instance.Selection.Select(t => t.DBObject).OfType<T>().ToList();

        /// <summary>The files an info-panel edit is for: the panel's object, else the selection.</summary>
        private static List<PictureFile> FilesOf(object model)
        {
            // The first matching case wins: a single PictureFile gives a list of that file, an
            // enumerable of reference objects gives only its PictureFiles, and anything else, null
            // included, falls back to the current selection.
            return model switch
            {
                PictureFile file => new List<PictureFile> { file },
                IEnumerable<object> items => items.OfType<PictureFile>().ToList(),
                _ => SelectedFiles(),
            };
        }
    }
}
