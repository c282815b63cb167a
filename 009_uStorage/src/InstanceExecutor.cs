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
    private Instance yr;
    internal aq          ys;
    public static IDBToBusinessLogic DBToBusinessLogic;

    public Func<List<DbBase>, byte[]> BuildFolderCover;

    public object _syncRoot = new object();

    private VirtualFolderNode yt = new VirtualFolderNode()
    {
        Nodes = new List<ITreeNode>(),
        Name = TR.Tree.FOLDERS,
        NodeKind = uTreeNodeKind.Folders,
        Customizable = true
    };

    internal Dictionary<PictureFile, string> yu = new Dictionary<PictureFile, string>();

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
        yr = instance;
        yu = new Dictionary<PictureFile,string>();
        ys = new aq()
        {
            lo = instance,
            lp = this
        };
        Fabric.Executor = this;
    }

    public Instance Library => yr;

    public Folder RootFolder => (Folder)Library.yh.First(link => link.dM == LinkType.Root).GetA;

    public Last12MonthsQueryAlbum Last12MonthsQueryAlbum =>
        (Last12MonthsQueryAlbum)yr.ber().FirstOrDefault(obj => obj is Last12MonthsQueryAlbum);

    public TaggedQueryAlbum TaggedQueryAlbum =>
        (TaggedQueryAlbum)yr.ber().FirstOrDefault(obj => obj is TaggedQueryAlbum);

    public FavoritesQueryAlbum FavoritesQueryAlbum =>
        (FavoritesQueryAlbum)yr.ber().FirstOrDefault(obj => obj is FavoritesQueryAlbum);

    public FlickrAlbumsSet FlickrAlbumsSet =>
        (FlickrAlbumsSet)yr.ber().FirstOrDefault(obj => obj is FlickrAlbumsSet);

    public GoogleAlbumsSet GoogleAlbumsSet =>
        (GoogleAlbumsSet)yr.ber().FirstOrDefault(obj => obj is GoogleAlbumsSet);

    public SmugMugAlbumsSet SmugMugAlbumsSet =>
        (SmugMugAlbumsSet)yr.ber().FirstOrDefault(obj => obj is SmugMugAlbumsSet);

    public IEnumerable<PictureFileParent> AllSharedAlbums
    {
        get
        {
            List<PictureFileParent> resultList = [..Flickr_GetAlbums()];
            resultList.AddRange(Google_GetAlbums());
            resultList.AddRange(Smugmug_GetAlbums());
            return resultList;
        }
    }

    public Trash Trash => (Trash)yr.ber().FirstOrDefault(obj => obj is Trash);

    public EventSet EventsSet => (EventSet)yr.ber().FirstOrDefault(obj => obj is EventSet);

    public SafeSet SafeSet => (SafeSet)yr.ber().FirstOrDefault(obj => obj is SafeSet);

    public EventSet_LastImport LastImport =>
        (EventSet_LastImport)yr.ber().FirstOrDefault(obj => obj is EventSet_LastImport);

    public List<Album> Albums => yr.ber().OfType<Album>().ToList();

    public List<LiveAlbum> LiveAlbums => yr.ber().OfType<LiveAlbum>().ToList();

    public IEnumerable<RemovableFile> PhotosFromMemoryCards => yr.yp.iz;

    /// <summary>
    /// Atomic increment, so concurrent callers each get a distinct value.
    /// </summary>
    internal int yv() => Interlocked.Increment(ref yr.yk);

    /// <summary>
    /// A null path is stored as an empty string; an unchanged path returns early so the two
    /// follow-up updates run only on a real change.
    /// </summary>
    internal void yv(DbPhysical physic, string newPath)
    {
        newPath ??= string.Empty;

        if (newPath.Equals(physic.sj)) return;

        physic.sj = newPath;
        yv(physic);
        yw(physic, newPath);
    }


    public IEnumerable<PictureFile> FilesWithOutProtected() => bfi(yr.yp.ir.Values);

    /// <summary>
    /// Path keys are kept lowercase; the new path is added only if no other file already holds it,
    /// so an existing owner is never overwritten.
    /// </summary>
    public void ChangeConstraint(string oldConstraint, PictureFile pf)
    {
        yr.yp.ja.Remove(oldConstraint.ToLower(), out _);
        if (!yr.yp.ja.ContainsKey(pf.FullFilePath.ToLower()))
        {
            yr.yp.ja.TryAdd(pf.FullFilePath.ToLower(), pf.ObjID);
        }
    }

    public bool IsPictureFileExists(int id) => yr.yp.ir.ContainsKey(id);

    public PictureFile GetPictureFileByID(int id) => yr.yp.ir[id];

    /// <summary>
    /// Lowercases the path for lookup and returns null for an unknown path; a path key whose id is
    /// missing from ir throws.
    /// </summary>
    public PictureFile GetPictureFileByPath(string path) => !yr.yp.ja.ContainsKey(path.ToLower())
        ? null
        : yr.yp.ir[yr.yp.ja[path.ToLower()]];

    public List<string> GetAllCameraModels() => yr.yp.ix.Keys.ToList();

    /// <summary>
    /// With no dated entries both outputs stay DateTime.MinValue, which callers must treat as no
    /// range.
    /// </summary>
    public void GetMinMaxDate_PictureFile(out DateTime min, out DateTime max)
    {
        min = DateTime.MinValue;
        max = DateTime.MinValue;

        if (yr.yp.iv.Keys.Count <= 0) return;
        
        min = yr.yp.iv.Keys.Min();
        max = yr.yp.iv.Keys.Max();
    }

    public PictureFile sCheckFileBeforeAdd(FileInfoExt fileInfo)
    {
        return yr.yp.ja.TryGetValue(fileInfo.FullName.ToLower(), out int FID) ? yr.yp.ir[FID] : null;
    }

    public static PictureFile ExtractOneFile(FileInfoExt fi)
    {
        PictureFile file;
        if (FileSystem.FastDetectFileFormat(fi) == BinaryFormat.MP4)
        {
            var OC = new VideoFile_CreateNew(fi);
            OC.Redo();
            file = OC.of();
        }
        else
        {
            var OC = new PictureFile_CreateNew(fi);
            OC.Redo();
            file = OC.of();
        }

        return file;
    }

    /// <summary>
    /// Paths are matched case-insensitively; an already catalogued path returns the stored file
    /// with existing set to true and nothing is rebuilt. A null cmd returns null before any lookup.
    /// </summary>
    public PictureFile sAddFile(FileInfoExt fileInfo, FileImportResult cmd, out bool existing)
    {
        existing = false;
        if (cmd == null)
            return null;

        if (yr.yp.ja.TryGetValue(fileInfo.FullName.ToLowerInvariant(), out var FID))
        {
            existing = true;
            return yr.yp.ir[FID];
        }

        var file = ExtractOneFile(fileInfo);
        using (new DBSessionWrite())
        {
            // The file is registered by id inside the write session, but its path key is added
            // after the session, so for a short time the id exists without a path entry.
            yr.yp.ir.Add(file.ObjID, file);
            file.ud = yr.yp.ji(fileInfo.DirectoryName).sh;
        }

        yr.yp.ja.TryAdd(fileInfo.FullName.ToLowerInvariant(), file.ObjID);

        yv(file, fileInfo, true, cmd.Metadata, cmd.VideoMetadata, cmd.MemoryStream, cmd.FaceChips);
        return file;
    }

    public void sDeleteFileConstraint(PictureFile file)
    {
        yr.yp.ja.Remove(file.FullFilePath.ToLower(), out _);
        yr.yp.ir.Remove(file.ObjID);
    }

    public void DeleteFiles(IEnumerable<PictureFile> files) => yv(files, false, true);

    /// <summary>
    /// Order matters: faces are deleted while each file still lists them, then the files are
    /// unflagged, their links and objects dropped, and only then their vq collections cleared. With
    /// needDrop each file is first passed to the single-file yv overload.
    /// </summary>
    internal void yv(IEnumerable<PictureFile> aProcessed, bool softMode, bool needDrop)
    {
        if (needDrop)
        {
            aProcessed.ForEach(this.yv);
        }

        // A set of ids keeps the three RemoveAll passes to one lookup per link or object instead
        // of a scan of the whole input.
        var HashedID = new HashSet<int>(aProcessed.Select(obj => obj.ObjID).Distinct());

        List<Face> Faces = aProcessed.SelectMany(file => file.Faces).ToList();
        Faces_Delete(Faces, aProcessed);

        aProcessed.ForEach(obj => obj.uf = false);

        yr.yh.RemoveAll(link => HashedID.Contains(link.A));
        yr.yf.RemoveAll(obj => HashedID.Contains(obj.sh));
        yr.yp.iz.RemoveWhere(obj => HashedID.Contains(obj.sh));

        aProcessed.ForEach(obj => obj.vq.Clear());

        if (softMode)
            ResetCache();
    }

    public List<IThumbObject> GetPicturesByDates(DateTime start, DateTime end)
    {
        List<IThumbObject> PreparedForViewModel = new();

        // Both ends of the range are inclusive, and null date buckets are skipped. Files flagged
        // as removed are filtered out.
        foreach (var key in yr.yp.iv.Keys)
        {
            if (key >= start && key <= end && yr.yp.iv[key] != null)
            {
                PreparedForViewModel.AddRange(yr.yp.iv[key]
                    .Select(it => yv(it))
                    .Where(obj => obj is not PictureFile { IsRemoved: true })
                    .Cast<IThumbObject>());
            }
        }

        return PreparedForViewModel;
    }

    public List<IThumbObject> GetPicturesByDates_New(DateTime start, DateTime end)
    {
        List<IThumbObject> PreparedForViewModel = new();

        foreach (var key in yr.yp.iv.Keys)
        {
            if (key >= start && key <= end && yr.yp.iv[key] != null)
            {
                PreparedForViewModel.AddRange(yr.yp.iv[key]
                    .Select(it => yw(it))
                    .Where(obj => obj is not PictureFile { IsRemoved: true })
                    .Cast<IThumbObject>());
            }
        }

        return PreparedForViewModel;
    }

    /// <summary>
    /// Moves every file link from the albums in plural onto myAlbum, then removes those albums.
    /// Each link is removed and re-added because its key holds the parent id.
    /// </summary>
    internal void yv(Album myAlbum, List<Album> plural)
    {
        var aID = plural.Select(obj => obj.sh).ToHashSet();
        foreach (var k in yr.yp.it.Where(kp => aID.Contains(kp.Key.B)).ToList())
        {
            yr.yp.it.TryRemove(k);
            yr.yp.it.TryAdd(new Link_PictureFile_To_Parent(k.Key.A, myAlbum.sh), 0);
        }


        foreach (var ax in plural)
        {
            Library.yf.Remove(ax.sh);

            // Only links where the album is the A side and whose A object is flagged removed are
            // dropped here.
            Library.yh.RemoveAll(link => link.A == ax.sh && link.GetA.isRemoved);
        }
    }

    public List<string> GetKeywords() => DB.Instance.yp.iu.Keys.ToList();

    public int GetFilesCount() => yr.yp.ir.Count;

    public List<BaseValue> SmartAlbum_GetCameraModels()
    {
        return yr.yp.ix.Keys
            .OrderBy(obj => obj)
            .Select(obj => (BaseValue)new CameraValue
            {
                Value = obj,
                Name = obj
            })
            .ToList();
    }

    /// <summary>
    /// Runs in parallel over all files; Distinct keeps a null lens once if some files have none.
    /// </summary>
    public List<BaseValue> SmartAlbum_GetLens() => yr.yp.ir.Values.AsParallel()
        .Select(obj => obj.LensModel)
        .Distinct()
        .Select(obj => (BaseValue)new LensValue
        {
            Value = obj,
            Name = obj
        })
        .OrderBy(obj => obj.Value).ToList();

    public DbPhysical GetObjectParent(DbPhysical obj)
    {
        if (obj is Event) return null;

        if (obj is FlickrAlbum) return FlickrAlbumsSet;
        if (obj is GoogleAlbum) return GoogleAlbumsSet;
        if (obj is SmugMugAlbum) return SmugMugAlbumsSet;

        // For an album, the parent is the first link pointing to it that is either a root link or
        // comes from a Folder; First throws if none exists.
        if (obj is AlbumBase)
        {
            var l = Library.yh.Where(link => link.B == obj.sh
                                             && (link.dM == LinkType.Root || Library.yf[link.A] is Folder));
            return (Folder)l.Select(link => link.GetA).First();
        }

        if (obj is Folder) return Folder_GetParent(obj as Folder);

        return null;
    }

    /// <summary>
    /// Searches the stores in a fixed order and returns the first match, so an id present in two
    /// stores resolves to the earlier one. An unknown id throws, unlike ObjectNullable, which
    /// returns null.
    /// </summary>
    public DbBase Obj(int id)
    {
        if (yr.yf.TryGetValue(id, out var obj))
            return obj;
        if (yr.yp.ir.TryGetValue(id, out PictureFile pf))
            return pf;
        if (yr.yp.ji(id, out FirstPath fp))
            return fp;
        if (yr.yp.jg.TryGetValue(id, out Location gl))
            return gl;
        if (yr.yp.jc.TryGetValue(id, out Person an))
            return an;
        if (Library.yp.jb.TryGetValue(id, out Face an2))
            return an2;

        throw new ArgumentException("");
    }

    public DbBase ObjFace(int id)
    {
        if (Library.yp.jb.TryGetValue(id, out Face an2))
            return an2;

        throw new ArgumentException("");
    }

    public DbBase ObjectNullable(int id)
    {
        if (yr.yf.TryGetValue(id, out var obj))
            return obj;
        if (yr.yp.ir.TryGetValue(id, out PictureFile pf))
            return pf;
        if (yr.yp.ji(id, out FirstPath fp))
            return fp;
        if (yr.yp.jg.TryGetValue(id, out Location gl))
            return gl;
        if (yr.yp.jc.TryGetValue(id, out Person an))
            return an;
        if (Library.yp.jb.TryGetValue(id, out Face an2))
            return an2;

        return null;
    }

    public IEnumerable<Event> TimelineEvents_GetExcluded() => ys.lq();

    internal bool yv(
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
            pThumb?.Dispose();
            return false;
        }

        // The thumbnail is written first, and its length and hash are recorded from the same
        // stream before it is disposed, so they describe the stream that was passed in even when
        // the write reports failure.
        var ok = ThumbnailsEngine.WriteThumbnail(pThumb, file.ObjID);
        file.ThumbnailLength = pThumb.Length;
        file.Hash = FileUtilite.GetxxHash(pThumb);
        pThumb.Dispose();

        if (ok == false)
            return false;

        {
            // When rewriting a file that already has metadata, the date, keyword and camera index
            // entries are removed under the old values before the new metadata is assigned and
            // re-added; swapping the order would leave stale index entries under the old date or
            // keywords.
            if (rewrite)
            {
                if (file.MetaDataArray != null)
                {
                    yv(file, file.CreationTime);
                    yw(file);
                    yv(file);

                    file.MetaDataArray = metadataItem;
                    yw(file, file.CreationTime);
                    Add_Ndx_KeyWordsToPictureFile(file);
                    Add_Ndx_CameraModelToPictureFile(file);
                    PictureFile_SetDescription(file, file.MetaDataArray.Description);
                }

                if (file is VideoFile videoFile) videoFile.MetaDataArrayVideo = videoMetaDataItem;
            }
            else
            {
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
                Delta = bfg(file);
                za(file);
            }

            Thumbnails_WriteFaceChips(file, Delta, faceChips, null);
        }

        // Retag to Shell the Original Creation Date.
        file.SetFileTimeAttributes(fileInfo.FullName);


        // Sidecar presence and write time are set only when a sidecar object is returned;
        // otherwise the previous values are left as they are.
        FileInfoExt XMP = FileInfoExt.GetXMPSidecar(fileInfo);
        if (XMP != null)
        {
            file.SidecarXMPPresent = XMP.Exists;
            file.uc                = XMP.LastWriteTime;
        }

        return true;
    }


    /// <summary>
    /// Refreshes only caption, description, keywords and rating from the new metadata, and only
    /// when an XMP sidecar object is returned; file.MetaDataArray must already be non-null here.
    /// </summary>
    internal void yv(PictureFile file, FileInfoExt fileInfo, GraphicProcessor.MetaData_GeneralItem metadataItem)
    {
        var XMP = FileInfoExt.GetXMPSidecar(fileInfo);
        if (XMP != null)
        {
            file.SidecarXMPPresent = XMP.Exists;
            file.uc                = XMP.LastWriteTime;
            using (new DBSessionWrite()) yw(file);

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

    public List<PictureFile> GetPictureFiles() => yr.yp.ir.Values.ToList();
    public Dictionary<string,int> GetPictureFilesConstraints() => yr.yp.ja.ToDictionary(obj=>obj.Key,obj=>obj.Value);

    /// <summary>
    /// Returns null when the queue is missing or empty; the queue is locked during the count check
    /// and dequeue.
    /// </summary>
    public DBTask Tasks_Deque()
    {
        if (yr.yl != null)
        {
            lock (yr.yl)
            {
                if (yr.yl.Count > 0)
                    return yr.yl.Dequeue();
            }
        }

        return null;
    }

    public void Tasks_Enqueue(DBTask task)
    {
        if (yr.yl != null)
        {
            lock (yr.yl)
            {
                yr.yl.Enqueue(task);
            }
        }
    }

    /// <summary>
    /// Removes every queued task sharing the given task's yX value by building a new queue, which
    /// replaces yr.yl.
    /// </summary>
    public void Tasks_Discard(DBTask task)
    {
        if (yr.yl != null)
        {
            var IQ = yr.yl.ToList().Where(tx => tx.yX != task.yX);
            yr.yl = new Queue<DBTask>(IQ);
        }
    }

    public void Tasks_SetCurrent(DBTask task) => yr.ym = task;
    public void Tasks_Clear() => yr.yl.Clear();
}
