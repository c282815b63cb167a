/*
 * Builds cover thumbnails for albums, events, folders, people, faces and files, and performs soft
 * and permanent deletion of library objects. The type dispatcher passes each object to a cover
 * builder. Album and event covers are rebuilt from a square thumbnail of a contained non-protected
 * picture whenever the stored cover is no longer among the contents, and the result is written to
 * the thumbnail engine under the owner's id. Soft deletion removes links and creates a TrashObject
 * that records the deleted id and its former parent. Permanent deletion removes records and links,
 * then sweeps away files left with no link, no trash entry and no protection. After files are
 * deleted, the touched events and albums get their covers recomputed and the cache is reset.
 */
using uStorage;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.ViewModel;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uPhoto;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using GraphicProcessor;

namespace uStorage
{
  /// <remarks>Альбом (и событие) хранит thumbnailID как обложку (от этого зависит вид в альбоме). При удалении файла из альбома, 
  /// файл без альбома идет в Inbox, так как все содержимое альбома хранится в prototype, впоследствии совмещенном с основной базой.  
  /// Это может быть пересмотрено если серьезно выиграть в скорости. А может и не стоит? Вместо кеширования обложки, придется запрашивать каждый раз как делается в Inbox, 
  /// файл по idу.</remarks>
  public partial class InstanceExecutor
  {
    /// <summary>
    /// Values of 1 or more print unchanged, nonzero values below 1 print as "1/" plus the rounded
    /// reciprocal, and zero gives an empty string. Examples: 0.25 gives "1/4"; 0.3 gives 1/3.33,
    /// which Convert.ToInt32 rounds to "1/3"; -0.5 gives "1/-2". A reciprocal beyond the int range,
    /// such as from 1e-10, makes Convert.ToInt32 throw OverflowException.
    /// </summary>
    private string InstanceExecutor_Stream_GetInvertedLength(decimal value)
    {
      string text = string.Empty;
      if (value >= 1)
      {
        text = $"{value}";
      }
      else
        if (value != 0) text = "1/" + Convert.ToInt32(1 / value).ToString();
      return text;
    }

    /// <summary>
    /// The first matching case wins. Null or any unlisted type falls to default and returns null.
    /// Pictures and holiday albums read a file thumbnail by id, while faces and face view models
    /// read from the face thumbnail store.
    /// </summary>
    public System.IO.Stream Thumbnails_GetThumbnail(object obj)
    {
      Stream ret;
      switch (obj)
      {
        case Album album: ret = Thumbnails_AlbumGet(album); break;
        case WebAlbum web_album: ret = Thumbnails_AlbumGet(web_album); break;
        case SmartAlbum smart_album: ret = Thumbnails_AlbumGet(smart_album); break;
        case CalendarYearQueryAlbum year: ret = Thumbnails_CalendarGet(year); break;
        case CalendarMonthQueryAlbum month: ret = Thumbnails_CalendarGet(month); break;
        case Event event_object: ret = Thumbnails_EventGet(event_object); break;
        case PictureFile photo_file: ret = Thumbnails_FileGet(photo_file.ObjID); break;
        case TrashObject trash_object: ret = Thumbnails_TrashObjectGet(trash_object); break;
        case Folder fold: ret = Thumbnails_FolderGet(fold); break;
        case Face faceFile: ret = Thumbnails_FaceGet(faceFile.ObjID); break;
        case Person person: ret = Thumbnails_PersonGet(person); break;
        case FaceViewModel markedFace: ret = Thumbnails_FaceGet(markedFace.Face.ObjID); break;
        case HolidayAlbum album: ret = Thumbnails_FileGet(album.CoverFileId); break;
        default: ret = null; break;
      }
      return ret;
    }

    /// <summary>
    /// A trash entry shows the thumbnail stored for the object it points to, not one stored under
    /// its own id.
    /// </summary>
    public System.IO.Stream Thumbnails_TrashObjectGet(TrashObject obj)
    {
      return ThumbnailsEngine.GetThumbnail(obj.DeletedObjectID);
    }

