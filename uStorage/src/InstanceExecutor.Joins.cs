using System.Collections.Concurrent;
using uCoreServices;
using uCoreServices.Interfaces;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.ViewModel;

namespace uStorage;

/// <summary>
/// Executor members the other pieces call that had no body in any piece: lookups, filters, the
/// album/event membership operations, trash, safes and the small face helpers.
/// </summary>
public partial class InstanceExecutor
{
    /// <summary>Face ids waiting for comparison with the known persons.</summary>
    internal readonly FaceCompareQueue _faceCompareTask = new FaceCompareQueue();

    /// <summary>Folders are shown nested (true) or as one flat list (false).</summary>
    public bool FoldersNested { get; private set; } = true;

    // ---- opening ----

    /// <summary>
    /// Brings a loaded library up to date: runs the schema upgrade steps it still needs and the
    /// index cleanups, then fills the caches.
    /// </summary>
    public void Build()
    {
        _library.Index ??= new LibraryData();
        UpgradeSchema();
        RebuildCachedInfo();
    }

    public void SetNestedLayout(bool rebuild)
    {
        FoldersNested = true;
        if (rebuild) Folders_UpdateVirtualFolders(true);
    }

    public void SetGridLayout(bool rebuild)
    {
        FoldersNested = false;
        if (rebuild) TreeView_BuildFolders(true);
    }

    /// <summary>Builds the folder tree nested by the paths of the first paths.</summary>
    internal void FirstPathObject_RebuildByPaths(bool fullRefresh) => Folders_UpdateVirtualFolders(fullRefresh);

    /// <summary>Builds the folder tree as one flat list of the first paths.</summary>
    internal void RebuildFolders(bool fullRefresh) => TreeView_BuildFolders(fullRefresh);

    /// <summary>The first paths are stored with the library; nothing to write separately.</summary>
    internal void FirstPath_Save()
    {
    }

    /// <summary>A folder's cover: the cover of its first item that has one (empty when none has).</summary>
    private byte[] FirstCover(List<DbBase> items)
    {
        foreach (DbBase item in items)
        {
            using Stream cover = Thumbnails_GetThumbnail(item);
            if (cover?.Length > 0)
            {
                var bytes = new MemoryStream();
                cover.CopyTo(bytes);
                return bytes.ToArray();
            }
        }
        return Array.Empty<byte>();
    }

    // ---- lookups and filters ----

    /// <summary>The picture or record with the id, as a physical object, or null.</summary>
    internal DbPhysical GetDbPhysicalByIDP(int id) => ObjectNullable(id) as DbPhysical;

    internal DbBase DateIndexEntryObject(KeyValuePair<int, uint> entry) => ObjectNullable(entry.Key);

    internal DbBase DateIndexEntryObject_New(KeyValuePair<int, uint> entry) => ObjectNullable(entry.Key);

    /// <summary>The ids of all objects that have a trash record.</summary>
    internal HashSet<int> TrashedIds() =>
        new HashSet<int>(_library.Records.Values.OfType<TrashObject>().Select(t => t.DeletedObjectID));

    /// <summary>Whether the object is in the trash.</summary>
    internal bool IObj_IsDeleted(DbBase obj) =>
        obj != null && _library.Records.Values.OfType<TrashObject>().Any(t => t.DeletedObjectID == obj.ID);

    /// <summary>The pictures without those kept in closed safes.</summary>
    internal IEnumerable<PictureFile> WithoutClosedSafes(IEnumerable<PictureFile> files)
    {
        var closed = new HashSet<int>(Safe_GetAllClosedPictureFiles().Select(p => p.ID));
        return files.Where(f => f != null && !closed.Contains(f.ID)).ToList();
    }

    internal IEnumerable<PictureFile> FilesOutsideClosedSafes(IEnumerable<PictureFile> files) => WithoutClosedSafes(files);

