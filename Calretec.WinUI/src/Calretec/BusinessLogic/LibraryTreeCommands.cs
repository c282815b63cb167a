using Calretec.BusinessLogic.Import;
using Calretec.WinUI.ViewModels;
using uCoreServices;
using uCoreServices.FAL;
using uCoreServices.Interfaces;
using uCoreServices.TreeView;
using uPhoto.Controls;
using uStorage;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.Albums;

namespace Calretec.BusinessLogic
{
    /// <summary>
    /// The library commands behind the tree: its menus (by the tag of the chosen item), the
    /// drops on it, the inline rename and the delete of a row.
    /// </summary>
    public static class LibraryTreeCommands
    {
        /// <summary>Shows the conditions of a smart album to edit (the tree's dialog; its OK saves them).</summary>
        public static Action<SmartAlbumEditorViewModel> EditSmartAlbum;

        /// <summary>
        /// Runs a menu action on the row it was chosen for (the new items go into that folder,
        /// else into "My albums"); gives the album or folder it created, to be renamed in place.
        /// </summary>
        public static ITreeNode Run(string action, ITreeNode node)
        {
            DB db = DB.DBInstance;
            Folder folder = node as Folder ?? db.Executor.RootFolder;
            switch (action)
            {
                case "New_album":
                    return db.ExecCommand(new Album_CreateNewInFolder(folder, ResourceStrings.Tree.New_album));
                case "New_folder":
                    return db.ExecCommand(new Folder_CreateNewInFolder(folder, ResourceStrings.Tree.New_folder));
                case "New_smart_album":
                    return IntoFolder(db, folder, db.ExecCommand(new SmartAlbum_CreateDefault(ResourceStrings.Tree.New_smart_album)));
                case "New_live_album":
                    return IntoFolder(db, folder, db.ExecCommand(new LiveAlbum_CreateNew(ResourceStrings.Tree.New_live_album)));
                case "Add_photos":
                    Drop(Drag.Photos, DataContext.Instance.Selection.Select(t => t.DBObject).ToList(), node);
                    break;
                case "Edit_smart_album":
                    EditSmartAlbum?.Invoke(new SmartAlbumEditorViewModel((SmartAlbum)node));
                    break;
                case "Refresh_album":
                    if (node is LiveAlbum live)
                    {
                        db.ExecCommand(new LiveAlbum_SetLastUpdateIncrease(live, 0));
                        DataContext.Instance.Refresh();
                    }
                    break;
                case "Open_in_Explorer":
                    Calretec.Platform.Process.StartShell(PathOf(node));
                    break;
                case "Import_folder":
                    if (PathOf(node) is string path)
                    {
                        Messages.Instance.Publish(new ImportRequestRegular(new ImportRequest { ElementsInDirectory = { new DirectoryInfoExt(path) } }));
                    }
                    break;
            }
            return null;
        }

        /// <summary>A drop on the tree: photos into an album or into a new one, a folder into another.</summary>
        public static ITreeNode Drop(Drag operation, object dragged, ITreeNode target)
        {
            DB db = DB.DBInstance;
            List<PictureFile> files = (dragged as IEnumerable<IThumbObject>)?.OfType<PictureFile>().ToList() ?? new List<PictureFile>();
            switch (operation)
            {
                case Drag.Photos when target is PictureFileParent album && files.Count > 0:
                    db.ExecCommand(new PictureFileParent_AddPictureFiles(album, files));
                    return target;
                case Drag.CreateAndAdd when files.Count > 0:
                    Album created = db.ExecCommand(new Album_CreateNewInFolder(db.Executor.RootFolder, ResourceStrings.Tree.New_album));
                    db.ExecCommand(new PictureFileParent_AddPictureFiles(created, files));
                    return created;
                case Drag.Folders when dragged is Folder child && target is Folder parent:
                    db.ExecCommand(new Folder_MoveToFolder(child, parent));
                    return child;
            }
            return null;
        }

        /// <summary>Renames an album or a folder of the albums; a blank name is refused.</summary>
        public static (bool success, string error) Rename(ITreeNode node, string name)
        {
            if (node is not DbPhysical item || string.IsNullOrWhiteSpace(name))
            {
                return (false, null);
            }
            DB.DBInstance.ExecCommand(new DbPhysical_SetName(item, name.Trim()));
            return (true, null);
        }

        /// <summary>An album or folder goes to the trash; a folder on disk leaves the library (the files stay).</summary>
        public static void Delete(ITreeNode node)
        {
            DB db = DB.DBInstance;
            if (node is VirtualFolderNode folder && PathOf(folder) is string path)
            {
                db.ExecCommand(new RemoveFirstPathCommand(path, folder));
            }
            else if (node is DbPhysical item && !ReferenceEquals(item, db.Executor.RootFolder))
            {
                db.ExecCommand(new DbPhysical_MoveToTrash(item));
            }
        }

        private static ITreeNode IntoFolder(DB db, Folder folder, AlbumBase album)
        {
            if (album != null && !ReferenceEquals(folder, db.Executor.RootFolder))
            {
                db.ExecCommand(new AlbumBase_MoveToFolder(folder, album));
            }
            return album as ITreeNode;
        }

        /// <summary>The path of a folder on disk (a path, or the stored path at its end).</summary>
        private static string PathOf(ITreeNode node)
        {
            return (node as VirtualFolderNode)?.Object switch
            {
                FirstPath firstPath => firstPath.Path,
                string path => path,
                _ => null,
            };
        }
    }
}
