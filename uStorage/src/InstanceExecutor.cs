/*
 * Carries out operations on one Instance library: it looks up objects by id or path, adds and
 * deletes picture files, merges albums, reads the date and text indexes, writes thumbnails and
 * metadata, and holds the library's task queue. Picture files live in Index.PictureFiles keyed by
 * object id, and Index.IdsByKey maps lowercased full paths to those ids, so adding or removing a
 * file must update both maps. An added file goes through a create command, is registered under a
 * DBSessionWrite, gets its path mapped and its thumbnail and metadata written, and is then passed
 * to the live albums and counted in DbLog. Properties such as Trash or the web album sets scan the
 * records by type on every read.
 */
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uCoreServices.Interfaces;
using uCoreServices.IO;
using uCoreServices.TreeView;
using uPhoto;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.Data.SmartAlbumValues;
using uStorage.ViewModel;
using Size = System.Drawing.Size;

namespace uStorage;

public partial class InstanceExecutor
{
    /// <summary>
    /// Set once by the constructor; every accessor reads through it.
    /// </summary>
    private Instance _library;
    /// <summary>
    /// Built in the constructor with references back to the library and this executor.
    /// </summary>
    internal LinkManager          linkManager;
    /// <summary>
    /// Static and shared by all executors; the constructor assigns it only while it is still null,
    /// so a value set earlier is kept.
    /// </summary>
    public static IDBToBusinessLogic DBToBusinessLogic;

    /// <summary>
    /// Starts as FirstCover; callers may replace it to change how a cover is built from a list of
    /// objects.
    /// </summary>
    public Func<List<DbBase>, byte[]> BuildFolderCover;

    public object _syncRoot = new object();

    private VirtualFolderNode foldersNode = new VirtualFolderNode()
    {
        Nodes = new List<ITreeNode>(),
        Name = TR.Tree.FOLDERS,
        NodeKind = uTreeNodeKind.Folders,
        Customizable = true
    };

    internal Dictionary<PictureFile, string> keywordsTextCache = new Dictionary<PictureFile, string>();

    /// <summary>
    /// Every key is seeded with zero so that reading any listed type through the indexer never
    /// throws.
    /// </summary>
    public Dictionary<CollectionType, int> MediaTypesCache = new Dictionary<CollectionType, int>()
    {
        { CollectionType.Photos, 0 },
        { CollectionType.Videos, 0 },
        { CollectionType.RawPhotos, 0 },
        { CollectionType.JpegPhotos, 0 },
        { CollectionType.PngPhotos, 0 },
        { CollectionType.HeicPhotos, 0 },
        { CollectionType.TiffPhotos, 0 },
        { CollectionType.GifPhotos, 0 },
        { CollectionType.Favorites, 0 },
        { CollectionType.LivePhotos, 0 },
        { CollectionType.Screenshots, 0 },
        { CollectionType.Selfies, 0 },
        { CollectionType.Panoramas, 0 },
        { CollectionType.Bursts, 0 },
        { CollectionType.Documents, 0 }
    };

    public InstanceExecutor(Instance instance)
    {
        _library = instance;
        // Replaces the initialized cache, so each new executor starts with an empty keyword text
        // cache.
        keywordsTextCache = new Dictionary<PictureFile,string>();
        linkManager = new LinkManager()
        {
            library = instance,
            executor = this
        };
        // Registers this executor as Fabric.Executor; a later executor overwrites it.
        Fabric.Executor = this;
        // Covers come from the stored thumbnails until the program registers its own renderer.
        DBToBusinessLogic ??= new StoredThumbnails();
        BuildFolderCover = FirstCover;
    }

    public Instance Library => _library;

    /// <summary>
    /// The root is the A side of the folder-inside-folder link whose B is 0; First throws when no
    /// such link exists.
    /// </summary>
    public Folder RootFolder => (Folder)Library.Links.First(link => link.Type == LinkType.FolderA_Inside_FolderB && link.B == 0).GetA;