    /// <summary>The existing pictures of the list that are not in the trash.</summary>
    internal IEnumerable<PictureFile> getList_Filtered(IEnumerable<PictureFile> files)
    {
        var trashed = TrashedIds();
        return files.Where(f => f != null && !trashed.Contains(f.ID)).ToList();
    }

    internal IEnumerable<PictureFile> getList_WithoutClosedFocused(IEnumerable<PictureFile> files) => WithoutClosedSafes(files);

    internal bool Filter_ObjectsOnly(DbBase obj) => obj is DbPhysical;

    // ---- album and event membership ----

    internal void PictureFileParent_AttachPictureFile(PictureFile file, PictureFileParent parent) => linkManager.AddToParent(file, parent);

    internal void PictureFileParent_AttachPictureFile(List<PictureFile> files, PictureFileParent parent) => linkManager.AddToParent(files, parent);

    /// <summary>Puts the picture into the album or event; an event's dates follow its pictures.</summary>
    internal void PictureFileParent_AddPictureFile(PictureFile file, PictureFileParent parent)
    {
        linkManager.AddToParent(file, parent);
        if (parent is Event ev) Event_RecalcDates(ev);
    }

    internal void PictureFileParent_AddPictureFiles(List<PictureFile> files, PictureFileParent parent)
    {
        linkManager.AddToParent(files, parent);
        if (parent is Event ev) Event_RecalcDates(ev);
    }

    /// <summary>Takes the picture out of the album or event.</summary>
    internal void PictureFileParent_DeletePictureFile(PictureFile file, PictureFileParent parent) =>
        PictureFileParent_DeletePictureFiles(new List<PictureFile> { file }, parent);

    internal void PictureFileParent_DeletePictureFiles(List<PictureFile> files, PictureFileParent parent)
    {
        linkManager.RemoveFromParent(files, parent);
        if (parent is Event ev) Event_RecalcDates(ev);
    }

    /// <summary>Moves the picture from one album or event to another.</summary>
    internal void PictureFileParent_MovePictureFile(PictureFile file, PictureFileParent source, PictureFileParent destination)
    {
        if (source != null) PictureFileParent_DeletePictureFile(file, source);
        PictureFileParent_AddPictureFile(file, destination);
    }

    /// <summary>Takes the pictures out of every album and event, and out of the library.</summary>
    internal void PictureFileParent_BulkDeletePictureFile(List<PictureFile> files)
    {
        var ids = new HashSet<int>(files.Select(f => f.ID));
        foreach (var link in _library.Index.PictureFileLinks.Keys.Where(l => ids.Contains(l.A)).ToList())
            _library.Index.PictureFileLinks.TryRemove(link, out _);
        DeleteFiles(files);
    }

    /// <summary>Rebuilds the flagged and favourite indexes from the pictures' marks.</summary>
    internal void PictureFile_TagUpdate()
    {
        _library.Index.FlaggedIds = new HashSet<int>(_library.Index.PictureFiles.Values.Where(p => p.Tagged).Select(p => p.ID));
        _library.Index.ExcludedIds = new HashSet<int>(_library.Index.PictureFiles.Values.Where(p => p.Favorite).Select(p => p.ID));
    }

    /// <summary>Marks the picture as a favourite or not; PictureFile_TagUpdate brings the index up to date.</summary>
    internal void PictureFile_SetFavoritedMemoryOnly(PictureFile file, bool value) => file.favorite = value;

    /// <summary>Copies what a restored album or event keeps from its trashed original.</summary>
    internal void ObjExtendTo_(PictureFileParent target, PictureFileParent source)
    {
        if (source == null) return;
        target.Description = source.Description;
        target.CoverFileId = source.CoverFileId;
        if (target is Event te && source is Event se)
        {
            te.SetDateStart(se.DtStart);
            te.SetDateEnd(se.DtEnd);
            te.Tag = se.Tag;
        }
    }

    // ---- live albums ----