    /// <summary>
    /// Returns null for an empty album and leaves the stored cover alone. Otherwise the cover is
    /// rebuilt when CoverFileId is 0, no longer indexed, or not among the non-protected contents.
    /// Even if no thumbnail could be produced, the stream stored under the album id is still
    /// returned.
    /// </summary>
    public System.IO.Stream Thumbnails_AlbumGet(AlbumBase album)
    {
      bool should_rebuild_thumbnail;
      List<PictureFile> photos;
      using (var sess = new DBSessionRead())
      {
        photos = AlbumBase_GetContentWithoutProtected(album);
      }
      // Picks the middle photo, not the first: with 5 photos index 2 is used, and with 1 photo
      // index 0.
      var first_nonprotected_file = photos.Any() ? photos[photos.Count / 2] : null;
      using (var sess = new DBSessionRead())
      {
        // ContainsKey is checked before the indexer, so a cover id missing from the index yields a
        // rebuild instead of a KeyNotFoundException.
        should_rebuild_thumbnail = ((album.CoverFileId == 0 || !_library.Index.PictureFiles.ContainsKey(album.CoverFileId) || !photos.Contains(_library.Index.PictureFiles[album.CoverFileId])) && photos.Any());
      }
      if (should_rebuild_thumbnail)
      {
        bool ThumbnailExisting;
        System.IO.MemoryStream MS;
        // CoverFileId and ThumbnailLength change only when a thumbnail was actually produced.
        DBToBusinessLogic.SquareThumbSized(first_nonprotected_file, BasicConstant.ThumbnailSize, false, out ThumbnailExisting, out MS);
        if (ThumbnailExisting)
        {
          ThumbnailsEngine.WriteThumbnail(MS, album.ObjID);
          album.ThumbnailLength = MS.Length;
          album.CoverFileId = first_nonprotected_file.ObjID;
          MS.Close();
        }
      }

      if (photos.Any())
        return ThumbnailsEngine.GetThumbnail(album.ObjID);
      return null;
    }

    /// <summary>
    /// Event dates are always recalculated from the non-protected files first. The method returns
    /// false when the current cover is still one of those files, and true after a rebuild,
    /// including a rebuild that clears the cover to 0. The executer reads the file list again in
    /// its own session.
    /// </summary>
    public bool Thumbnails_EventCoverAndDates(Event obj)
    {
      List<PictureFile> Files;
      using (var sess = new DBSessionWrite())
      {
        Files = PictureFileParent_FilesWithOutProtected(obj);
        Event_RecalcDates(obj, Files);
      }

      using (var sess = new DBSessionWrite())
      {
        if (obj.CoverFileId != 0 && DB.Instance.Index.PictureFiles.ContainsKey(obj.CoverFileId) && Files.Contains(DB.Instance.Index.PictureFiles[obj.CoverFileId]))
          return false;
      }

      Thumbnails_EventCoverExecuter(obj);
      return true;
    }

    /// <summary>
    /// The contents are read before the delegate is checked. With no BuildFolderCover set, the
    /// result is null. Otherwise the first four sorted items are passed to the delegate, and its
    /// bytes are wrapped in a new MemoryStream that the caller disposes.
    /// </summary>
    public System.IO.Stream Thumbnails_FolderGet(Folder folder)
    {
      List<DbBase> inner_contents;
      using (var sess = new DBSessionRead())
      {
        inner_contents = DB.DBInstance.Executor.Folder_GetContentSorted(folder, true);
      }
      if (BuildFolderCover == null)
        return null;

      var content = inner_contents.Take(4).ToList();
      return new MemoryStream(BuildFolderCover(content));
    }

    /// <summary>
    /// Only reads the stored image; Thumbnails_EventCoverAndDates is what keeps it up to date.
    /// </summary>
    public System.IO.Stream Thumbnails_EventGet(Event obj)
    {
      return ThumbnailsEngine.GetThumbnail(obj.ObjID);
    }

