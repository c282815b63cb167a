/*
 * Keeps the library's records, search indexes, cached counts and calendar albums consistent, and
 * supplies statistics and deep copies of albums and folders. The shared state is Library.Records,
 * the Library.Index dictionaries, MediaTypesCache and the thumbnail store in ThumbnailsEngine.
 * Integrity_Report prunes index entries whose files are gone. Integrity_Rebuild clears the name,
 * date, color and keyword indexes and refills them from every file that is not in the trash.
 * BuildCalendar_WriteTable derives year and month albums from DateIndex keys, so it reflects the
 * index as it stands when called. Cloning dispatches by album type and recurses through folders.
 */
using global::System.Collections.Concurrent;
using System.Drawing;

using global::System.Linq;
using uCoreServices;
using uCoreServices.BusinessLogic;
using uCoreServices.TreeView;
using uPhoto;

using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.Data.Interfaces;
namespace uStorage;

public partial class InstanceExecutor
{
    #region task_methods

    public DBTask Tasks_GetCurrent()
    {
        return Library.CurrentTask;
    }

    #endregion

    #region website_methods

    public IEnumerable<WebAccount> WebAccounts_Get()
    {
        return Library.WebAccounts;
    }
    public WebAccountGoogle WebAccounts_GetGmail()
    {
        return Library.GoogleAccount;
    }
    public void WebAccounts_SetGmail(WebAccountGoogle acc)
    {
        Library.GoogleAccount = acc;
    }
    public void WebAccounts_Add(WebAccount account)
    {
        Library.WebAccounts.Add(account);
    }
    public void WebAccounts_Remove(WebAccount account)
    {
        Library.WebAccounts.Remove(account);
    }
    #endregion

    /// <summary>
    /// Despite the name, this changes data. It drops trash records whose deleted object exists
    /// neither in Records nor in PictureFiles. It removes ids of missing files from every keyword,
    /// name, color and date bucket and prunes the album and face id sets. Last, it rechecks each
    /// person's cover.
    /// </summary>
    internal void Integrity_Report()
    {
        // The trash list is materialized before the loop, so Library.Records is not enumerated
        // lazily while entries are removed from it.
        foreach (var del in Trash_GetAllTrashObjects().ToList())
        {
            if (!Library.Records.ContainsKey(del.DeletedObjectID) &&
                !Library.Index.PictureFiles.ContainsKey(del.DeletedObjectID))
            {
                // The trash entry itself (del.ObjID) is removed here, not the object it refers to,
                // which is already absent.
                Library.Records.Remove(del.ObjID);
            }
        }
        foreach (var tag in Library.Index.KeywordIndex.Keys)
        {
            // Only ids are removed, never the tag bucket, so a bucket whose pictures are all gone
            // stays in the index as an empty entry.
            Library.Index.KeywordIndex[tag].Keys.ForEach(id =>
            {
                if (!Library.Index.PictureFiles.ContainsKey(id))
                {
                    Library.Index.KeywordIndex[tag].TryRemove(id, out _);
                }
            });
        }
        foreach (var path in Library.Index.NameIndex.Keys)
        {
            Library.Index.NameIndex[path].Keys.ForEach(id =>
            {
                if (!Library.Index.PictureFiles.ContainsKey(id))
                {
                    Library.Index.NameIndex[path].TryRemove(id, out _);
                }
            });
        }
        foreach (var color in Library.Index.ColorIndex.Keys)
        {
            Library.Index.ColorIndex[color].Keys.ForEach(id =>
            {
                if (!Library.Index.PictureFiles.ContainsKey(id))
                {
                    Library.Index.ColorIndex[color].TryRemove(id, out _);
                }
            });
        }
        foreach (var date in Library.Index.DateIndex.Keys)
        {
            Library.Index.DateIndex[date].Keys.ForEach(id =>
            {
                if (!Library.Index.PictureFiles.ContainsKey(id))
                {
                    Library.Index.DateIndex[date].TryRemove(id, out _);
                }
            });
        }
        // An album id survives if it is either a file or a record, because albums may hold
        // non-file records. Face ids survive only if they are files.
        Library.Index.AlbumPictureIds.RemoveWhere(id => !(Library.Index.PictureFiles.ContainsKey(id) || Library.Records.ContainsKey(id)));
        Library.Index.FacePictureIds.RemoveWhere(id => !Library.Index.PictureFiles.ContainsKey(id));
        foreach (var p in Faces_GetPersons())
        {
            // This runs after all pruning above, so the cover check sees the cleaned indexes.
            Faces_PersonEnsureCover(p, 0);
        }

    }

