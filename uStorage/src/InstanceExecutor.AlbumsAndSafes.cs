/*
 * Builds the picture lists shown in built-in and smart albums from the library index and the
 * database, lists web albums by type, groups pictures into holiday albums, and manages safes. Most
 * picture lists drop removed pictures, pictures named by trash records, and pictures reachable
 * from closed safes. Safe_GetAllClosedPictureFiles is the shared step behind the closed-safe
 * exclusion, and every Builtin_ call runs it again over all closed safes and picture links. Safe
 * operations broadcast a request to every safe record in _library, and each safe applies its own
 * logic.
 */
using uCoreServices.Enumerations;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using uStorage.Data;
using uStorage.Data.Albums;
using uCoreServices.Interfaces;
using uCoreServices;

namespace uStorage {
    public partial class InstanceExecutor {
        /// <summary>
        /// The trash id set is rebuilt from all DB records on every call. The input is enumerated
        /// once and its order is kept. For example, trash objects naming 5 and 9 with files 3, 5
        /// and 7 give 3 and 7.
        /// </summary>
        public List<PictureFile> Filter_RemovedTrashedFiles(IEnumerable<PictureFile> files) {
            // Distinct has no effect once the ids go into the HashSet. Files are dropped when
            // a trash object names them as its deleted object.
            var ids = new HashSet<int>(DB.Instance.GetRecords().OfType<TrashObject>().Select(x => x.DeletedObjectID).Distinct());
            return files.Where(f => !ids.Contains(f.ID)).ToList();
        }

        /// <summary>
        /// Includes pictures marked IsRemoved. LoadNotDeletedFiles drops those but keeps pictures
        /// that are only named by trash records.
        /// </summary>
        internal List<PictureFile> LoadAllFiles() {
            return DB.Instance.GetPictures().ToList();
        }

        internal List<PictureFile> LoadNotDeletedFiles() {
            return LoadAllFiles().Where(x => !x.IsRemoved).ToList();
        }

        /// <summary>
        /// Returns removed pictures as well, because it does not filter LoadAllFiles.
        /// </summary>
        public List<PictureFile> GetAllFiles() {
            return LoadAllFiles();
        }

        /// <summary>
        /// ClearCache runs on a thread-pool thread. Callers that depend on the cleared state must
        /// await the returned task.
        /// </summary>
        public Task ResetCache() {
            return Task.Run(ClearCache);
        }

        public List<PictureFile> GetContentOfLast12MonthsAlbum() {
            // The cutoff is today minus the configured month count. With a count of 12 on the 15th
            // of a month, the cutoff is the 15th of that month one year earlier, and keys on that
            // day are included.
            DateTime dtimeFilter = DateTime.Today.AddMonths(-1 * uCoreServices.Settings.ProjectSettings.TreePanel.GetMonthsCount());            
            // Keys of _library.Index.DateIndex are compared as dates, and every picture id under each matching key
            // is collected.
            var picturesIds = _library.Index.DateIndex.Where(x => x.Key >= dtimeFilter).SelectMany(x => x.Value.Keys).ToList();
            // getList_Filtered runs first, and its result then goes through
            // getList_WithoutClosedFocused.
            return getList_WithoutClosedFocused(getList_Filtered(picturesIds.Select(x => DB.DBInstance.Executor.ObjectNullable(x) as PictureFile).ToList()))
                .ToList();
        }

        public List<PictureFile> GetContentOfTaggedAlbum() {
            // Ids that do not resolve to a non-removed PictureFile are dropped before the two list
            // filters run.
            return getList_WithoutClosedFocused(getList_Filtered(_library.Index.FlaggedIds.Select(x => DB.DBInstance.Executor.ObjectNullable(x)).Where(y => y is PictureFile p && !p.IsRemoved).Cast<PictureFile>()))
                .ToList();
        }

        public List<PictureFile> GetContentOfFavouritesAlbum() {
            // Same flow as the tagged album, but the ids come from _library.Index.ExcludedIds.
            return getList_WithoutClosedFocused(getList_Filtered(_library.Index.ExcludedIds.Select(x => DB.DBInstance.Executor.ObjectNullable(x)).
                Where(x => x is PictureFile p && !p.IsRemoved).Cast<PictureFile>()))
                .ToList();
        }