    /// <summary>Whether the picture lies in the folder of the path or below it.</summary>
    private static bool IsUnderPath(PictureFile file, string path)
    {
        string folder = file.GetFileFirstPath, root = path.TrimEnd('\\', '/');
        return !string.IsNullOrEmpty(root) && folder.StartsWith(root, StringComparison.OrdinalIgnoreCase)
               && (folder.Length == root.Length || folder[root.Length] is '\\' or '/');
    }

    /// <summary>The live album holds the pictures under the paths of its conditions, and only those.</summary>
    internal void LiveAlbum_Refresh(LiveAlbum album)
    {
        foreach (var file in _library.Index.PictureFiles.Values)
            if (album.Conditions.Any(c => c.Path != null && IsUnderPath(file, c.Path)))
                linkManager.AddToParent(file, album);
            else
                _library.Index.PictureFileLinks.TryRemove(new Link_PictureFile_To_Parent(file.ID, album.ID), out _);
    }

    /// <summary>A picture added to the library joins the live albums whose paths it lies under.</summary>
    internal void LiveAlbums_AddFile(PictureFile file)
    {
        foreach (var album in LiveAlbums)
            if (album.Conditions.Any(c => c.Path != null && IsUnderPath(file, c.Path)))
                linkManager.AddToParent(file, album);
    }

    // ---- trash ----

    /// <summary>Drops the trash records of an object that came back from the trash.</summary>
    internal void RemoveFromStorage_ObjCollection_DbSet(DbBase obj)
    {
        foreach (var id in _library.Records.Values.OfType<TrashObject>().Where(t => t.DeletedObjectID == obj.ID).Select(t => t.ID).ToList())
            _library.Records.Remove(id);
    }

    internal void Trash_Restore(TrashObject item) => RestoreTrashObjectFromDB(new List<TrashObject> { item });

    internal void Trash_Restore(List<TrashObject> items) => RestoreTrashObjectFromDB(items);

    internal void Trash_Delete(TrashObject item) => InstanceExecutor_MarkDeletedTrashObjectsPermanently(new List<TrashObject> { item });

    internal void Trash_Delete(IEnumerable<TrashObject> items) => InstanceExecutor_MarkDeletedTrashObjectsPermanently(items);

    /// <summary>Deletes the pictures from the library for good.</summary>
    internal void InstanceExecutor_PictureFile_DeleteFilePermanently(PictureFile file) =>
        DeleteFiles(new List<PictureFile> { file }, false, true);

    /// <summary>Moves the picture to the trash.</summary>
    internal void InstanceExecutor_PictureFile_MarkDeleted(PictureFile file) =>
        InstanceExecutor_PictureFile_MarkDeletedList(new List<PictureFile> { file }, null);

    /// <summary>Removes the stored thumbnails of the pictures.</summary>
    internal void Image_DeleteCacheForFiles(List<PictureFile> files, bool faces, bool thumbnails)
    {
        if (!thumbnails) return;
        foreach (var file in files)
            ThumbnailsEngine.DeleteThumbnail(file.ObjID);
    }

    /// <summary>Removes the thumbnail of a holiday album that is taken down.</summary>
    internal void Executor_RemoveHolidayEventThumbAlbum(DbPhysical owner, AlbumType type = AlbumType.Holiday) =>
        ThumbnailsEngine.DeleteThumbnail(owner.ObjID);

    private void Executer_RemoveHolidayEntitySubfolder(Folder folder) => Executer_RemoveHolidayEntity(folder);

    private void Executer_RemoveHolidayFolderThumbAlbumSubfolder(Folder folder) => Executer_RemoveHolidayFolderThumbAlbum(folder);

    // ---- safes ----

    /// <summary>Creates a closed safe with the name and password.</summary>
    internal Safe Safe_Add(string name, string pass) => CreateSafe(name, pass);