    internal void Integrity_Rebuild()
    {
        Library.Index.NameIndex.Clear();
        Library.Index.DateIndex.Clear();
        Library.Index.ColorIndex.Clear();
        Library.Index.KeywordIndex.Clear();
        // Maps each trashed object id to its trash entry. Only the key set is used below, as a
        // fast membership test.
        var trash = new Dictionary<int, object>();
        foreach (var del in Trash_GetAllTrashObjects())
        {
            // The guard skips duplicate DeletedObjectIDs, which would otherwise make
            // Dictionary.Add throw.
            if (!trash.ContainsKey(del.DeletedObjectID))
            {
                trash.Add(del.DeletedObjectID, del);
            }
        }
        // Trashed files get no index entries. Every other file is re-indexed and reattached to its
        // GroupAlbumID.
        foreach (var el in Library.Index.PictureFiles.Values)
        {
            if (!trash.ContainsKey(el.ObjID))
            {
                Update_IndexAssociations(el);
                Update_PhysicalAssociations(el, el.GroupAlbumID);
            }
        }
    }


    public FirstPath EnsureFirstPath(string path)
    {
        return Library.Index.EnsureFirstPath(path);
    }

    public void UpdateFirstPath(FirstPath obj, string value)
    {
        obj.RenameTo(value);
    }

    public byte[] GetTumbnailArray(int id)
    {
        return ThumbnailsEngine.GetThumbnailBytes(id);
    }

    /// <summary>
    /// removed counts TrashedIds(). files and totalsize cover every entry in PictureFiles, trashed
    /// ones included.
    /// </summary>
    public (uint files, uint photo, uint videos, uint removed, ulong totalsize) Stat()
    {
        return ((uint)Library.Index.PictureFiles.Count,
            (uint)Library.Index.PictureFiles.Values.Where(x => x is PictureFile).Count(),
        (uint)Library.Index.PictureFiles.Values.OfType<VideoFile>().Count(),
        (uint)TrashedIds().Count,
        (ulong)Library.Index.PictureFiles.Values.Sum(x => x.Size));
    }

    public Dictionary<string, int> StatFormats()
    {
        // GroupBy uses the default string comparer, which is case-sensitive, so ".jpg" and ".JPG"
        // become separate keys with separate counts.
        return Library.Index.PictureFiles.Values.AsParallel().Select(x => x.Extension).GroupBy(x => x).ToDictionary(x => x.Key, x => x.Count());
    }


    /// <summary>
    /// Returns the value last stored by RebuildCachedPictureFilesInfo. It does not change until
    /// that method runs again.
    /// </summary>
    public int Cached_FilesCount { get { return MediaTypesCache[CollectionType.OwnPictures]; } }


    public IEnumerable<Album> AlbumsSet_AlbumsWithoutProtected()
    {
        // Albums inside closed safes are excluded by reference equality through Contains.
        var closedAlbums = Safe_GetAllClosedAlbums();
        return Albums.Where(x => !closedAlbums.Contains(x));
    }


    #region cache_methods

