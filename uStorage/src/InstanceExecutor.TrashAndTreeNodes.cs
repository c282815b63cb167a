/*
 * Manages the library's trash and its tree views: putting trashed objects back, pruning stale
 * trash records, deleting folders recursively, and building tree nodes, badge counts and a virtual
 * tree of disk folders. Every trash read goes through Trash_GetAllTrashObjects, which also deletes
 * trash records whose target is gone. As a result, GetDelObjects, GetDeletedItem and
 * FindFolderOrParentOrRoot can all change _library.Records. Restores group pictures by parent,
 * rebuild parents whose records are missing, then remove the trash records and call ResetCache.
 * Folder children for tree nodes come from Folder_GetContentSorted, and virtual folders are merged
 * from GetActualFirstPaths into foldersNode and then sorted by name.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using uCoreServices;
using uCoreServices.Interfaces;
using uCoreServices.Logger;
using uCoreServices.TreeView;
using uStorage.Data;
using uStorage.Data.Albums;
using static uStorage.Data.DbBase;


#pragma warning disable SYSLIB0011
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CS0168

namespace uStorage
{
    public partial class InstanceExecutor
    {
        /// <summary>
        /// Deletes a folder depth first. Its albums go first, then each subfolder through a
        /// recursive call, and only then the folder's own record. So in a chain Root &gt; A &gt; B,
        /// B's albums and record go before A's record.
        /// </summary>
        internal void RemoveFolderFromDB(uStorage.Data.Folder folder)
        {
            // Albums and subfolders are collected with ToList before removal, because removing
            // them changes _library.Links while it is being enumerated.
            // The folder is the B side of both link kinds; its albums and subfolders are the A
            // side.
            foreach (uStorage.Data.Albums.AlbumBase a in
                _library.Links.OfType<Link_Album_To_Folder>().
                Where(a => a.B == folder.ObjID).
                Select(a => (uStorage.Data.Albums.AlbumBase)Obj(a.A)).ToList())
            {
                // Album removal is delegated, so any album-specific cleanup in RemoveAlbumFromDB
                // runs before the containing folder disappears.
                RemoveAlbumFromDB(a);
            }
            foreach (uStorage.Data.Folder a in
                _library.Links.OfType<Link_FolderA_Inside_FolderB>().
                Where(a => a.B == folder.ObjID).
                Select(a => (uStorage.Data.Folder)Obj(a.A)).ToList())
            {
                // The recursion ends at folders that have no Link_FolderA_Inside_FolderB entry
                // pointing at them as B.
                RemoveFolderFromDB(a);
            }
            // Only the folder's record is removed here; the loops above handle what it contains.
            _library.Records.Remove(folder.ID);
        }
        /// <summary>
        /// Takes one trash entry and puts the deleted object back, choosing the action by its
        /// runtime type. The first matching type test wins, so a class that passes more than one
        /// test follows the earlier branch. Afterwards the trash record is removed and caches are
        /// reset.
        /// </summary>
        internal void RemoveTrashObjectFromDB(TrashObject trashObject)
        {
            // The deleted object is looked up by id. The trash entry itself only stores ids, for
            // the object and for its former parent.
            var deleted = Obj(trashObject.DeletedObjectID);
            if (deleted is PictureFile)
            {
                // Pictures use the batch restore path, so they get the same parent grouping and
                // missing-parent rebuilding as a multi-item restore.
                try
                {
                    RestoreTrashObjectFromDB(new List<TrashObject>() { trashObject });
                }
                catch (Exception ex)
                {
                    // The failure is logged with the full exception text and then rethrown
                    // unchanged, so callers still see the error.
                    Logger.Append("RemoveTrashObjectFromDB=" + ex.ToString());
                    throw;
                }
            }
            else if (deleted is Event)
            {
                // The event is re-added to the EventSet recorded as its parent; the "as" casts
                // pass null on a type mismatch instead of throwing.
                linkManager.AddToSet(deleted as Event, Obj(trashObject.Parent) as EventSet);
                RemoveFromStorage_ObjCollection_DbSet((Event)deleted);
            }
            else if (deleted is Folder)
            {
                // A folder goes back into its former parent. If that parent is itself still in the
                // trash, it goes to RootFolder instead, so it does not end up inside trashed
                // content.
                linkManager.MoveToFolder((Folder)deleted, FindFolderOrParentOrRoot((Folder)Obj(trashObject.Parent)));
                RemoveFromStorage_ObjCollection_DbSet((Folder)deleted);
            }
            else if (deleted is PictureFileParent)
            {
                // WebAlbum instances skip the folder move but are still removed from storage by
                // the next call.
                if (!(deleted is WebAlbum))
                    linkManager.MoveToFolder((AlbumBase)deleted, FindFolderOrParentOrRoot(Obj(trashObject.Parent) as Folder));

                // Storage removal follows the move, so the link to the folder exists before the
                // collection entry is dropped.
                RemoveFromStorage_ObjCollection_DbSet((PictureFileParent)deleted);
            }
            else if (deleted is SmartAlbum)
                linkManager.MoveToFolder((AlbumBase)deleted, FindFolderOrParentOrRoot(Obj(trashObject.Parent) as Folder));


            // Runs for every type, including objects matching none of the branches, which
            // therefore only lose their trash record.
            _library.Records.Remove(trashObject.ID);
            // Cached counts and collections are invalidated because trash contents and parent
            // memberships have changed.
            ResetCache();
        }
        /// <summary>
        /// Restores pictures whose parent still exists. Pictures are grouped by parent so each
        /// parent gets one AddToParent call with its full list. For example, three entries whose
        /// parents are E1, E1 and E2 lead to two calls: E1 with two pictures and E2 with one.
        /// </summary>
        private void RestoreProcessByEvent(List<TrashObject> OfDeletedItem)
        {
            Dictionary<PictureFileParent, List<PictureFile>> dr
                = new Dictionary<PictureFileParent, List<PictureFile>>();
            foreach (TrashObject t in OfDeletedItem)
            {
                // Obj(t.Parent) is resolved again for each lookup, so the dictionary key depends
                // on Obj returning the same instance for the same id.
                if (!dr.ContainsKey((PictureFileParent)Obj(t.Parent)))
                    dr.Add((PictureFileParent)Obj(t.Parent), new List<PictureFile>());

                dr[(PictureFileParent)Obj(t.Parent)].Add((PictureFile)Obj(t.DeletedObjectID));
            }
            foreach (PictureFileParent e in dr.Keys)
                linkManager.AddToParent(dr[e], e);
        }
        /// <summary>
        /// Batch restore of trashed pictures. Entries are split by whether the parent's record
        /// still exists. Those with a live parent go straight back; the rest are grouped by their
        /// old parent object, which gets rebuilt as a new Event or Album. Finally every passed
        /// entry is removed from storage.
        /// </summary>
        internal void RestoreTrashObjectFromDB(List<TrashObject> OfDeletedItem)
        {
            var restoreByEvent = new List<TrashObject>();
            var restoreByEventParentNotExists = new List<TrashObject>();
            foreach (var t in OfDeletedItem)
            {
                // The check uses Records only, so a parent that Obj can still resolve but that has
                // no record is treated as missing.
                if (_library.Records.ContainsKey(t.Parent))
                    restoreByEvent.Add(t);
                else
                    restoreByEventParentNotExists.Add(t);
            }
            // Pictures with an existing parent are restored first and need no rebuilt container.
            RestoreProcessByEvent(restoreByEvent);
			Dictionary<PictureFileParent, List<PictureFile>> dr = new Dictionary<PictureFileParent, List<PictureFile>>();
            foreach (TrashObject t in restoreByEventParentNotExists)
            {
                // A parent id of 0 means no parent was recorded. A fresh event named
                // untitled_event with an empty description is created and assigned, so the
                // grouping below has a key.
                if (t.Parent == 0)
                {
                    t.Parent = Fabric.ConstructEvent().ObjID;
                    ((Event)Obj(t.Parent)).SetNameInternal(uPhoto.TR.General.untitled_event);
                    ((Event)Obj(t.Parent)).Description = string.Empty;
                    // The log line marks that a placeholder parent had to be made.
                    Logger.Append("-----NO OBJ PARENT-----:::");
                }
                // Grouping by old parent ensures each missing parent is rebuilt once, however many
                // pictures pointed to it.
                if (!dr.ContainsKey((PictureFileParent)Obj(t.Parent)))
                    dr.Add((PictureFileParent)Obj(t.Parent), new List<PictureFile>());

                dr[(PictureFileParent)Obj(t.Parent)].Add((PictureFile)Obj(t.DeletedObjectID));
            }
            foreach (PictureFileParent e in dr.Keys)
            {
                PictureFileParent parent = null;
                // An Event key, including one created above for parent 0, is copied into a new
                // event, which is added to EventsSet.
                if (e is Event @eee)
                {
                    // A copy of the missing parent is built with the same name and extension data.
                    // Only Event and Album parents are rebuilt; for any other type, parent stays
                    // null and the pictures are passed to linkManager.AddToParent with a null parent.
                    var @event = Fabric.ConstructEvent();
                    @event.SetNameInternal(e.Name);
                    // ObjExtendTo_ copies the old parent's extension data onto the new one, so
                    // attached metadata survives the rebuild.
                    this.ObjExtendTo_(@event, e.getObjExtendTo());
                    linkManager.AddToSet(@event, EventsSet);
                    parent = @event;
                }
                else if (e is Album @aaa)
                {
                    // Rebuilt albums are always placed in RootFolder, whatever folder the original
                    // lived in.
                    Album @album = linkManager.CreateAlbumInFolder(e.Name, RootFolder);
                    this.ObjExtendTo_(@album, e.getObjExtendTo());
                    parent = @album;
                }
                foreach (var es in dr[e])
                {
                    // Pictures are added one at a time here, unlike RestoreProcessByEvent, which
                    // passes a whole list per parent.
                    linkManager.AddToParent(es, parent);
                }
                if (parent is Event restoredEvent)
                {
                    // Cover and date thumbnails are recomputed only for rebuilt events, after all
                    // their pictures are back.
                    Thumbnails_EventCoverAndDates(restoredEvent);
                }
            }
            // Deleted objects that are LiveAlbum or SmartAlbum get their filter collections
            // refreshed, once each thanks to Distinct. Only entries with a live parent are
            // checked.
            restoreByEvent.Select(t => Obj(t.DeletedObjectID)).Where(t => t is LiveAlbum || t is SmartAlbum)
                .Distinct().ForEach(t => UpdateLiveSmartFilterCollectionTrashObject(t));
            // Every entry passed in is removed, whichever path restored it.
            OfDeletedItem.ForEach(t => RemoveFromStorage_ObjCollection_DbSet(t));
            ResetCache();
        }
        /// <summary>
        /// Returns RootFolder if the given folder is among the trashed non-picture objects,
        /// otherwise the folder itself. Because GetDelObjects prunes stale trash records, calling
        /// this can change Records.
        /// </summary>
        private uStorage.Data.Folder FindFolderOrParentOrRoot(uStorage.Data.Folder folder)
        {
            if (GetDelObjects().Contains(folder))
                return RootFolder;
            else
                return folder;
        }
        /// <summary>
        /// Returns all current trash entries as thumb objects, after passing each to
        /// AddNotExistedObjectsLinkToTrash.
        /// </summary>
        public IEnumerable<IThumbObject> GetDeletedItem()
        {
            IEnumerable<TrashObject> trash_GetAllTrashObjects = Trash_GetAllTrashObjects();
            trash_GetAllTrashObjects.ForEach(a => AddNotExistedObjectsLinkToTrash(a));
            return trash_GetAllTrashObjects.Cast<IThumbObject>();
        }

        /// <summary>
        /// Projects the trash onto the deleted objects themselves, leaving out pictures. The result
        /// is materialized with ToList, so repeated Contains calls do not re-run the pruning query.
        /// </summary>
        public IEnumerable<IThumbObject> GetDelObjects()
        {
            return Trash_GetAllTrashObjects().Select(a => Obj(a.DeletedObjectID)).Where(a => !(a is PictureFile)).Cast<IThumbObject>().ToList();
        }

        /// <summary>
        /// Collects all TrashObject records and prunes the stale ones. An entry is dropped, from
        /// both the result and _library.Records, when its deleted object is neither a record nor an
        /// indexed picture file.
        /// </summary>
        public IEnumerable<TrashObject> Trash_GetAllTrashObjects()
        {
            // ToList takes a snapshot, so removing records below does not disturb the enumeration
            // of Records.Values.
            var res = _library.Records.Values.OfType<TrashObject>().ToList();
            res.ForEach(a => RemoveNotExistedObjectsLinkToTrash(a));
            // The loop runs over a second copy because res itself is changed inside it.
            foreach (var a in res.ToList())
            {
                if (!Library.Records.ContainsKey(a.DeletedObjectID) && 
                    !Library.Index.PictureFiles.ContainsKey(a.DeletedObjectID))
                {
                    _library.Records.Remove(a.ID);
                    res.Remove(a);
                }
            }
            return res;
        }
        public int Trash_Count()
        {
            // Counts raw TrashObject records without pruning, so it can be higher than the count
            // from Trash_GetAllTrashObjects.
            return _library.Records.Values.OfType<TrashObject>().Count();
        }
        /// <summary>
        /// Maps a tree item to a TreeNodeDB. The type tests run in order and the first match wins,
        /// so more specific album kinds must stay ahead of Album. Album kinds get an empty child
        /// list, folders get their sorted contents, a TreeNodeDB is returned as is, and any other
        /// type gives null.
        /// </summary>
        public TreeNodeDB GetTreeNode(ITreeNode obj)
        {
            // Descriptors supply every field themselves and take precedence over all type-based
            // mappings.
            if (obj is ITreeNodeDescriptor tnd)
                return new TreeNodeDB
                {
                    CollectionType = tnd.GetCollectionType(),
                    Name = tnd.GetName(),
                    NodeKind = tnd.GetNodeKind(),
                    Nodes = tnd.GetNodes(),
                    Object = tnd.GetObject()
                };
            if (obj is LiveAlbum la)
                return new TreeNodeDB
                {
                    CollectionType = CollectionType.LiveAlbum,
                    Name = la.Name,
                    NodeKind = uTreeNodeKind.Node,
                    Nodes = new List<ITreeNode>(),
                    Object = la
                };
            if (obj is SmartAlbum sa)
                return new TreeNodeDB
                {
                    CollectionType = sa.BuiltIn ? CollectionType.SmartAlbum_BuiltIn : CollectionType.SmartAlbum,
                    Name = sa.Name,
                    NodeKind = uTreeNodeKind.Node,
                    Nodes = new List<ITreeNode>(),
                    Object = sa
                };
            if (obj is FlickrAlbum fla)
                return new TreeNodeDB
                {
                    CollectionType = CollectionType.FlickrAlbum,
                    Name = fla.Name,
                    NodeKind = uTreeNodeKind.Node,
                    Nodes = new List<ITreeNode>(),
                    Object = fla
                };
            if (obj is GoogleAlbum gla)
                return new TreeNodeDB
                {
                    CollectionType = CollectionType.GoogleAlbum,
                    Name = gla.Name,
                    NodeKind = uTreeNodeKind.Node,
                    Nodes = new List<ITreeNode>(),
                    Object = gla
                };
            if (obj is SmugMugAlbum sma)
                return new TreeNodeDB
                {
                    CollectionType = CollectionType.SmugMugAlbum,
                    Name = sma.Name,
                    NodeKind = uTreeNodeKind.Node,
                    Nodes = new List<ITreeNode>(),
                    Object = sma
                };
            if (obj is Album al)
                return new TreeNodeDB
                {
                    CollectionType = CollectionType.Album,
                    Name = al.Name,
                    NodeKind = uTreeNodeKind.Node,
                    Nodes = new List<ITreeNode>(),
                    Object = al
                };
            if (obj is Folder f)
            {
                List<ITreeNode> node;
                // The folder's contents are read inside a read session that is disposed right
                // after sorting.
                using (var rs = new DBSessionRead())
                    node = Folder_GetContentSorted(f).Cast<ITreeNode>().ToList();

                // The root folder is shown as My albums with its own collection type, in place of
                // its stored name.
                if (f == RootFolder)
                    return new TreeNodeDB
                    {
                        CollectionType = CollectionType.MyAlbums,
                        Name = uPhoto.TR.Tree.My_albums,
                        NodeKind = uTreeNodeKind.Node,
                        Nodes = node,
                        Object = obj
                    };
                else
                    return new TreeNodeDB
                    {
                        CollectionType = CollectionType.Folder,
                        Name = f.Name,
                        NodeKind = uTreeNodeKind.Node,
                        Nodes = node,
                        Object = obj
                    };
            }
            if (obj is TreeNodeDB db) return db;
            return null;
        }
        /// <summary>
        /// Returns a folder's visible children, with protected ones excluded by the helper calls.
        /// Subfolders are sorted by DbBase's own comparison. Albums are sorted according to the
        /// TreePanel.AlbumsSort setting. Folders come first unless albumsFirst is true.
        /// </summary>
        public List<DbBase> Folder_GetContentSorted(uStorage.Data.Folder folder, bool albumsFirst = false)
        {
            List<DbBase> foldersList = Folder_FoldersWithOutProtected(folder).Cast<DbBase>().ToList();
            List<uStorage.Data.Albums.AlbumBase> alist = Folder_AlbumsWithOutProtected(folder).ToList();
            List<DbBase> albumsList = new List<DbBase>();
            // For both date orders, Name breaks ties, so albums with the same ObjectDate keep a
            // stable alphabetical order.
            if (uCoreServices.Settings.ProjectSettings.TreePanel.AlbumsSort == Tree_SortAlbums.NewToOld)
                albumsList = alist.OrderByDescending(a => a.ObjectDate).ThenBy(a => a.Name)
                    .Cast<DbBase>().ToList();
            else if (uCoreServices.Settings.ProjectSettings.TreePanel.AlbumsSort == Tree_SortAlbums.OldToNew)
                albumsList = alist.OrderBy(a => a.ObjectDate).ThenBy(a => a.Name).Cast<DbBase>().ToList();
            else
                albumsList = alist.OrderBy(a => a.Name).Cast<DbBase>().ToList();

            foldersList.Sort();
            return albumsFirst ? albumsList.Concat(foldersList).ToList() : foldersList.Concat(albumsList).ToList();
        }
        /// <summary>
        /// Builds the badge number for a tree item, or returns null when no badge applies.
        /// Graphical marks a badge that shows a recent increase or a symbol rather than a plain
        /// total.
        /// </summary>
        public TreeNodeNumber GetTreeNodeNumber(ITreeNodeItemsCount obj)
        {
            TreeNodeNumber number = null;
            // EventSet_LastImport is excluded here so it reaches its own branch below.
            if (obj is EventSet && !(obj is EventSet_LastImport))
            {
                number = new TreeNodeNumber
                {
                    Count = EventSet_EventsWithOutProtected((EventSet)obj).Count()
                };
            }
            else if (obj is Last12MonthsQueryAlbum)
            {
                number = new TreeNodeNumber
                {
                    Count = MediaTypesCache[CollectionType.Last12MonthsQueryAlbum]
                };
            }
            else if (obj is SafeSet)
            {
                number = new TreeNodeNumber
                {
                    Count = Safe_GetAllOpen().Count()
                };
                // An empty safe set gets no badge at all, not a zero.
                if (number.Count == 0) number = null;
            }
            else if (obj is TaggedQueryAlbum)
            {
                number = new TreeNodeNumber
                {
                    Count = MediaTypesCache[CollectionType.TaggedQueryAlbum]
                };
            }
            else if (obj is FavoritesQueryAlbum)
            {
                // Favorites always get a graphical badge with count 0.
                number = new TreeNodeNumber
                {
                    Count = 0,
                    Graphical = true
                };
            }
            else if (obj is Trash)
            {
                number = new TreeNodeNumber
                {
                    Count = MediaTypesCache[CollectionType.Trash]
                };
            }
            else if (obj is EventSet_LastImport)
            {
                number = new TreeNodeNumber
                {
                    Count = 0
                };
                // After an import, the number of newly added items is shown as a graphical badge;
                // otherwise the total event count is shown.
                if (((EventSet_LastImport)obj).LastUpdateIncrease > 0)
                {
                    number.Count = ((EventSet_LastImport)obj).LastUpdateIncrease;
                    number.Graphical = true;
                }
                else
                    number.Count = EventSet_EventsWithOutProtected((EventSet)obj).Count();
            }
            else if (obj is LiveAlbum)
            {
                number = new TreeNodeNumber
                {
                    Count = 0
                };
                // LiveAlbum follows the same rule using its LastUpdateIncrease method. This test
                // comes before the PictureFileParent branch.
                if (((LiveAlbum)obj).LastUpdateIncrease() > 0)
                {
                    number.Count = ((LiveAlbum)obj).LastUpdateIncrease();
                    number.Graphical = true;
                }
                else
                    number.Count = PictureFileParent_FilesWithOutProtected((PictureFileParent)obj).Count();
            }
            else if (obj is PictureFileParent)
            {
                number = new TreeNodeNumber
                {
                    Count = PictureFileParent_FilesCount((PictureFileParent)obj)
                };
            }
            return number;
        }


        public ITreeNode VirtualFolders { get => foldersNode; }

        /// <summary>
        /// Merges every current first path into the virtual folder tree, then sorts it. Without
        /// clear, existing nodes are reused, because the merge finds nodes by path before adding
        /// new ones.
        /// </summary>
        internal void Folders_UpdateVirtualFolders(bool clear)
        {
            if (clear)
                foldersNode.Nodes.Clear();

            GetActualFirstPaths().ForEach(a =>
                Folders_UpdateVirtualSubFolders(foldersNode, a));

            Folders_SortVirtualFolders(foldersNode);
        }

        /// <summary>
        /// Sorts child nodes by name using current-culture comparison, recursively at every depth.
        /// </summary>
        private void Folders_SortVirtualFolders(VirtualFolderNode node)
        {
            node.Nodes.Sort((s1, s2) =>
            {
                return string.Compare(((VirtualFolderNode)s1).Name, ((VirtualFolderNode)s2).Name, StringComparison.CurrentCulture);
            });
            node.Nodes.ForEach(a => Folders_SortVirtualFolders((VirtualFolderNode)a));
        }

        /// <summary>
        /// Adds the folder chain of one first path below root, creating only the nodes that are
        /// missing. For original C:\Photos\2020, disk is C:\ and the parts are C:, Photos and 2020,
        /// giving paths C:\, C:\Photos\ and C:\Photos\2020\. The last node's Object becomes the
        /// FirstPath itself.
        /// </summary>
        private void Folders_UpdateVirtualSubFolders(VirtualFolderNode root, FirstPath firstPath)
        {
            string original = firstPath.Original;
            string disk = null;
            bool IsUNC = false;

            if (string.IsNullOrEmpty(original)) return;
            if (original.StartsWith(@"\\"))
            {
                if (original.Length > 2)
                {
                    IsUNC = true;
                    // For UNC paths, disk is cut from firstPath.Path up to the backslash after the
                    // server name. For \\server\share, that gives \\server.
                    disk = firstPath.Path.Substring(0, firstPath.Path.IndexOf('\\', 2));
                }
                else
                {
                    // A bare \\ has no server part, so nothing is added.
                    return;
                }
            }
            else if (original.Length > 3)
                disk = original.Substring(0, 3);
            else
                disk = original;

            string[] folders = original.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            VirtualFolderNode node = null;

            string path = IsUNC ? @"\\" : string.Empty;
            foreach (var a in folders)
            {
                path += a + @"\";
                // Lookup compares each child's Object with the accumulated path; UNC nodes are
                // stored without the trailing backslash, so the trimmed form is also checked.
                node = root.Nodes.Select(f => (VirtualFolderNode)f)
                    .FirstOrDefault(a => a.Object.Equals(path) || (IsUNC && a.Object.Equals(path.TrimEnd('\\'))));

                if (node == null)
                {
                    node = new VirtualFolderNode
                    {
                        Name = a,
                        NodeKind = uTreeNodeKind.Node,
                        Nodes = new List<ITreeNode>(),
                        Object = IsUNC ? path.TrimEnd('\\') : Path.Combine(disk, path),
                        Tag = disk,
                        Parent = root,
                        FirstPath = firstPath
                    };
                    // A UNC path equal to the server prefix, for example \\server\, is marked as a
                    // Disk node.
                    if (IsUNC && path.Equals(disk + @"\", StringComparison.InvariantCultureIgnoreCase))
                        node.CollectionType = CollectionType.Disk;
                    else if (path.EndsWith(@"\\"))
                        node.CollectionType = CollectionType.Wildcard;
                    else
                        node.CollectionType = CollectionType.VirtualFolderNode;

                    root.Nodes.Add(node);
                }
                // Descends one level, so the next path part is looked up among this node's
                // children.
                root = node;
            }
            node.Object = firstPath;
        }
        /// <summary>
        /// Maps each requested first path to its pictures. Related FirstPath objects found by key
        /// are also added: the same lowercased path with a trailing backslash, and with \..
        /// appended. Pictures in closed safes are left out.
        /// </summary>
        public Dictionary<uStorage.Data.FirstPath, List<uStorage.Data.PictureFile>>
            Folders_GetPicturesByFirstPath(List<uStorage.Data.FirstPath> paths)
        {
            Dictionary<uStorage.Data.FirstPath, List<uStorage.Data.PictureFile>> pics_paths = paths.Distinct().ToDictionary(a => a, a => new List<uStorage.Data.PictureFile>());
            uStorage.Data.FirstPath firstp;
            string pp;
            foreach (uStorage.Data.FirstPath f in pics_paths.Keys.ToList())
            {
                // Keys in IdsByKey are matched in lowercase; for D:\Pics the lookups are d:\pics\
                // and d:\pics\.. .
                pp = f.Path.ToLowerInvariant() + @"\";
                firstp = null;
                if (Library.Index.IdsByKey.TryGetValue(pp, out int fpid))
                    firstp = Obj(fpid) as uStorage.Data.FirstPath;
                if (firstp != null && !pics_paths.ContainsKey(firstp))
                    pics_paths.Add(firstp, new List<uStorage.Data.PictureFile>());

                pp = f.Path.ToLowerInvariant() + @"\..";
                if (Library.Index.IdsByKey.TryGetValue(pp, out int fpid_))
                    firstp = Obj(fpid_) as uStorage.Data.FirstPath;
                if (firstp != null && !pics_paths.ContainsKey(firstp))
                    pics_paths.Add(firstp, new List<uStorage.Data.PictureFile>());
            }

            // Closed-safe pictures are gathered into a dictionary by id, so each picture is
            // excluded with a constant-time lookup.
            var closedFilesIDs = Safe_GetAllClosedPictureFiles()
                .ToDictionary(a => a.ID, a => a.FullFilePath);

            foreach (var p in _library.Index.PictureFiles.Values)
            {
                // A picture is placed only under the FirstPath returned by GetFirstPath(); pictures whose
                // FirstPath is not a key are dropped.
                if (!closedFilesIDs.ContainsKey(p.ID) && pics_paths.ContainsKey(p.GetFirstPath()))
                    pics_paths[p.GetFirstPath()].Add(p);
            }
            return pics_paths;
        }
        /// <summary>
        /// Depth-first search for the node that directly contains node; returns null if node is not
        /// below root, including when node is root itself.
        /// </summary>
        public VirtualFolderNode Folders_GetParent(VirtualFolderNode root, VirtualFolderNode node)
        {
            if (root.Nodes.Contains(node)) return root;
            foreach (VirtualFolderNode child in root.Nodes.Cast<VirtualFolderNode>())
            {
                VirtualFolderNode parent = Folders_GetParent(child, node);
                if (parent != null) return parent;
            }
            return null;
        }






    }
}