    /// <summary>Deletes the safe; what it held is kept and no longer protected.</summary>
    internal void Safe_Delete(Safe safe)
    {
        _library.Links.RemoveAll(l => l.Type == LinkType.Safe_To_DbBase && l.A == safe.ID);
        Safe_Unregister(safe);
    }

    internal void Safe_SetPassword(Safe safe, string pass) => safe.SetPass(pass);

    internal void Safe_Open(Safe safe)
    {
        if (safe != null) safe.Status = Safe.SafeStatus.Open;
    }

    internal void Safe_Open(string name) => Safe_Open(GetSafes().FirstOrDefault(s => s.Name == name));

    internal void Safe_Close(Safe safe)
    {
        if (safe != null) safe.Status = Safe.SafeStatus.Close;
    }

    internal void Safe_Close(string name) => Safe_Close(GetSafes().FirstOrDefault(s => s.Name == name));

    /// <summary>
    /// Opens the safes that must be open for the user to work on them: a new safe is open until
    /// it is closed.
    /// </summary>
    internal void Safe_Open_Requierd()
    {
        foreach (var safe in GetSafes().Where(s => !_library.Links.Any(l => l.Type == LinkType.Safe_To_DbBase && l.A == s.ID)))
            safe.Status = Safe.SafeStatus.Open;
    }

    // ---- faces ----

    /// <summary>Removes a person without faces.</summary>
    internal void RemovePersonWithoutFaces(Person person)
    {
        if (person.Faces == null || person.Faces.Count == 0)
            _library.Index.Persons.Remove(person.ObjID);
    }

    /// <summary>Makes sure a person with faces has a cover.</summary>
    internal void EnsurePersonCover(Person person) => Faces_PersonEnsureCover(person);

    /// <summary>Removes the stored cover of a person that is dropped.</summary>
    internal void DeletePersonCover(Person person)
    {
        string file = Path.Combine(ThumbnailsEngine.PathPerson, $"{person.ObjID}.jpg");
        if (File.Exists(file)) File.Delete(file);
    }

    internal void Faces_Refresh() => GroupPeopleByTheirHues();

    // ---- search ----

    /// <summary>A search suggestion for a library object.</summary>
    internal SearchObject DbBaseToSearchObject(object source, DbBase obj)
    {
        if (obj == null) return null;
        return obj switch
        {
            Person p => new SearchObject { Id = p.ID, Name = p.Name, Type = MatchedObject.Person },
            Folder f => new SearchObject { Id = f.ID, Name = f.Name, Type = MatchedObject.Folder },
            FirstPath fp => new SearchObject { Id = fp.ID, Name = fp.Path, Type = MatchedObject.Folder },
            Location l => new SearchObject { Id = l.ID, Name = l.City ?? l.Country, Type = MatchedObject.Location },
            DbPhysical d => new SearchObject { Id = d.ID, Name = d.Name, Type = MatchedObject.PictureParent },
            _ => new SearchObject { Id = obj.ID, Type = MatchedObject.None }
        };
    }
}

/// <summary>Face ids waiting for comparison with the known persons.</summary>
internal sealed class FaceCompareQueue
{
    private readonly ConcurrentDictionary<int, byte> queue = new ConcurrentDictionary<int, byte>();

    internal void RemoveFromCompareQueue(int faceId) => queue.TryRemove(faceId, out _);
}

/// <summary>Adding items to a safe and taking them out (the Safe_To_DbBase links).</summary>
public static class SafesExtensions
{
    /// <summary>Puts the objects into the safe.</summary>
    public static void Add(this IEnumerable<Safe> safes, Safe safe, List<DbPhysical> items)
    {
        var links = DB.Instance.Links;
        foreach (var item in items)
            if (!links.Any(l => l.Type == LinkType.Safe_To_DbBase && l.A == safe.ID && l.B == item.ID))
                links.Add(new Link_Safe_To_DbBase(safe, item));
    }