        public List<PictureFile> GetContentOfGPSTaggedAlbum() {
            // A picture with both GPS coordinates in its metadata counts, in any hemisphere.
            return getList_WithoutClosedFocused(getList_Filtered(_library.Index.PictureFiles.Values.Where(x => x.HasGPSMetaData && !x.IsRemoved)))
                .ToList();
        }

        /// <summary>
        /// An is check is false for null, so a null argument falls through to the third branch.
        /// Unsupported types and null are logged and give an empty list instead of throwing.
        /// </summary>
        public List<PictureFile> AlbumBase_GetContentWithoutProtected(Data.Albums.AlbumBase obj) {
            if (obj is PictureFileParent)
                return PictureFileParent_GetPictures(obj as PictureFileParent);
            else if (obj is SmartAlbum)
                return SmartAlbum_GetPictures(obj as SmartAlbum);
            else if (obj == null) {
                uCoreServices.Logger.Logger.Append("FATAL | AlbumBase_GetContentWithoutProtected: obj is null ");
                return new List<PictureFile>();
            }
            else {
                uCoreServices.Logger.Logger.Append("AlbumBase_GetContentWithoutProtected ERROR | Type is " + obj.GetType().ToString());
                return new List<PictureFile>();
            }
        }

        public List<WebAlbum> Flickr_GetAlbums() {
            // Keeps only records of the concrete FlickrAlbum type and returns a new list on each
            // call. The Smugmug and Google methods below follow the same pattern.
            return _library.GetRecords().OfType<FlickrAlbum>().Cast<WebAlbum>().ToList();
        }

        public void WebAlbum_AddToSet(WebAlbum album) {}

        public List<WebAlbum> Smugmug_GetAlbums() {
            return _library.GetRecords().OfType<SmugMugAlbum>().Cast<WebAlbum>().ToList();
        }

        public List<WebAlbum> Google_GetAlbums() {
            return _library.GetRecords().OfType<GoogleAlbum>().Cast<WebAlbum>().ToList();
        }

        public List<PictureFile> Builtin_HDR() {
            // Pictures returned by Safe_GetAllClosedPictureFiles are left out below. The same
            // pattern is used in every Builtin_ method.
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // A picture qualifies when its timestamp group has more than 3 members, so a group of
            // 4 counts and a group of 3 does not.
            return Filter_RemovedTrashedFiles(_library.Index.PictureFiles.Values.Where(x => x.GetSizeOfTimestampGroup() > 3 && !closedSafeFiles.Contains(x) && !x.IsRemoved)).
                ToList();
        }

        public List<PictureFile> Builtin_Panoramas() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // The zero checks come before the division, so a missing dimension never divides.
            // Height 900 with width 3000 gives 0.3 and qualifies. Height 1000 with width 3000
            // gives about 0.333 and does not, and tall images never qualify.
            return Filter_RemovedTrashedFiles(_library.Index.PictureFiles.Values.Where(x => x.MetaDataArray.Height > 0 && x.MetaDataArray.Width > 0 && (double)x.MetaDataArray.Height / (double)x.MetaDataArray.Width <= 0.3 && !closedSafeFiles.Contains(x) && !x.IsRemoved)).
                ToList();
        }

        public List<PictureFile> Builtin_Portrait() {            
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // Both sides must lie between 1 and 1080 inclusive, so 1080x720 qualifies and
            // 1920x1080 does not. Ids listed in is_Videos are then removed.
            return Filter_RemovedTrashedFiles(_library.Index.PictureFiles.Values.Where(x => x.MetaDataArray.Height > 0 && x.MetaDataArray.Width > 0 && x.MetaDataArray.Height <= 1080 && x.MetaDataArray.Width <= 1080 && !closedSafeFiles.Contains(x) && !x.IsRemoved)).
                Where(x => !_library.Index.is_Videos.Contains(x.ID)).
                ToList();
        }