    /// <summary>
    /// Counts media per collection type after removing files in closed safes and trashed files.
    /// Example: 10 files, 2 in closed safes and 1 trashed, leaves 7. If 3 of those 7 are videos,
    /// Movies and Videos are 3 and Pictures is 4.
    /// </summary>
    internal void RebuildCachedPictureFilesInfo()
    {
        HashSet<PictureFile> closedPictures = new HashSet<PictureFile>();
        foreach (var el in Safe_GetAllClosedPictureFiles())
        {
            closedPictures.Add(el);
        }
        // dbWithoutTrash is re-evaluated by each Count below. onlyPictures is materialized once
        // with ToList.
        var dbWithoutTrash = Filter_RemovedTrashedFiles(Library.Index.PictureFiles.Values.Where(x => !closedPictures.Contains(x)));
        {
            var onlyPictures = dbWithoutTrash.Where(x => !x.IsVideo).ToList();
            // Closed pictures were already filtered out, so this count, OwnPicturesFlash and
            // VectorImages all equal the size of dbWithoutTrash.
            MediaTypesCache[CollectionType.OwnPictures] = dbWithoutTrash.Count(x => !closedPictures.Contains(x));
            MediaTypesCache[CollectionType.Movies] = dbWithoutTrash.Count(x => x.IsVideo);
            MediaTypesCache[CollectionType.OwnPicturesFlash] = dbWithoutTrash.Count(x => !closedPictures.Contains(x));
            MediaTypesCache[CollectionType.Pictures] = onlyPictures.Count;
            MediaTypesCache[CollectionType.Videos] = dbWithoutTrash.Count(x => x.IsVideo);
            MediaTypesCache[CollectionType.Audio] = dbWithoutTrash.Count(x => x.FileFormat == uCoreServices.Enumerations.BinaryFormat.Mp3);
            MediaTypesCache[CollectionType.VectorImages] = dbWithoutTrash.Count(x => !closedPictures.Contains(x));
            MediaTypesCache[CollectionType.Jpegs] = onlyPictures.Count(x => x.FileFormat == uCoreServices.Enumerations.BinaryFormat.Jpeg);
            MediaTypesCache[CollectionType.Pngs] = onlyPictures.Count(x => x.FileFormat == uCoreServices.Enumerations.BinaryFormat.Png);
        }

    }
    /// <summary>
    /// Refreshes counts that come from albums, the trash and the safes rather than from the file
    /// scan above.
    /// </summary>
    internal void RebuildCachedInfo()
    {
        MediaTypesCache[CollectionType.PhysicalGroups] = GetContentOfTaggedAlbum().Count;
        MediaTypesCache[CollectionType.Favourites] = GetContentOfFavouritesAlbum().Count;
        MediaTypesCache[CollectionType.Trash] = Trash_Count();
        MediaTypesCache[CollectionType.Secured] = DB.DBInstance.Executor.Safes.Count();



    }


    #endregion

    #region calendar