    /// <summary>Takes the objects out of the safe and gives back their ids.</summary>
    public static IEnumerable<int> ByID(this IEnumerable<Safe> safes, Safe safe, List<DbPhysical> items)
    {
        var ids = new HashSet<int>(items.Select(i => i.ID));
        DB.Instance.Links.RemoveAll(l => l.Type == LinkType.Safe_To_DbBase && l.A == safe.ID && ids.Contains(l.B));
        return ids.ToList();
    }
}

public partial class InstanceExecutor
{
    /// <summary>Drops a trash record once its item is back.</summary>
    internal void RemoveFromStorage_ObjCollection_DbSet(TrashObject trash) => _library.Records.Remove(trash.ID);

    /// <summary>A restored live or smart album counts its pictures again.</summary>
    internal void UpdateLiveSmartFilterCollectionTrashObject(DbBase album)
    {
        if (album is SmartAlbum smart) smart.cashedFileCount = 0;
    }

    /// <summary>
    /// Links a trash record to this library again (its Executor is not saved), so that it can
    /// name and draw its deleted item when handed out as a thumb.
    /// </summary>
    internal void AddNotExistedObjectsLinkToTrash(TrashObject trash) => trash.Executor = this;

    /// <summary>Forgets the parent of a trash record when that parent no longer exists.</summary>
    internal void RemoveNotExistedObjectsLinkToTrash(TrashObject trash)
    {
        if (trash.Parent != 0 && ObjectNullable(trash.Parent) == null)
            trash.Parent = 0;
    }

    /// <summary>Removes an album with its folder link and its picture links.</summary>
    internal void RemoveAlbumFromDB(AlbumBase album)
    {
        _library.Links.RemoveAll(l => l.A == album.ID || l.B == album.ID);
        foreach (var link in _library.Index.PictureFileLinks.Keys.Where(l => l.B == album.ID).ToList())
            _library.Index.PictureFileLinks.TryRemove(link, out _);
        _library.Records.Remove(album.ID);
    }
}

public partial class InstanceExecutor
{
    /// <summary>Counts the pictures and albums again.</summary>
    internal void ClearCache()
    {
        RebuildCachedPictureFilesInfo();
        RebuildCachedInfo();
    }

    /// <summary>Prunes the indexes of ids that are gone (run on every open).</summary>
    internal void PruneIndexes() => Integrity_Report();

    /// <summary>Refills the indexes from the pictures (run on every open).</summary>
    internal void RefillIndexes() => Integrity_Rebuild();

    /// <summary>Schema step 43: the indexes are refilled before the EXIF texts are corrected.</summary>
    internal void RefillIndexesBeforeExifFix() => Integrity_Rebuild();

    /// <summary>Counts the pictures again once the settings are in place.</summary>
    internal void RecountPictures() => RebuildCachedPictureFilesInfo();

    /// <summary>Schema step 40: the counts follow the removed web accounts.</summary>
    internal void ClearCacheForRemovedWebAccounts() => ClearCache();

    /// <summary>Rebuilds an event's cover and dates from its pictures.</summary>
    internal void Event_RebuildCoverAndDates(Event ev) => Thumbnails_EventCoverAndDates(ev);

    internal IEnumerable<PictureFile> OnlyPictures(IEnumerable<PictureFile> files) => files.Where(f => f != null && !f.IsVideo);

    internal IEnumerable<PictureFile> FilterOutSafed(IEnumerable<PictureFile> files) => WithoutClosedSafes(files);

    /// <summary>Files the picture again under its path, date, keywords and camera model.</summary>
    internal void Update_IndexAssociations(PictureFile file)
    {
        if (file.FullFilePath != null)
            _library.Index.IdsByKey[file.FullFilePath.ToLowerInvariant()] = file.ID;
        Add_Ndx_PictureFileDate(file, file.CreationTime);
        Add_Ndx_KeyWordsToPictureFile(file);
        Add_Ndx_CameraModelToPictureFile(file);
        if (!string.IsNullOrEmpty(file.MetaDataArray?.Description))
            Add_Ndx_KeyWordsToPictureFile(file, file.MetaDataArray.Description);
    }