    /// <summary>
    /// A null file, or a file whose thumbnail could not be built, leaves the cover id, length and
    /// stored image unchanged.
    /// </summary>
    public void Thumbnails_PictureFileParentUpdateWithFile(PictureFileParent obj, PictureFile FrontFile)
    {
      if (FrontFile != null)
      {
        bool ThumbnailExisting;
        System.IO.MemoryStream MS;
        DBToBusinessLogic.SquareThumbSized(FrontFile, BasicConstant.ThumbnailSize, false, out ThumbnailExisting, out MS);
        if (ThumbnailExisting)
        {
          ThumbnailsEngine.WriteThumbnail(MS, obj.ObjID);
          obj.CoverFileId = FrontFile.ObjID;
          obj.ThumbnailLength = MS.Length;
          MS.Close();
        }
      }
    }

    /// <summary>
    /// Events take the first non-protected file, whereas albums take the middle one. With no files,
    /// or when no thumbnail can be produced, CoverFileId is set to 0 and the stored image is not
    /// rewritten.
    /// </summary>
    internal void Thumbnails_EventCoverExecuter(Event obj)
    {
      PictureFile FrontFile = null;
      List<PictureFile> Files;
      int ret;
      using (var sess = new DBSessionWrite())
        Files = PictureFileParent_FilesWithOutProtected(obj);
      ret = Files.Count;
      if (Files.Count > 0) FrontFile = Files.First();

      if (ret > 0)
      {
        bool ThumbnailExisting;
        System.IO.MemoryStream MS;
        DBToBusinessLogic.SquareThumbSized(FrontFile, BasicConstant.ThumbnailSize, false, out ThumbnailExisting, out MS);
        if (ThumbnailExisting)
        {
          ThumbnailsEngine.WriteThumbnail(MS, obj.ObjID);
          obj.CoverFileId = FrontFile.ObjID;
          obj.ThumbnailLength = MS.Length;
          MS.Close();
          return;
        }
      }

      obj.CoverFileId = 0;
    }

    public System.IO.Stream Thumbnails_FileGet(int objID)
    {
      return ThumbnailsEngine.GetThumbnail(objID);
    }

    public System.IO.Stream Thumbnails_FaceGet(int objID)
    {
      return ThumbnailsEngine.GetFaceThumbnail(objID);
    }

    /// <summary>
    /// All work runs on the thread pool, and the callback is invoked on that background thread. An
    /// exception from any step, including ToDictionary meeting two changes with the same face id,
    /// faults the returned Task and skips the callback.
    /// </summary>
    public System.Threading.Tasks.Task Thumbnails_WriteFaceChips(
      PictureFile file,
      List<FileFaceChange> changes,
      Dictionary<MetaData_Face, byte[]> chips,
      Action<PictureFile> callback)
    {
      return Task.Run(() =>
      {
        // Only faces added in this change that also have a chip supplied are written; the
        // dictionary is keyed by face ID, so each face's chip is stored under its own id.
        var thumbnails = changes
          .Where(i => i.Face != null && i.Metadata != null && chips != null && chips.ContainsKey(i.Metadata))
          .ToDictionary(i => i.Face.ObjID, i => chips[i.Metadata]);

        ThumbnailsEngine.WriteFaceChips(thumbnails);

        // The chips are written before the file is touched, so anything reacting to the touch sees
        // the new chips.
        Files_TouchFaceFilepart(file);

        callback(file);
      });
    }