    public List<CalendarYearQueryAlbum> Calendar_GetYears()
    {
        return Library.Records.Values.OfType<AlbumBase>().OfType<CalendarYearQueryAlbum>().ToList();
    }
    public List<CalendarMonthQueryAlbum> Calendar_GetMonths()
    {
        return Library.Records.Values.OfType<AlbumBase>().OfType<CalendarMonthQueryAlbum>().ToList();
    }
    /// <summary>
    /// The range runs from the first second of the month to its last. For month 2 of a non-leap
    /// year it ends at 23:59:59 on day 28.
    /// </summary>
    public List<PictureFile> CalendarMonth_FilesWithOutProtected(CalendarMonthQueryAlbum obj)
    {
        DateTime start = new DateTime(obj.Year, obj.Month, 1);
        DateTime end = start.AddMonths(1).AddSeconds(-1);
        return OnlyPictures(FilterOutSafed(DB.DBInstance.Executor.GetPicturesByDates(start, end).Cast<PictureFile>())).ToList();
    }
    public void Calendar_BuildAlbums()
    {
        BuildCalendar_WriteTable();
    }
    /// REMOVE NOT UTILIZED/ 
    /// CREATE NOT EXSTING/
    /// ABORT THE IDENTICAL
    internal void BuildCalendar_WriteTable()
    {
        // Each distinct year among DateIndex keys needs one year album.
        HashSet<Int32> yearsInYearAlbumsTable = Library.Index.DateIndex.Select(x => x.Key.Year).Distinct().ToHashSet();

        // Year albums whose year no longer appears in DateIndex are deleted before the existing
        // albums are read back.
        Library.Records.RemoveAll(x => x is CalendarYearQueryAlbum yearAlbum && yearsInYearAlbumsTable.Contains(yearAlbum.Year) == false);



        // This read happens after the removal, so only surviving year albums are compared and
        // refreshed.
        var existingYearAlbums = this.Calendar_GetYears();

        var existingYears = existingYearAlbums.Select(x => x.Year).ToHashSet();
        foreach (var year in yearsInYearAlbumsTable.Where(y => existingYears.Contains(y) == false))
        {
            var alb = Fabric.ConstructCalendarYearQueryAlbum();
            alb.Year = year;
            alb.CoverFileId = this.Calendar_YearGetCoverID(year);
            // The returned stream is disposed at once. The call is made for its side effect of
            // writing the album's thumbnail.
            using var bmp = this.Thumbnails_CalendarGet(alb);

        }

        foreach (var year in existingYearAlbums)
        {

            var coverID = this.Calendar_YearGetCoverID(year.Year);
            if (year.CoverFileId != coverID)
            {
                // Setting the flag makes Thumbnails_CalendarGet redraw the thumbnail even though
                // one is already stored.
                year.UpdateCoverBitmap = true;
                year.CoverFileId = coverID;
                using var bmp = this.Thumbnails_CalendarGet(year);
            }

        }
        // Month albums are keyed by (year, month) pairs, so the same month in different years
        // gives separate albums.
        HashSet<(int, int)> monthAlbumsInTable = Library.Index.DateIndex.Select(x => (x.Key.Year, x.Key.Month)).Distinct().ToHashSet();

        Library.Records.RemoveAll(x => x is CalendarMonthQueryAlbum monthAlbum && monthAlbumsInTable.Contains((monthAlbum.Year, monthAlbum.Month)) == false);

        var existingMonthAlbums = Library.Records.Values.OfType<AlbumBase>().OfType<CalendarMonthQueryAlbum>().ToList();
        var existingMonths = existingMonthAlbums.Select(x => (x.Year, x.Month)).ToHashSet();

        foreach (var month in monthAlbumsInTable.Where(y => existingMonths.Contains(y) == false))
        {
            var alb = Fabric.ConstructCalendarMonthQueryAlbum();
            alb.Year = month.Item1;
            alb.Month = month.Item2;
            alb.CoverFileId = this.Calendar_MonthGetCoverID(month.Item1, month.Item2);
            using var bmp = this.Thumbnails_CalendarGet(alb);

        }

        foreach (var month in existingMonthAlbums)
        {
            var coverID = this.Calendar_MonthGetCoverID(month.Year, month.Month);
            if (month.CoverFileId != coverID)
            {
                month.UpdateCoverBitmap = true;
                month.CoverFileId = coverID;
                using var bmp = this.Thumbnails_CalendarGet(month);
            }

        }
    }
    /// <summary>
    /// Picks the year's cover: the highest Rating wins, and ties go to the earliest
    /// CreationTimeFile. It returns 0 when the year has no pictures. The first pass also records
    /// each picture in DateIndex under its EXIF date, with value month*100+day (month 7, day 4
    /// gives 704).
    /// </summary>
    int Calendar_YearGetCoverID(int year)
    {
        DateTime start = new DateTime(year, 1, 1);
        DateTime end = start.AddYears(1).AddSeconds(-1);
        System.Threading.Tasks.Parallel.ForEach(DB.DBInstance.Executor.GetPicturesByDates(start, end).Cast<PictureFile>(),
         x =>
        {
            var creationDate = x.GetAccurateExifCreationDateProperty(Library);
            if (creationDate.HasValue)
            {
                Library.Index.DateIndex[creationDate.Value].TryAdd(x.ObjID, (uint)(creationDate.Value.Month * 100 + creationDate.Value.Day));
            }

        });


        // The pictures are queried a second time, so the pass above has finished before sorting.
        var list = DB.DBInstance.Executor.GetPicturesByDates(start, end).Cast<PictureFile>().OrderByDescending(x => x.MetaDataArray.Rating).ThenBy(x => x.CreationTimeFile).ToList();
        if (!list.Any())
        {
            return 0;
        }
        else
        {
            return list[0].ObjID;
        }
    }
    /// <summary>
    /// Month version of the year cover. The DateIndex value is the day alone, and ordering is by
    /// Rating only. Because OrderByDescending is stable, equal ratings keep the query's order.
    /// </summary>
    int Calendar_MonthGetCoverID(int year, int month)
    {
        DateTime start = new DateTime(year, month, 1);
        // Last day plus one day minus one second gives 23:59:59 on the month's final day.
        DateTime end = new DateTime(year, month, DateTime.DaysInMonth(year, month));
        end = end.AddDays(1);
        end = end.AddSeconds(-1);

        System.Threading.Tasks.Parallel.ForEach(DB.DBInstance.Executor.GetPicturesByDates(start, end).Cast<PictureFile>(), x =>
        {
            var creationDate = x.GetAccurateExifCreationDateProperty(Library);
            if (creationDate.HasValue)
            {
                Library.Index.DateIndex[creationDate.Value].TryAdd(x.ObjID, (uint)(creationDate.Value.Day));
            }
        });


        var list = DB.DBInstance.Executor.GetPicturesByDates(start, end).Cast<PictureFile>().OrderByDescending(x => x.MetaDataArray.Rating).ToList();
        if (!list.Any())
        {
            return 0;
        }
        else
        {
            return list[0].ObjID;
        }
    }