    /// <summary>Files the picture again under its file path in the name index.</summary>
    internal void Update_PhysicalAssociations(PictureFile file, int groupId)
    {
        if (file.FullFilePath == null) return;
        var key = file.FullFilePath.ToLowerInvariant();
        _library.Index.NameIndex.GetOrAdd(key, _ => new ConcurrentDictionary<int, uint>()).TryAdd(file.ID, (uint)groupId);
    }
}

public partial class InstanceExecutor
{
    /// <summary>Takes the face out of its person; a person left without faces goes.</summary>
    internal void ChangeFaceCluster(Face face)
    {
        foreach (var person in _library.Index.Persons.Values.Where(p => p.Faces.Contains(face.ID)).ToList())
        {
            person.Faces.Remove(face.ID);
            if (person.Faces.Count == 0) _library.Index.Persons.Remove(person.ObjID);
        }
        face.PersonId = 0;
    }

    /// <summary>The face with its picture and person, for the views.</summary>
    internal FaceViewModel Faces_BuildViewModel(Face face, Person person) =>
        new FaceViewModel(GetPictureFileByID(face.FileId), face) { Person = person };

    /// <summary>The face of the person most likely to be the person (the best cover).</summary>
    internal FaceViewModel BestCoverCandidate(Person person) =>
        Faces_PersonGetAllFaces(person, false).OrderByDescending(m => m.Face.RecognitionConfidence).FirstOrDefault();

    /// <summary>The person's cover face, or the best candidate when none is set.</summary>
    internal FaceViewModel Person_GetCoverFace(Person person) =>
        Faces_PersonGetAllFaces(person, false).FirstOrDefault(m => m.Face.ObjID == person.CoverFaceId) ?? BestCoverCandidate(person);

    /// <summary>Records that the picture's faces were processed.</summary>
    internal void Files_TouchFaceFilepart(PictureFile file)
    {
        file.FacesProcessingDate = DateTime.Now;
        file.FaceIdxAssignment = DB.FaceIdxAssign.Ok;
    }

    /// <summary>Drops a picture-to-parent link.</summary>
    internal void DeleteLink(Link_PictureFile_To_Parent link) => _library.Index.PictureFileLinks.TryRemove(link, out _);

    /// <summary>Drops the picture with the id from the library (an invalid leftover).</summary>
    internal void DeleteDependence(int pictureId)
    {
        if (_library.Index.PictureFiles.TryGetValue(pictureId, out var file))
            DeleteFiles(new List<PictureFile> { file }, false, true);
    }
}

public partial class InstanceExecutor
{
    /// <summary>Deletes a folder from the trash for good, with what it held.</summary>
    internal void InstanceExecutor_Folder_MarkDeletedPermanently(Folder folder) => RemoveFolderFromDB(folder);

    /// <summary>The pictures with the ids, leaving out ids that are no pictures.</summary>
    internal List<PictureFile> PictureFiles_OnlyByID(IEnumerable<int> ids) =>
        ids.Where(_library.Index.PictureFiles.ContainsKey).Select(id => _library.Index.PictureFiles[id]).ToList();

    /// <summary>The thumbnail objects among the found objects.</summary>
    internal static IEnumerable<IThumbObject> ThumbObjectsOf(IEnumerable<object> found) => found.OfType<IThumbObject>().ToList();

    /// <summary>The pictures of the smart album.</summary>
    internal IEnumerable<PictureFile> SmartAlbumPictures(SmartAlbum album) => ExecSmartAlbum(album);
}

public partial class InstanceExecutor
{
    /// <summary>The pictures of the album or event that are not protected or trashed.</summary>
    internal List<PictureFile> GetFilesOfAlbum(PictureFileParent album) => PictureFileParent_FilesWithOutProtected(album);