    /// <summary>
    /// Loads all faces and the computed cover face, updates the cover if needed, then returns the
    /// person thumbnail. If that is absent it is regenerated once. If it is still absent, the face
    /// thumbnail of CoverFaceId is returned; with no faces the result is null.
    /// </summary>
    public System.IO.Stream Thumbnails_PersonGet(Person person)
    {
      List<FaceViewModel> FaceList;
      using (var sess = new DBSessionRead())
        FaceList = Faces_PersonGetAllFaces(person, false);

      FaceViewModel CoverFace;
      using (var sess = new DBSessionRead())
        CoverFace = Person_GetCoverFace(person);

      int Count = FaceList.Count;
      // && binds tighter than ||, so an unset CoverFaceId forces a reassignment even when
      // UserCover is true. Example: CoverFaceId 5, LargeCoverFileId 10, cover face file 12 and
      // UserCover true leave the cover unchanged; with UserCover false it moves to file 12.
      if (Count > 0 && (CoverFace != null && (person.CoverFaceId == 0 || person.LargeCoverFileId != CoverFace.File.ObjID && !person.UserCover)))
      {
        person.SetCoverFace(CoverFace.Face.ObjID);
        person.LargeCoverFileId = CoverFace.File.ObjID;
        DBToBusinessLogic.PersonThumb(CoverFace);
      }

      if (person.LargeCoverFileId > 0 && CoverFace != null)
      {
        Stream str = ThumbnailsEngine.GetPersonThumbnail(person.ObjID);
        if (str == null)
        {
          DBToBusinessLogic.PersonThumb(CoverFace);
          str = ThumbnailsEngine.GetPersonThumbnail(person.ObjID);
        }
        if (str != null) return str;
      }
      if (Count > 0)
        return ThumbnailsEngine.GetFaceThumbnail(person.CoverFaceId);

      return null;
    }

    /// <summary>
    /// Permanently deletes every picture whose single parent is this owner, so files shared with
    /// another parent survive. It then removes the holiday thumb album.
    /// </summary>
    private void Executer_UpdateHolidayThumbnail(PictureFileParent owner)
    {
      List<PictureFile> list = PictureFileParent_GetPictures(owner);
      var map = PictureFiles_BulkParentsMap(list);

      foreach (var super_file in list)
      {
        // map must contain an entry for every listed file, or the indexer throws.
        if (map[super_file.ObjID].Count == 1 && map[super_file.ObjID].First() == owner.ObjID)
          InstanceExecutor_PictureFile_DeleteFilePermanently(super_file);
      }

      Executor_RemoveHolidayEventThumbAlbum(owner);
    }

    /// <summary>
    /// For each holiday album in the folder, pictures held only by that album are soft-deleted and
    /// the album is removed. Subfolders are then handled by the subfolder variant.
    /// </summary>
    private void Executer_RemoveHolidayEntity(Folder folder)
    {
      Folder_AlbumsAll(folder).Where(a => a.Type == AlbumType.Holiday).ForEach((CalendarHoliday) => Executer_RemoveHolidayEventThumbAlbum((PictureFileParent)CalendarHoliday));
      Folder_FoldersAll(folder).ForEach(Executer_RemoveHolidayEntitySubfolder);
    }

    /// <summary>
    /// Scans all PictureFileLinks for each picture. A picture is soft-deleted only when exactly one
    /// link exists and it points to this owner.
    /// </summary>
    private void Executer_RemoveHolidayEventThumbAlbum(PictureFileParent owner)
    {
      foreach (var file in PictureFileParent_GetPictures(owner))
      {
        var owners = _library.Index.PictureFileLinks.Where(value => value.Key.A == file.ObjID).ToList();
        if (owners.Count == 1)
          if (owners[0].Key.B == owner.ObjID)
            InstanceExecutor_PictureFile_MarkDeleted(file);
      }

      Executor_RemoveHolidayEventThumbAlbum(owner, owner.Type);
    }

    /// <summary>
    /// Unlike the entity variant, this one only trashes each holiday album with its folder as
    /// parent and leaves the album's files untouched.
    /// </summary>
    private void Executer_RemoveHolidayFolderThumbAlbum(Folder folder)
    {
      Folder_AlbumsAll(folder).Where(a => a.Type == AlbumType.Holiday).ForEach((CalendarHoliday) => InstanceExecutor_MarkDeletedParentBasedObject((PictureFileParent)CalendarHoliday));
      Folder_FoldersAll(folder).ForEach(Executer_RemoveHolidayFolderThumbAlbumSubfolder);
    }