    /// <summary>
    /// Each of these lookups scans all records on every read and returns the first record of that
    /// type, or null when none exists.
    /// </summary>
    public Last12MonthsQueryAlbum Last12MonthsQueryAlbum =>
        (Last12MonthsQueryAlbum)_library.GetRecords().FirstOrDefault(obj => obj is Last12MonthsQueryAlbum);

    public TaggedQueryAlbum TaggedQueryAlbum =>
        (TaggedQueryAlbum)_library.GetRecords().FirstOrDefault(obj => obj is TaggedQueryAlbum);

    public FavoritesQueryAlbum FavoritesQueryAlbum =>
        (FavoritesQueryAlbum)_library.GetRecords().FirstOrDefault(obj => obj is FavoritesQueryAlbum);

    public FlickrAlbumsSet FlickrAlbumsSet =>
        (FlickrAlbumsSet)_library.GetRecords().FirstOrDefault(obj => obj is FlickrAlbumsSet);

    public GoogleAlbumsSet GoogleAlbumsSet =>
        (GoogleAlbumsSet)_library.GetRecords().FirstOrDefault(obj => obj is GoogleAlbumsSet);

    public SmugMugAlbumsSet SmugMugAlbumsSet =>
        (SmugMugAlbumsSet)_library.GetRecords().FirstOrDefault(obj => obj is SmugMugAlbumsSet);

    public IEnumerable<PictureFileParent> AllSharedAlbums
    {
        get
        {
            // Built fresh on each read, in the order Flickr, then Google, then SmugMug.
            List<PictureFileParent> resultList = [..Flickr_GetAlbums()];
            resultList.AddRange(Google_GetAlbums());
            resultList.AddRange(Smugmug_GetAlbums());
            return resultList;
        }
    }

    public Trash Trash => (Trash)_library.GetRecords().FirstOrDefault(obj => obj is Trash);

    public EventSet EventsSet => (EventSet)_library.GetRecords().FirstOrDefault(obj => obj is EventSet);

    public SafeSet SafeSet => (SafeSet)_library.GetRecords().FirstOrDefault(obj => obj is SafeSet);

    public EventSet_LastImport LastImport =>
        (EventSet_LastImport)_library.GetRecords().FirstOrDefault(obj => obj is EventSet_LastImport);

    public List<Album> Albums => _library.GetRecords().OfType<Album>().ToList();

    public List<LiveAlbum> LiveAlbums => _library.GetRecords().OfType<LiveAlbum>().ToList();

    public IEnumerable<RemovableFile> PhotosFromMemoryCards => _library.Index.RemovableFiles;

    /// <summary>
    /// Interlocked makes concurrent callers get distinct ids: a counter at 41 gives 42 to the first
    /// caller and 43 to the next.
    /// </summary>
    internal int NewObjectId() => Interlocked.Increment(ref _library.Counter);

    /// <summary>
    /// A null description is stored as an empty string; an unchanged description returns early so
    /// the two follow-up updates run only on a real change.
    /// </summary>
    internal void DbPhysical_SetDescription(DbPhysical physic, string description)
    {
        description ??= string.Empty;

        if (description.Equals(physic.Description)) return;

        physic.Description = description;
        // The old text index entries are removed before the new description is indexed, so stale
        // words do not stay searchable.
        Del_Ndx_LocationKeyWords(physic);
        Add_Ndx_StringToLocation(physic, description);
    }


    /// <summary>
    /// Files inside closed safes are filtered out through WithoutClosedSafes.
    /// </summary>
    public IEnumerable<PictureFile> FilesWithOutProtected() => WithoutClosedSafes(_library.Index.PictureFiles.Values);

    public void ChangeConstraint(string oldConstraint, PictureFile pf)
    {
        // The old path key is dropped even if it is unknown; the new path is added only when it is
        // not already mapped, so an existing mapping to another id is kept.
        _library.Index.IdsByKey.Remove(oldConstraint.ToLower(), out _);
        if (!_library.Index.IdsByKey.ContainsKey(pf.FullFilePath.ToLower()))
        {
            _library.Index.IdsByKey.TryAdd(pf.FullFilePath.ToLower(), pf.ObjID);
        }
    }