    #endregion

    /// <summary>
    /// Redraws the thumbnail when none is stored, when UpdateCoverBitmap is set, or when there is
    /// no usable cover. A cover id of 0, or one that does not resolve to a PictureFile, returns
    /// null even if an older thumbnail exists.
    /// </summary>
    public Stream? Thumbnails_CalendarGet(QueryAlbum album)
    {

        bool exists = ThumbnailsEngine.ThumbnailExists(album.ObjID);
        PictureFile? pic = album.CoverFileId > 0 ? ObjectNullable(album.CoverFileId) as PictureFile : null;
        if (exists == false || album.UpdateCoverBitmap || pic == null)
        {
            if (pic == null)
            {
                return null;
            }
            // Builds a square thumbnail of BasicConstant.ThumbnailSize from the cover picture.
            DBToBusinessLogic.SquareThumbSized(pic, BasicConstant.ThumbnailSize, true, out bool wasSuccess, out MemoryStream thumb_stream);

            if (wasSuccess)
            {
                ThumbnailsEngine.WriteThumbnail(thumb_stream, album.ObjID);
                // The length is read before Close. The flag is cleared so the next call reuses the
                // stored thumbnail.
                album.ThumbnailLength = thumb_stream.Length;
                album.UpdateCoverBitmap = false;
                thumb_stream.Close();
                // Returns a new stream from the engine rather than thumb_stream, which is already
                // closed. The caller owns it.
                return ThumbnailsEngine.GetThumbnail(album.ObjID);
            }
            else
            {
                return null;
            }
        }
        else
        {
            return ThumbnailsEngine.GetThumbnail(album.ObjID);
        }
    }
    #region cloning