    /// <summary>
    /// Links are removed before the trash entries are built. Each trash entry records the parent
    /// id, or 0 when no parent was given.
    /// </summary>
    private void InstanceExecutor_PictureFile_MarkDeletedList(List<PictureFile> files, PictureFileParent parent)
    {
      linkManager.PictureFiles_RemoveLinks(files, parent);
      foreach (var file in files)
      {
        var trash = Fabric.ConstructTrashObject();
        trash.DeletedObjectID = file.ObjID;
        trash.Parent = parent != null ? parent.ObjID : 0;
      }
    }

    /// <summary>
    /// With an explicit parent, only that parent is touched. Without one, every parent is gathered
    /// before MarkDeletedList runs, so the lookup still sees the links the files had before
    /// deletion.
    /// </summary>
    internal void InstanceExecutor_PictureFile_DeleteFile(List<PictureFile> files, PictureFileParent parent)
    {
      var touched_parents = new List<PictureFileParent>();

      if (parent is object)
      {
        touched_parents.Add(parent);
        InstanceExecutor_PictureFile_MarkDeletedList(files, parent);
      }
      else
      {
        var parents = PictureFileParent_BulkGetParents(files);
        InstanceExecutor_PictureFile_MarkDeletedList(files, null);
        // Ids that no longer resolve, or that resolve to something other than a PictureFileParent,
        // are skipped.
        parents.ForEach(_id => { if (ObjectNullable(_id) is PictureFileParent p) touched_parents.Add(p); });
      }

      // Distinct makes each parent rebuild once. Events get their dates and cover recomputed and
      // albums get their cover checked; other parent kinds only benefit from the cache reset.
      foreach (var touched_parent in touched_parents.Distinct())
      {
        if (touched_parent is Event)
          Thumbnails_EventCoverAndDates((Event)touched_parent);
        if (touched_parent is Album)
          Thumbnails_AlbumGet((Album)touched_parent);
      }

      ResetCache();
    }

    private void InstanceExecutor_PictureFile_MarkDeletedEvent(Event @event)
    {
      // A deleted event leaves the events set and the last import; its trash entry points to the
      // events set as parent.
      linkManager.RemoveFromContainers(@event, EventsSet);
      linkManager.RemoveFromContainers(@event, LastImport);

      var trash = Fabric.ConstructTrashObject();
      trash.DeletedObjectID = @event.ObjID;
      trash.Parent = EventsSet.ObjID;
    }

    /// <summary>
    /// Detaches the album from its folder and records that folder as the trash parent, or 0 when it
    /// has none. The album's file links stay, so a restore can bring its contents back.
    /// </summary>
    private void InstanceExecutor_MarkDeletedParentBasedObject(PictureFileParent album)
    {
      var link = Folder_GetParentFolderOfAlbum(album);
      if (link != null)
      {
        _library.Links.RemoveAll(l => l.Type == LinkType.Album_To_Folder && l.B == link.ObjID && l.A == album.ObjID);
      }
      var trash = Fabric.ConstructTrashObject();
      trash.DeletedObjectID = album.ObjID;
      trash.Parent = link != null ? link.ObjID : 0;
    }

    /// <summary>
    /// Same steps as the PictureFileParent overload, for smart albums.
    /// </summary>
    private void InstanceExecutor_MarkDeletedParentBasedObject(SmartAlbum album)
    {
      var link = Folder_GetParentFolderOfAlbum(album);

      if (link != null)
        _library.Links.RemoveAll(l => l.Type == LinkType.Album_To_Folder && l.B == link.ObjID && l.A == album.ObjID);

      var trash = Fabric.ConstructTrashObject();
      trash.DeletedObjectID = album.ObjID;
      trash.Parent = link != null ? link.ObjID : 0;
    }