    public bool IsPictureFileExists(int id) => _library.Index.PictureFiles.ContainsKey(id);

    /// <summary>
    /// Throws KeyNotFoundException for an unknown id; IsPictureFileExists checks first.
    /// </summary>
    public PictureFile GetPictureFileByID(int id) => _library.Index.PictureFiles[id];

    /// <summary>
    /// Lowercases the path for lookup and returns null for an unknown path; a path key whose id is
    /// missing from PictureFiles throws.
    /// </summary>
    public PictureFile GetPictureFileByPath(string path) => !_library.Index.IdsByKey.ContainsKey(path.ToLower())
        ? null
        : _library.Index.PictureFiles[_library.Index.IdsByKey[path.ToLower()]];

    /// <summary>
    /// The camera models are the keys of TextIndex, unsorted.
    /// </summary>
    public List<string> GetAllCameraModels() => _library.Index.TextIndex.Keys.ToList();

    public void GetMinMaxDate_PictureFile(out DateTime min, out DateTime max)
    {
        // Both outputs stay DateTime.MinValue when DateIndex is empty; otherwise they are the
        // smallest and largest keys.
        min = DateTime.MinValue;
        max = DateTime.MinValue;

        if (_library.Index.DateIndex.Keys.Count <= 0) return;
        
        min = _library.Index.DateIndex.Keys.Min();
        max = _library.Index.DateIndex.Keys.Max();
    }

    public PictureFile sCheckFileBeforeAdd(FileInfoExt fileInfo)
    {
        // Looks the lowercased full name up in IdsByKey and returns the indexed file, or null when
        // the path is not known.
        return _library.Index.IdsByKey.TryGetValue(fileInfo.FullName.ToLower(), out int FID) ? _library.Index.PictureFiles[FID] : null;
    }

    public static PictureFile ExtractOneFile(FileInfoExt fi)
    {
        PictureFile file;
        // Only a detected MP4 goes to the video create command; every other format becomes a
        // picture file. Each command builds the object in Redo and hands it back through
        // GetReturnValue.
        if (FileSystem.FastDetectFileFormat(fi) == BinaryFormat.MP4)
        {
            var OC = new VideoFile_CreateNew(fi);
            OC.Redo();
            file = OC.GetReturnValue();
        }
        else
        {
            var OC = new PictureFile_CreateNew(fi);
            OC.Redo();
            file = OC.GetReturnValue();
        }

        return file;
    }

    public PictureFile sAddFile(FileInfoExt fileInfo, FileImportResult cmd, out bool existing)
    {
        existing = false;
        // A null import result adds nothing and returns null, with existing left false.
        if (cmd == null)
            return null;

        // A path that is already indexed returns the stored file with existing set to true, and
        // nothing is rewritten.
        if (_library.Index.IdsByKey.TryGetValue(fileInfo.FullName.ToLowerInvariant(), out var FID))
        {
            existing = true;
            return _library.Index.PictureFiles[FID];
        }

        var file = ExtractOneFile(fileInfo);
        using (new DBSessionWrite())
        {
            // Add throws if the ObjID is already a key; the first-path id is taken from the file's
            // directory within the same write session.
            _library.Index.PictureFiles.Add(file.ObjID, file);
            file.FirstpathId = _library.Index.EnsureFirstPath(fileInfo.DirectoryName).ID;
        }

        _library.Index.IdsByKey.TryAdd(fileInfo.FullName.ToLowerInvariant(), file.ObjID);

        // The import result supplies the metadata, the video metadata, the thumbnail stream and
        // the face chips; rewrite is true.
        PictureFile_WriteThumbAndMetadata(file, fileInfo, true, cmd.Metadata, cmd.VideoMetadata, cmd.MemoryStream, cmd.FaceChips);
        LiveAlbums_AddFile(file);
        // The added file is no command: the log counts it, so the library knows it has it to save.
        DB.DBInstance.DbLog.Put();
        return file;
    }