    /// <summary>The pictures taken between the two moments (both included).</summary>
    internal List<PictureFile> GetPicturesFromDateRange(DateTime start, DateTime end) =>
        _library.Index.PictureFiles.Values.Where(p => p.CreationTime >= start && p.CreationTime <= end).ToList();

    /// <summary>The pictures shared in the web albums.</summary>
    internal IEnumerable<PictureFile> GetFilesOfSource(List<WebAlbum> albums) =>
        albums.SelectMany(a => GetFilesOfAlbum(a)).Distinct();

    /// <summary>The smart album result as a list, each picture once.</summary>
    internal IEnumerable<PictureFile> ConvertedFile(IEnumerable<PictureFile> files) => files.Distinct().ToList();
}

public partial class InstanceExecutor
{
    /// <summary>Works out the picture's score.</summary>
    internal double PictureFile_PerformRating(PictureFile file) => file.Score;

    /// <summary>Keeps the score on the picture without marking anything else changed.</summary>
    internal void PictureFile_SetScoreSilent(PictureFile file, double score)
    {
        file.ScoreCached = score;
        file.CacheState = 1;
    }
}

public partial class InstanceExecutor
{
    /// <summary>Splits the pictures off into a new event with the name.</summary>
    internal Event SplitIntoNewEvent(List<PictureFile> files, string newEventName) => StartBlockForAutomorfic(files, newEventName);

    /// <summary>Merges the events into the target event.</summary>
    internal void MergeEvents(Event target, List<Event> sources) => EndBlockForAutomorfic(target, sources);

    /// <summary>Turns the event into the album.</summary>
    internal void ConvertEventToAlbum(Event source, Album album) => EndBlockForAutomorfic(source, album);

    /// <summary>Moves the object to the trash.</summary>
    internal void MoveToTrash(DbBase obj) => InstanceExecutor_DeleteDbSingleObject(obj);

    /// <summary>Moves the pictures to the trash (out of the parent, or out of the library view).</summary>
    internal void MoveFilesToTrash(List<PictureFile> files, PictureFileParent parent) => InstanceExecutor_PictureFile_DeleteFile(files, parent);

    /// <summary>Merges the other persons into the person.</summary>
    internal void MergePersons(Person person, List<Person> others) => Face_RenamePerson_MetaDataFaces(person, others);

    /// <summary>Deletes the person; its faces stay, without a person.</summary>
    internal void DeletePerson(Person person)
    {
        foreach (var faceId in person.Faces.ToList())
            if (_library.Index.Faces.TryGetValue(faceId, out var face))
                face.PersonId = 0;
        _library.Index.Persons.Remove(person.ObjID);
        DeletePersonCover(person);
    }

    /// <summary>Takes every picture out of the album or event.</summary>
    internal void PictureFileParent_DeletePictureFile(PictureFileParent parent)
    {
        foreach (var link in _library.Index.PictureFileLinks.Keys.Where(l => l.B == parent.ID).ToList())
            _library.Index.PictureFileLinks.TryRemove(link, out _);
        if (parent is Event ev) Event_RecalcDates(ev);
    }
}

public partial class InstanceExecutor
{
    /// <summary>Forgets the first path when none of the remaining pictures lies in it.</summary>
    internal void FirstPath_DeleteIfAffected(FirstPath path, HashSet<int> existing)
    {
        if (!existing.Any(id => _library.Index.PictureFiles.TryGetValue(id, out var p) && p.FirstpathId == path.ID))
            _library.Index.RemoveFirstPath(path);
    }
}

public partial class InstanceExecutor
{
    /// <summary>Keeps the album or event among the library records (adds it when new).</summary>
    internal void AppendOrUpdatePictureFileParent(PictureFileParent parent) => _library.Records[parent.ID] = parent;
}