    /// <summary>
    /// The parent is read before RemoveFromContainers so the trash entry can record where the
    /// folder sat. Holiday albums inside the folder are then cleared as well.
    /// </summary>
    private void InstanceExecutor_MarkDeletedFolder(Folder folder)
    {
      var parent = Folder_GetParent(folder);
      linkManager.RemoveFromContainers(folder);

      var trash = Fabric.ConstructTrashObject();
      trash.DeletedObjectID = folder.ObjID;
      trash.Parent = parent.ObjID;

      Executer_RemoveHolidayEntity(folder);
    }

    /// <summary>
    /// Event is tested first so events take the event path instead of the generic parent path.
    /// Unknown types throw ArgumentException, and a null obj fails every test and then throws at
    /// GetType.
    /// </summary>
    internal void InstanceExecutor_DeleteDbSingleObject(DbBase obj)
    {
      if (obj is Event)
        InstanceExecutor_PictureFile_MarkDeletedEvent((Event)obj);
      else if (obj is PictureFileParent)
        InstanceExecutor_MarkDeletedParentBasedObject((PictureFileParent)obj);
      else if (obj is Folder)
        InstanceExecutor_MarkDeletedFolder((Folder)obj);
      else if (obj is SmartAlbum)
        InstanceExecutor_MarkDeletedParentBasedObject((SmartAlbum)obj);
      else
        throw new ArgumentException("Unknown type: " + obj.GetType().ToString());
    }

    /// <summary>
    /// Non-file trash entries are purged one at a time. Files are deduplicated, and a file is
    /// deleted only when its link count is at most its trash-entry count. Example: a file in 2
    /// albums with 2 trash entries is deleted (2 &lt;= 2); with 3 links it is kept.
    /// </summary>
    internal void InstanceExecutor_MarkDeletedTrashObjectsPermanently(IEnumerable<TrashObject> objs)
    {
      var files_counters = new Dictionary<int, int>();
      var trash_objects = new Dictionary<int, TrashObject>();
      foreach (var trash_object in objs.ToList())
      {
        var obj = Obj(trash_object.DeletedObjectID);

        if (obj is PictureFile)
        {
          // Several trash entries for the same file count once here; the first one is kept.
          if (!files_counters.ContainsKey(obj.ObjID) && !trash_objects.ContainsKey(obj.ObjID))
          {
            files_counters.Add(obj.ObjID, 0);
            trash_objects.Add(obj.ObjID, trash_object);
          }
        }
        else
          InstanceExecutor_TrashObjects_MarkDeletedPermanently(trash_object);
      }

      if (files_counters.Count > 0)
      {
        var base_objects_ids = new HashSet<int>(_library.Index.PictureFiles.Keys);
        // Counted before any trash record is removed, so the entries passed in are included in the
        // totals.
        var trash_counters = _library.Records.Values.OfType<TrashObject>().GroupBy(t => t.DeletedObjectID).Select(g => new KeyValuePair<int, int>(g.Key, g.Count())).ToDictionary(k => k.Key, v => v.Value);

        foreach (var pair in _library.Index.PictureFileLinks.Where(kvp => files_counters.Keys.Contains(kvp.Key.A)).ToList())
        {
          files_counters[pair.Key.A] += 1;
        }

        // A file also needs to still be indexed and to have at least one trash record.
        var files_to_trash = files_counters.Keys.Where(id => base_objects_ids.Contains(id) && trash_counters.ContainsKey(id) && files_counters[id] <= trash_counters[id]).Select(id => { PictureFile file; DB.Instance.Index.PictureFiles.TryGetValue(id, out file); return file; }).ToList();

        DeleteFiles(files_to_trash, false, true);
      }

      // Drops every trash entry whose ParentID is one of the purged deleted objects, so children
      // of a purged parent do not stay behind.
      _library.Records.RemoveAll(
          f =>
          {
            // objs is enumerated again for each record, so it must be re-enumerable and yield the
            // same entries each time.
            return f is TrashObject t && objs.ToList().Exists(o => o.DeletedObjectID == t.Parent);
          }
          );
      // The trash records passed in go as well, whether or not their file was purged.
      objs.ToList().ForEach(t => _library.Records.Remove(t.ObjID));
    }