    public void sDeleteFileConstraint(PictureFile file)
    {
        // Only the path key and the PictureFiles entry are removed; the other indexes are left as
        // they are.
        _library.Index.IdsByKey.Remove(file.FullFilePath.ToLower(), out _);
        _library.Index.PictureFiles.Remove(file.ObjID);
    }

    /// <summary>
    /// The public overload drops each file's index entries and does not reset the cache.
    /// </summary>
    public void DeleteFiles(IEnumerable<PictureFile> files) => DeleteFiles(files, false, true);

    /// <summary>
    /// Order matters: faces are deleted while each file still lists them, then the files are
    /// unflagged, their links and objects dropped, and only then their Faces collections cleared. With
    /// needDrop each file is first passed to Del_Ndx_PictureFileObject.
    /// </summary>
    internal void DeleteFiles(IEnumerable<PictureFile> aProcessed, bool softMode, bool needDrop)
    {
        if (needDrop)
        {
            aProcessed.ForEach(Del_Ndx_PictureFileObject);
        }

        // The ids are collected once so that every later removal checks membership in a set.
        var HashedID = new HashSet<int>(aProcessed.Select(obj => obj.ObjID).Distinct());

        // Files with null Faces contribute nothing, and face ids no longer in Index.Faces are
        // skipped.
        List<Face> Faces = aProcessed.SelectMany(file => file.Faces ?? new HashSet<int>())
            .Where(_library.Index.Faces.ContainsKey).Select(id => _library.Index.Faces[id]).ToList();
        Faces_Delete(Faces, aProcessed);

        aProcessed.ForEach(obj => obj.tagged = false);

        // Only links where a deleted file is the A side are removed.
        _library.Links.RemoveAll(link => HashedID.Contains(link.A));
        _library.Records.RemoveAll(obj => HashedID.Contains(obj.ID));
        // Pictures are kept in the index, not among the records: their album and event links and
        // the pictures themselves are dropped there.
        foreach (var link in _library.Index.PictureFileLinks.Keys.Where(l => HashedID.Contains(l.A)).ToList())
            _library.Index.PictureFileLinks.TryRemove(link, out _);
        // ToList takes a snapshot before each file's path key and index entry are removed.
        aProcessed.ToList().ForEach(sDeleteFileConstraint);
        _library.Index.RemovableFiles.RemoveWhere(obj => HashedID.Contains(obj.ID));

        aProcessed.ForEach(obj => obj.Faces?.Clear());

        // Only soft mode resets the cache afterwards.
        if (softMode)
            ResetCache();
    }

    public List<IThumbObject> GetPicturesByDates(DateTime start, DateTime end)
    {
        List<IThumbObject> PreparedForViewModel = new();

        // Every DateIndex key is scanned; start and end are both inclusive, and null entries are
        // skipped.
        foreach (var key in _library.Index.DateIndex.Keys)
        {
            if (key >= start && key <= end && _library.Index.DateIndex[key] != null)
            {
                PreparedForViewModel.AddRange(_library.Index.DateIndex[key]
                    .Select(it => DateIndexEntryObject(it))
                    .Where(obj => obj is not PictureFile { IsRemoved: true })
                    .Cast<IThumbObject>());
            }
        }

        return PreparedForViewModel;
    }

    public List<IThumbObject> GetPicturesByDates_New(DateTime start, DateTime end)
    {
        List<IThumbObject> PreparedForViewModel = new();

        foreach (var key in _library.Index.DateIndex.Keys)
        {
            if (key >= start && key <= end && _library.Index.DateIndex[key] != null)
            {
                // Same scan as GetPicturesByDates, but each entry is resolved through
                // DateIndexEntryObject_New.
                PreparedForViewModel.AddRange(_library.Index.DateIndex[key]
                    .Select(it => DateIndexEntryObject_New(it))
                    .Where(obj => obj is not PictureFile { IsRemoved: true })
                    .Cast<IThumbObject>());
            }
        }

        return PreparedForViewModel;
    }