    /// <summary>
    /// Objects that do not implement IDBObjectClonable are rejected with ArgumentException. The
    /// switch takes the first matching case, so if LiveAlbum derives from Album, moving the
    /// LiveAlbum case below Album would send live albums to Clone_Album.
    /// </summary>
    public DbBase Clone(DbBase obj)
    {
        if (obj is not IDBObjectClonable)
        {
            throw new ArgumentException();
        }

        DbBase result;
        switch (obj)
        {
            case LiveAlbum d:
                result = Clone_LiveAlbum(d);
                break;

            case Album d:
                result = Clone_Album(d);
                break;

            case SmartAlbum d:
                result = Clone_SmartAlbum(d);
                break;

            case Folder d:
                result = Clone_Folder(d);
                break;

            default:
                throw new NotImplementedException("Unknown type: " + obj.GetType().Name);
        }
        return result;
    }
    /// <summary>
    /// The new album links to the same files through linkManager rather than copying them. It
    /// copies name, cover id and group, and stores the source's thumbnail bytes under the new id.
    /// </summary>
    public Album Clone_Album(Album source)
    {
        var newalbum = (Album)Fabric.ConstructAlbum().SetName(source.Name);
        newalbum.CoverFileId = source.CoverFileId;
        newalbum.GroupAlbumID = source.GroupAlbumID;
        PictureFileParent_Files(source).ForEach(x => linkManager.AddToParent(x, newalbum));
        MemoryStream stream = new MemoryStream(ThumbnailsEngine.GetThumbnailBytes(source.ObjID));
        try
        {
            ThumbnailsEngine.WriteThumbnail(stream, newalbum.ObjID);
            newalbum.ThumbnailLength = stream.Length;

            return newalbum;
        }
        finally
        {
            // The stream is disposed in finally, so it is released even when WriteThumbnail
            // throws.
            stream.Dispose();
        }
    }

    public LiveAlbum Clone_LiveAlbum(LiveAlbum source)
    {
        var newalbum = (LiveAlbum)Fabric.ConstructLiveAlbum().SetName(source.Name);
        newalbum.CoverFileId = source.CoverFileId;
        newalbum.GroupAlbumID = source.GroupAlbumID;
        PictureFileParent_Files(source).ForEach(x => linkManager.AddToParent(x, newalbum));
        MemoryStream stream = new MemoryStream(ThumbnailsEngine.GetThumbnailBytes(source.ObjID));
        try
        {
            ThumbnailsEngine.WriteThumbnail(stream, newalbum.ObjID);
            newalbum.ThumbnailLength = stream.Length;

            return newalbum;

        }
        finally
        {
            stream.Dispose();
        }
    }

    /// <summary>
    /// Cloning recurses through subfolders, so depth follows folder nesting. Protected subfolders
    /// and albums are left out. Each copy is linked under the new folder, which is built from
    /// source.Description.
    /// </summary>
    public Folder Clone_Folder(Folder source)
    {
        Folder newFolder = Fabric.ConstructFolder(source.Description);
        foreach (var subfolder in Folder_FoldersWithOutProtected(source))
        {
            var albOfFold = Clone_Folder(subfolder);
            linkManager.Add(albOfFold, newFolder);
        }
        foreach (var album in Folder_AlbumsWithOutProtected(source))
        {
            // Albums that are not clonable are skipped here, because Clone would throw
            // ArgumentException for them.
            if (album is IDBObjectClonable)
            {
                var clone = (AlbumBase)Clone(album);
                linkManager.Add(clone, newFolder);
            }

        }
        return newFolder;
    }

    /// <summary>
    /// Copies name, group and conditions only. No cover, thumbnail or file links are made, unlike
    /// Clone_Album.
    /// </summary>
    public SmartAlbum Clone_SmartAlbum(SmartAlbum source)
    {
        var newSmartAlbum = (SmartAlbum)Fabric.ConstructSmartAlbum().SetName(source.Name);
        newSmartAlbum.GroupAlbumID = source.GroupAlbumID;
        newSmartAlbum.conditions = source.conditions;
        newSmartAlbum.conditions = new List<SmartAlbumCondition>();
        // Each condition goes through its own Clone, so the new list does not hold the source's
        // condition objects.
        foreach (var cond in source.Conditions)
        {
            newSmartAlbum.conditions.Add(cond.Clone());
        }
        return newSmartAlbum;
    }
    #endregion
}