        public List<PictureFile> Builtin_Videos() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // Two tests must both pass: the lowercased extension is in the list, and the id is in
            // is_Videos. A file named .MP4 matches .mp4 but is still dropped when is_Videos lacks
            // its id.
            return Filter_RemovedTrashedFiles(_library.Index.PictureFiles.Values.Where(x => new[] {
                    ".webm", ".mkv", ".flv", ".f4v", ".f4p", ".f4a", ".f4b",
                    ".vob", ".gif", ".gifv", ".mng", ".avi", ".mov", ".qt", ".wmv", ".yuv", ".rm", ".rmvb", ".asf", ".amv", ".mp4",
                    ".m4v", ".mp", ".m?v", ".mpg", ".mpeg", ".m2v", ".svi", ".3gp", ".3g2", ".mxf", ".roq", ".nsv", ".flv", ".f4v",
                    ".f4p", ".f4a", ".f4b"
                }.Contains(x.ExtensionWithDot.ToLower())
                && !x.IsRemoved && !closedSafeFiles.Contains(x))).
                Where(x => !x.IsRemoved && _library.Index.is_Videos.Contains(x.ID)).
                ToList();
        }
        
        public List<PictureFile> Builtin_Selfies() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // Null or empty SelfieResult values are dropped before the comparison with
            // SelfieResult.Yes.
            IEnumerable<PictureFile> temp =  _library.Index.PictureFiles.Values.Where(x => !string.IsNullOrEmpty(x.SelfieResult) && !closedSafeFiles.Contains(x));
            temp = temp.Where(x => x.SelfieResult == SelfieResult.Yes);
            temp = Filter_RemovedTrashedFiles(temp);
            return temp.ToList();
        }

        public List<PictureFile> Builtin_LongExposure() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // Removed pictures are dropped before the trash filter runs, and that filter
            // materializes the result.
            IEnumerable<PictureFile> temp =  _library.Index.PictureFiles.Values.Where(x => x.IsLongExposure && !closedSafeFiles.Contains(x));
            temp = Filter_RemovedTrashedFiles(temp.Where(x => !x.IsRemoved));
            return temp.ToList();
        }

        public List<PictureFile> Builtin_Screenshots() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            IEnumerable<PictureFile> temp =  _library.Index.PictureFiles.Values.Where(x => x.IsScreenshot && !closedSafeFiles.Contains(x));
            temp = temp.Where(x => !x.IsRemoved);
            temp = Filter_RemovedTrashedFiles(temp);
            return temp.ToList();
        }

        public List<PictureFile> Builtin_Instagram() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // Either the cropped flag or the squared flag is enough to qualify.
            IEnumerable<PictureFile> temp =  _library.Index.PictureFiles.Values.Where(x => (x.IsInstagramCropped || x.IsInstagramSquared) && !closedSafeFiles.Contains(x));
            temp = temp.Where(x => !x.IsRemoved);
            temp = Filter_RemovedTrashedFiles(temp);
            return temp.ToList();
        }

        public List<PictureFile> Builtin_RAW() {
            HashSet<PictureFile> closedSafeFiles = new HashSet<PictureFile>(Safe_GetAllClosedPictureFiles());
            // Same flow as screenshots, keyed on IsRaw.
            var temp1 = _library.Index.PictureFiles.Values.Where(x => x.IsRaw && !closedSafeFiles.Contains(x));
            IEnumerable<PictureFile> temp = temp1.Where(x => !x.IsRemoved);
            temp = Filter_RemovedTrashedFiles(temp);
            return temp.ToList();
        }

        /// <summary>
        /// Groups not-deleted pictures by creation year. Each year that HolidayEngine.Years knows
        /// is mapped with the family holiday filter, and years it lacks are skipped. The results
        /// merge into one dictionary through Add, so a Holiday key returned for two years throws
        /// ArgumentException.
        /// </summary>
        public List<HolidayAlbum> Get_Holidays() {
            var items = GetPictureFiles_NotDeleted();
            Dictionary<int, List<ICalendarObject_2>> itemsCollated = new Dictionary<int, List<ICalendarObject_2>>();

            // Two pictures from one year and one from another give two keys, holding lists of 2
            // and 1.
            foreach (PictureFile item in items) {
                if (!itemsCollated.ContainsKey(item.CreationTime.Year))
                    itemsCollated.Add(item.CreationTime.Year, new List<ICalendarObject_2>());

                itemsCollated[item.CreationTime.Year].Add(item);
            }

            Dictionary<Calretec.BusinessLogic.Holidays.Holiday, Calretec.BusinessLogic.Holidays.HolidayGroup> holidayGroups = new Dictionary<Calretec.BusinessLogic.Holidays.Holiday, Calretec.BusinessLogic.Holidays.HolidayGroup>();
            foreach (int years in itemsCollated.Keys) {
                if (Calretec.BusinessLogic.Holidays.HolidayEngine.Years.ContainsKey(years))
                    Calretec.BusinessLogic.Holidays.HolidayEngine.Years[years].Map(itemsCollated[years], uCoreServices.Settings.ProjectSettings.Family.HolidayFilter, null)
                        .ForEach(x => holidayGroups.Add(x.Key, x.Value));
            }

            // One HolidayAlbum is made for each holiday and its group.
            return holidayGroups.Select(x => new HolidayAlbum(x.Key, x.Value)).ToList();
        }

        public IEnumerable<DbPhysical> Safe_GetSafedObjects(uStorage.Data.Safe safe) {
            // Scans every link in parallel, so result order is not fixed, and the query is
            // evaluated lazily on enumeration. The cast throws InvalidCastException if a link's B
            // is not a DbPhysical.
            return DB.Instance.Links.AsParallel().Where(x => x.Type == LinkType.Safe_To_DbBase && x.A == safe.ID).Select(x => (DbPhysical)x.GetB);
        }

        public IEnumerable<Data.Safe> Safes => GetSafes().AsEnumerable();

        internal IEnumerable<Data.Safe> GetSafes() {
            return _library.GetRecords().Where(x => x is Data.Safe).Cast<Data.Safe>();
        }
        
        /// <summary>
        /// The new safe is returned without being added to _library's records here.
        /// </summary>
        internal Data.Safe CreateSafe(string path, string tag) {
            var created = Fabric.ConstructSafe();
            created.SetNameAndPass(path, tag);
            return created;
        }

        /// <summary>
        /// Only the record entry keyed by the safe's ID is removed. Links in DB.Instance.Links are
        /// not touched here.
        /// </summary>
        internal void Safe_Unregister(Data.Safe safe) {
            _library.Records.Remove(safe.ID);
        }

        /// <summary>
        /// Every safe receives the tag, and each one decides through OpenIfPassword whether it
        /// opens.
        /// </summary>
        internal void Safes_ProcessTag(string tag) {
            GetSafes().ForEach(x => x.OpenIfPassword(tag));
        }

        /// <summary>
        /// Every safe, including the given one, is asked to drop its references to that safe.
        /// </summary>
        internal void Safes_RemoveTag(Data.Safe safe) {
            GetSafes().ForEach(x => x.RemoveTagInObjectsDictionary(safe));
        }

        /// <summary>
        /// Broadcast to every safe, like the two methods above and the free-space update below.
        /// </summary>
        internal void Safes_RemoveBrokenObjects(string pathToRemove) {
            GetSafes().ForEach(x => x.Upd_RemoveBrokenObjects(pathToRemove));
        }

        internal void Safes_UpdateFreeSpace(Data.Safe toUpdate) {
            GetSafes().ForEach(x => x.Upd_UpdateFreeSpace(toUpdate));
        }

        public IEnumerable<Data.Safe> Safe_GetAllOpen() {
            // The query is lazy, so IsOpened is read when the result is enumerated, not when this
            // method is called.
            return GetSafes().Where(x => x.IsOpened());
        }
        public IEnumerable<T> Safe_GetClosedObjectByType<T>() {
            List<DbPhysical> result = new List<DbPhysical>();
            // Only vaults that are currently closed contribute objects. Results are copies made
            // through the DB.Instance.IsSafeContent filter.
            GetSafes().Where(x => !x.IsOpened()).ToList().ForEach(x => { result.AddRange(x.GetObjectCopyByFilter(DB.Instance.IsSafeContent)); });
            // OfType drops copied objects that are not of type T.
            return result.OfType<T>();
        }

        public IEnumerable<T> Safe_GetAllObjectsByType<T>() {
            List<DbPhysical> result = new List<DbPhysical>();
            // Unlike the closed variant, this includes open safes and uses Filter_ObjectsOnly.
            GetSafes().ForEach(x => result.AddRange(x.GetObjectCopyByFilter(Filter_ObjectsOnly)));
            return result.OfType<T>();
        }

        public IEnumerable<Folder> Safe_GetAllClosedFoldersTree() {
            // Each closed folder is expanded through GetSubtreeWithoutTrashed, so trashed
            // subfolders are left out.
            return Safe_GetClosedObjectByType<Folder>().
                SelectMany(x => x.GetSubtreeWithoutTrashed(DB.Instance));
        }

        public IEnumerable<Data.Albums.AlbumBase> Safe_GetAllClosedAlbums() {
            // Union removes albums found both inside closed folder trees and directly in closed
            // safes.
            return Safe_GetAllClosedFoldersTree().SelectMany(x => x.Content.Select(y => DB.DBInstance.Executor.ObjectNullable(y))).OfType<Data.Albums.AlbumBase>().Union(Safe_GetClosedObjectByType<Data.Albums.AlbumBase>());
        }

        public IEnumerable<PictureFile> Safe_GetAllClosedPictureFiles() {
            ConcurrentDictionary<int, string> result = new ConcurrentDictionary<int, string>();
            // The dictionaries act as concurrent sets, and their null values are never read. For
            // example, a closed safe holding picture 4 and album 10, with links (7,10) and (8,11),
            // gives the ids 4 and 7.
            Safe_GetClosedObjectByType<PictureFile>().Select(x => x.ID).ForEach(x => result[x] = null);

            // Events in closed safes count as parents of their linked pictures, alongside closed
            // albums.
            IEnumerable<int> groups = Safe_GetClosedObjectByType<Event>().Select(x => x.ID);
            IEnumerable<int> albums = Safe_GetAllClosedAlbums().Select(x => x.ID);
            ConcurrentDictionary<int, string> parents = new ConcurrentDictionary<int, string>();
            groups.Union(albums).ForEach(x => parents[x] = null);
            // Both sets stay empty when no closed vault holds a picture, event or album, so the
            // pass over _library.Index.PictureFileLinks is skipped.
            if (result.Count > 0 || parents.Count > 0) {
                // The body only reads the parents set and adds to result, so
                // ConcurrentDictionary is what lets parallel workers add entries at the same
                // time. A picture is added when an entry in _library.Index.PictureFileLinks pairs its id with a parent
                // (B) in parents.
                Parallel.ForEach(_library.Index.PictureFileLinks, x => {
                    if (parents.ContainsKey(x.Key.B))
                        result[x.Key.A] = null;
                });

                // Each remaining id is resolved through DB.DBInstance.Executor.ObjectNullable, and only PictureFile
                // results are kept, so an id that no longer resolves to a picture is dropped.
                return result.Keys.Select(x => DB.DBInstance.Executor.ObjectNullable(x)).Where(x => x is PictureFile).Cast<PictureFile>().ToList();
            }
            else {
                return new List<PictureFile>();
            }
        }

        /// <summary>
        /// Union removes duplicates across the four sets. Each enumeration repeats every walk over
        /// the closed safes.
        /// </summary>
        public IEnumerable<DbBase> Safe_GetAllAllClosed() {
            return Safe_GetAllClosedPictureFiles().Cast<DbBase>().
                Union(Safe_GetAllClosedFoldersTree().Cast<DbBase>()).
                Union(Safe_GetAllClosedAlbums().Cast<DbBase>()).
                Union(Safe_GetClosedObjectByType<Event>().Cast<DbBase>());
        }
    }
}