    internal void MergeAlbums(Album myAlbum, List<Album> plural)
    {
        var aID = plural.Select(obj => obj.ID).ToHashSet();
        // Each picture link into a merged album is removed and re-added pointing at myAlbum.
        // TryAdd ignores a pair that already exists, so a picture found in two merged albums ends
        // up with a single link.
        foreach (var k in _library.Index.PictureFileLinks.Where(kp => aID.Contains(kp.Key.B)).ToList())
        {
            _library.Index.PictureFileLinks.TryRemove(k);
            _library.Index.PictureFileLinks.TryAdd(new Link_PictureFile_To_Parent(k.Key.A, myAlbum.ID), 0);
        }


        foreach (var ax in plural)
        {
            // The merged albums' records are removed after their picture links have been moved.
            Library.Records.Remove(ax.ID);

            // The merged album is gone, so every link where it is the A side (its folder link) is
            // dropped.
            Library.Links.RemoveAll(link => link.A == ax.ID);
        }
    }

    /// <summary>
    /// Reads the keyword index of the global DB.Instance, not of _library.
    /// </summary>
    public List<string> GetKeywords() => DB.Instance.Index.KeywordIndex.Keys.ToList();

    public int GetFilesCount() => _library.Index.PictureFiles.Count;

    public List<BaseValue> SmartAlbum_GetCameraModels()
    {
        // Camera models are sorted by name and wrapped as CameraValue.
        return _library.Index.TextIndex.Keys
            .OrderBy(obj => obj)
            .Select(obj => (BaseValue)new CameraValue
            {
                Value = obj
            })
            .ToList();
    }

    /// <summary>
    /// Runs over all files in parallel; distinct lens models, null included, are wrapped as
    /// LensValue and sorted by value.
    /// </summary>
    public List<BaseValue> SmartAlbum_GetLens() => _library.Index.PictureFiles.Values.AsParallel()
        .Select(obj => obj.LensModel)
        .Distinct()
        .Select(obj => (BaseValue)new LensValue
        {
            Value = obj
        })
        .OrderBy(obj => obj.Value).ToList();

    public DbPhysical GetObjectParent(DbPhysical obj)
    {
        // The checks run in order and the first match wins: events have no parent, and each web
        // album returns its set before the general album rule is tried.
        if (obj is Event) return null;

        if (obj is FlickrAlbum) return FlickrAlbumsSet;
        if (obj is GoogleAlbum) return GoogleAlbumsSet;
        if (obj is SmugMugAlbum) return SmugMugAlbumsSet;

        // For an album, the parent is the folder of its album-to-folder link (the album is the A
        // side); First throws if none exists.
        if (obj is AlbumBase)
        {
            var l = Library.Links.Where(link => link.A == obj.ID && link.Type == LinkType.Album_To_Folder);
            return (Folder)l.Select(link => link.GetB).First();
        }

        // A folder's parent comes from Folder_GetParent; any other type has none.
        if (obj is Folder) return Folder_GetParent(obj as Folder);

        return null;
    }

    /// <summary>
    /// Stores are searched in a fixed order (records, picture files, first paths, locations,
    /// persons, faces), so an id present in two stores resolves to the earlier one. A miss throws
    /// ArgumentException.
    /// </summary>
    public DbBase Obj(int id)
    {
        FirstPath fp;
        if (_library.Records.TryGetValue(id, out var obj))
            return obj;
        if (_library.Index.PictureFiles.TryGetValue(id, out PictureFile pf))
            return pf;
        if ((fp = _library.Index.GetFirstPath(id)) != null)
            return fp;
        if (_library.Index.Locations.TryGetValue(id, out Location location))
            return location;
        if (_library.Index.Persons.TryGetValue(id, out Person person))
            return person;
        if (Library.Index.Faces.TryGetValue(id, out Face face))
            return face;

        throw new ArgumentException("");
    }