    /// <summary>
    /// Links go first so the parent's files become orphans unless they are linked elsewhere,
    /// trashed or protected. Only then is the parent record dropped.
    /// </summary>
    internal void InstanceExecutor_PictureFileParent_MarkDeletedPermanently(PictureFileParent parent)
    {
      _library.Index.PictureFileLinks.Where(link => link.Key.B == parent.ObjID).ToList().ForEach(link => _library.Index.PictureFileLinks.TryRemove(link.Key, out _));
      Executer_DeleteOrphanedFiles();
      _library.Records.Remove(parent.ObjID);
    }

    /// <summary>
    /// The trash record is always removed. If the target no longer exists, nothing else happens.
    /// Files are deleted only when no link remains at all; links to unresolvable parents still
    /// count. Parents lose their links and folders are purged, both followed by an orphan sweep.
    /// Any other type only loses its trash record.
    /// </summary>
    internal void InstanceExecutor_TrashObjects_MarkDeletedPermanently(TrashObject trash)
    {
      _library.Records.Remove(trash.ObjID);
      if (!_library.Records.ContainsKey(trash.DeletedObjectID) && !_library.Index.PictureFiles.ContainsKey(trash.DeletedObjectID))
        return;

      var obj = Obj(trash.DeletedObjectID);
      if (obj is PictureFile)
      {
        if (_library.Index.PictureFileLinks.Where(link => link.Key.A == obj.ObjID).Select(link => ObjectNullable(link.Key.B) as PictureFileParent).ToList().Count == 0)
          DeleteFiles(new List<PictureFile> { obj as PictureFile }, false, false);
      }
      else if (obj is PictureFileParent)
      {
        _library.Index.PictureFileLinks.Where(link => link.Key.B == obj.ObjID).ToList().ForEach(link => _library.Index.PictureFileLinks.TryRemove(link.Key, out _));
        Executer_DeleteOrphanedFiles();
      }
      else if (obj is Folder)
      {
        InstanceExecutor_Folder_MarkDeletedPermanently((Folder)obj);
        Executer_DeleteOrphanedFiles();
      }
    }

    /// <summary>
    /// Orphans are all indexed files minus those still linked, those referenced by a trash entry
    /// and those protected. Example: a file with no links and no trash entry is deleted, while a
    /// protected one survives.
    /// </summary>
    private void Executer_DeleteOrphanedFiles()
    {
      var linked_files = _library.Index.PictureFileLinks.Select(link => Obj(link.Key.A) as PictureFile).Distinct().ToList();
      var trashed_files = _library.Records.Values.Where(o => o is TrashObject trash && Obj(trash.DeletedObjectID) is PictureFile).Select(o => Obj(((TrashObject)o).DeletedObjectID)).Cast<PictureFile>().ToList();
      IEnumerable<PictureFile> protected_files = Safe_GetAllProtected().Where(p => p is PictureFile).Select(p => (PictureFile)p).ToList();

      IEnumerable<PictureFile> orphans = _library.Index.PictureFiles.Values.Except(linked_files).ToList();
      orphans = orphans.Except(trashed_files).ToList();
      orphans = orphans.Except(protected_files).ToList();

      DeleteFiles(orphans, false, false);
      ResetCache();
    }

    /// <summary>
    /// For non-file albums only the record and any links with the album on the A side are removed.
    /// </summary>
    internal void InstanceExecutor_Album_MarkDeletedPermanently(AlbumBase album)
    {
      if (album is PictureFileParent)
      {
        // Only PictureFileParent albums own file links; other albums are just removed from the
        // records and from folder links.
        _library.Index.PictureFileLinks.Where(link => link.Key.B == album.ObjID).ToList().ForEach(link => _library.Index.PictureFileLinks.TryRemove(link.Key, out _));
      }
      _library.Records.Remove(album.ObjID);
      _library.Links.RemoveAll(l => l.A == album.ObjID);
    }
  }
}