    /// <summary>
    /// Searches only the faces index and throws ArgumentException for an unknown id.
    /// </summary>
    public DbBase ObjFace(int id)
    {
        if (Library.Index.Faces.TryGetValue(id, out Face face))
            return face;

        throw new ArgumentException("");
    }

    /// <summary>
    /// Same search order as Obj, but a miss returns null instead of throwing.
    /// </summary>
    public DbBase ObjectNullable(int id)
    {
        FirstPath fp;
        if (_library.Records.TryGetValue(id, out var obj))
            return obj;
        if (_library.Index.PictureFiles.TryGetValue(id, out PictureFile pf))
            return pf;
        if ((fp = _library.Index.GetFirstPath(id)) != null)
            return fp;
        if (_library.Index.Locations.TryGetValue(id, out Location location))
            return location;
        if (_library.Index.Persons.TryGetValue(id, out Person person))
            return person;
        if (Library.Index.Faces.TryGetValue(id, out Face face))
            return face;

        return null;
    }

    public IEnumerable<Event> TimelineEvents_GetExcluded() => linkManager.ExcludedFromTimeline();

    internal bool PictureFile_WriteThumbAndMetadata(
        PictureFile  file,
        FileInfoExt  fileInfo,
        bool         rewrite,
        GraphicProcessor.MetaData_GeneralItem metadataItem,
        GraphicProcessor.MetaData_VideoItem   videoMetaDataItem,
        MemoryStream           pThumb,
        Dictionary<GraphicProcessor.MetaData_Face, byte[]> faceChips)
    {
        // Questa metodo non è fatto per lavorare anche se fallisce la generazione della immagine
        if (pThumb == null || pThumb.CanRead == false || pThumb.Length == 0)
        {
            // The stream is disposed even on an early return, so the caller must not use it
            // afterwards.
            pThumb?.Dispose();
            return false;
        }

        var ok = ThumbnailsEngine.WriteThumbnail(pThumb, file.ObjID);
        // The length and xxHash are taken from the stream before it is disposed; they are already
        // set when a failed write returns false below.
        file.ThumbnailLength = pThumb.Length;
        file.Hash = FileUtilite.GetxxHash(pThumb);
        pThumb.Dispose();

        if (ok == false)
            return false;

        {
            if (rewrite)
            {
                // When the file already has metadata, the date, keyword and camera entries are
                // removed while the old values are still in place, then re-added from the new
                // metadata. The reverse order would leave stale index entries behind.
                if (file.MetaDataArray != null)
                {
                    Del_Ndx_PictureFileDate(file, file.CreationTime);
                    Del_Ndx_KeyWordsToPictureFile(file);
                    Del_Ndx_CameraModelToPictureFile(file);

                    file.MetaDataArray = metadataItem;
                    Add_Ndx_PictureFileDate(file, file.CreationTime);
                    Add_Ndx_KeyWordsToPictureFile(file);
                    Add_Ndx_CameraModelToPictureFile(file);
                    PictureFile_SetDescription(file, file.MetaDataArray.Description);
                }

                if (file is VideoFile videoFile) videoFile.MetaDataArrayVideo = videoMetaDataItem;
            }
            else
            {
                // Without rewrite the new metadata is set directly and the old index entries are
                // not touched.
                file.MetaDataArray = metadataItem;
                PictureFile_SetDescription(file, file.MetaDataArray.Description);
                if (file is VideoFile) (file as VideoFile).MetaDataArrayVideo = videoMetaDataItem;
            }
        }


        // Face Recognition
        if (file is not VideoFile)
        {
            List<FileFaceChange> Delta;
            using (new DBSessionWrite())
            {
                // Face and location changes are computed inside one write session; the face chips
                // are written afterwards from the returned Delta.
                Delta = Add_Ndx_FileFaceChanges(file);
                Add_Ndx_FileLocationChanges(file);
            }

            Thumbnails_WriteFaceChips(file, Delta, faceChips, null);
        }

        // Retag to Shell the Original Creation Date.
        file.SetFileTimeAttributes(fileInfo.FullName);


        // The sidecar state and its last write time are recorded only when a sidecar FileInfoExt
        // is returned.
        FileInfoExt XMP = FileInfoExt.GetXMPSidecar(fileInfo);
        if (XMP != null)
        {
            file.SidecarXMPPresent = XMP.Exists;
            file.logoDate          = XMP.LastWriteTime;
        }

        return true;
    }


    /// <summary>
    /// Only caption, description, keywords and rating are copied from the sidecar metadata; the
    /// rest of MetaDataArray is kept, and nothing happens when no sidecar is found.
    /// </summary>
    internal void PictureFile_UpdateFromSidecar(PictureFile file, FileInfoExt fileInfo, GraphicProcessor.MetaData_GeneralItem metadataItem)
    {
        var XMP = FileInfoExt.GetXMPSidecar(fileInfo);
        if (XMP != null)
        {
            file.SidecarXMPPresent = XMP.Exists;
            file.logoDate          = XMP.LastWriteTime;
            // Keyword entries are removed before the keywords are overwritten, then re-added from
            // the new values in a second write session.
            using (new DBSessionWrite()) Del_Ndx_KeyWordsToPictureFile(file);

            file.MetaDataArray.Caption        = metadataItem.Caption;
            file.MetaDataArray.Description    = metadataItem.Description;
            file.MetaDataArray.IPTC_Keywords  = metadataItem.IPTC_Keywords;
            file.MetaDataArray.Rating         = metadataItem.Rating;

            using (new DBSessionWrite())
            {
                PictureFile_SetDescription(file, file.MetaDataArray.Description);
                Add_Ndx_KeyWordsToPictureFile(file);
            }
        }
    }

    public List<PictureFile> GetPictureFiles() => _library.Index.PictureFiles.Values.ToList();
    /// <summary>
    /// Returns a copy, so changes to it do not reach IdsByKey.
    /// </summary>
    public Dictionary<string,int> GetPictureFilesConstraints() => _library.Index.IdsByKey.ToDictionary(obj=>obj.Key,obj=>obj.Value);

    public DBTask Tasks_Deque()
    {
        // Returns null when the queue is null or empty; dequeue runs under a lock on the queue.
        if (_library.TaskQueue != null)
        {
            lock (_library.TaskQueue)
            {
                if (_library.TaskQueue.Count > 0)
                    return _library.TaskQueue.Dequeue();
            }
        }

        return null;
    }

    public void Tasks_Enqueue(DBTask task)
    {
        if (_library.TaskQueue != null)
        {
            // Locks on the same queue object as Tasks_Deque; nothing is queued when TaskQueue is
            // null.
            lock (_library.TaskQueue)
            {
                _library.TaskQueue.Enqueue(task);
            }
        }
    }

    /// <summary>
    /// Removes every queued task sharing the given task's yX value by building a new queue, which
    /// replaces _library.TaskQueue.
    /// </summary>
    public void Tasks_Discard(DBTask task)
    {
        if (_library.TaskQueue != null)
        {
            // Every queued task and the given task are cast to WebAlbumUploadTask, and only the
            // tasks whose WebAlbumId differs from the given task's are kept, in their original
            // order.
            var IQ = _library.TaskQueue.ToList().Where(tx => ((WebAlbumUploadTask)tx).WebAlbumId != ((WebAlbumUploadTask)task).WebAlbumId);
            _library.TaskQueue = new Queue<DBTask>(IQ);
        }
    }

    /// <summary>
    /// Stores the task as the library's CurrentTask.
    /// </summary>
    public void Tasks_SetCurrent(DBTask task) => _library.CurrentTask = task;
    public void Tasks_Clear() => _library.TaskQueue.Clear();
}
