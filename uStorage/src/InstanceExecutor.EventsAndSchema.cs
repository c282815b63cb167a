/*
 * Finds duplicate pictures by hash, moves picture-to-parent links when files are grouped into new
 * or merged events, answers event queries for event sets, and brings a stored library up to the
 * current schema. The duplicate methods group unprotected files by nonzero Hash and store a count
 * in MediaTypesCache under Duplicates. The automorphic block methods rewrite entries of
 * _library.Index.PictureFileLinks by removing a file's old link and adding one to the target
 * parent, then recalculate dates and change set membership through linkManager. UpgradeSchema
 * raises _library.SchemaAge one number at a time up to SchemaVersion, running each numbered step
 * in order, then cleans trash and indexes and fills missing settings.
 */
using uCoreServices.Enumerations;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using uCoreServices;
using uCoreServices.FAL;
using uCoreServices.Interfaces;
using uCoreServices.IO;
using uPhoto;
using uStorage.Command;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.Query;
using uCoreServices.TreeView;

namespace uStorage
{
    public partial class InstanceExecutor
    {
        #region DB
        #endregion
        #region Duplicates        
        /// <summary>
        /// Returns one Duplicate per hash shared by more than one unprotected file; files with Hash
        /// 0 are left out, so unhashed files never form a group. Example: three files with hash 7
        /// and one with hash 9 give a single Duplicate holding the three files.
        /// </summary>
        public List<Duplicate> GetDuplicate()
        {
            var presentFiles = GetDelObjects().ToList();


            var result = new List<Duplicate>(FilesWithOutProtected().Where(p => p.Hash > 0)
                .GroupBy(p => p.Hash, p => p)
                .Where(p => p.Count() > 1)
                .Select(p => new Duplicate(p.ToList())));

            // The cache receives the number of groups here, while CountDuplicates stores the
            // number of extra files, so the same data gives different values (three files sharing
            // one hash give 1 here and 2 there).
            MediaTypesCache[CollectionType.Duplicates] = result.Count;
            return result;
        }

        /// <summary>
        /// Counts every file beyond the first in each group of equal nonzero hashes, without
        /// building the groups.
        /// </summary>
        public void CountDuplicates()
        {

            var source = FilesWithOutProtected().ToList();
            // Maps each hash to the path first recorded for it; only the keys are consulted.
            var dict = new ConcurrentDictionary<ulong, string>();
            var count = 0;

            // Iterations run in parallel, and count is raised with Interlocked so that concurrent
            // increments are not lost.
            System.Threading.Tasks.Parallel.For(0, source.Count, (i) =>
            {
                // A file with Hash 0 always takes the else branch, so it is never counted.
                if (source[i].Hash > 0 && dict.ContainsKey(source[i].Hash))
                    Interlocked.Increment(ref count);
                else
                    dict[source[i].Hash] = source[i].FullFilePath;

            });
            MediaTypesCache[CollectionType.Duplicates] = count;
        }
        #endregion

        #region SmartAlbums

        /// <summary>
        /// Recalc Date for Event from MetaDataArray of Files
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="files"></param>
        public void Event_RecalcDates(Event obj, List<PictureFile> files = null)
        {
            // When no list is passed, the event's unprotected files are loaded; callers that
            // already hold the list pass it to avoid a second lookup.
            if (files == null) files = PictureFileParent_FilesWithOutProtected(obj);
            // Start and end dates are written straight into the event's fields through out, and
            // size and count are then taken from the same file list.
            PictureFile.Calculate_Dates(files, out obj.DateStart, out obj.DateEnd);
            PictureFileParent_Get_FilesSizeAndCount(obj, out obj.FilesSize, out obj.FilesCount, files);
        }

        /// <summary>
        /// файлы, которые были собраны путем автоморфции по датам помещаются в евент
        /// </summary>
        /// <param name="files"></param>
        /// <param name="newEventname"></param>
        /// <returns></returns>

        internal Event StartBlockForAutomorfic(List<PictureFile> files, string newEventname)
        {
            // Gives each file's links to its parents, looked up below by the file's ID.
            var dict = linkManager.Parent_Link_All(files);        

            //  переменная евента, т.к. поиск уже будет идти в открытых объектах 
            Event actualEvetn = Fabric.ConstructEvent();

            actualEvetn.SetNameInternal(newEventname);

            //  события (keys) кандидаты на удаление из-за полного раскидывания файлов по новым событиям 
            HashSet<Event> eventsForRemove = new HashSet<Event>();

            for (var i = 0; i < files.Count; i++)
            {
                // Only a link to an event whose file is among the unprotected files is moved; the
                // file's album links stay. Files without such a link stay where they are.
                var pictureFileLink = dict[files[i].ID].Where(p => Obj(p.B) is Event && FilesWithOutProtected().Any(t => t.ObjID == p.A)).FirstOrDefault();
                // Files with no qualifying event link keep their links and do not join the new
                // event.
                if (pictureFileLink != null)
                {
                    var oldEvent = (Event)Obj(pictureFileLink.B);
                    if (!eventsForRemove.Contains(oldEvent))
                    {
                        // Despite the set's name, old events are not deleted here; they are
                        // collected so that their dates can be recalculated after losing files.
                        eventsForRemove.Add(oldEvent);
                    }

                    // The old link is removed before the new one is added, so the file ends up
                    // linked to the new event instead of the old one. The dictionary serves as a
                    // set of links; its value is not read here.
                    _library.Index.PictureFileLinks.TryRemove(pictureFileLink, out _);
                    _library.Index.PictureFileLinks.TryAdd(new Link_PictureFile_To_Parent(pictureFileLink.A, actualEvetn.ID), 0);
                }
            }


            // Recalculated only after every link is moved, so the new event's dates and size
            // include all moved files.
            Event_RecalcDates(actualEvetn);

            // Each old event loses files, so its dates, size and count are recalculated; an event
            // left empty stays in its sets here.
            eventsForRemove.ForEach(p => Event_RecalcDates(p));

            // The new event joins EventsSet before its cover and dates are rebuilt.
            linkManager.LinkEventToSet(actualEvetn, EventsSet);

            Event_RebuildCoverAndDates(actualEvetn);

            return actualEvetn;
        }
        /// <summary>
        /// файлы из списка evets помещаются в newEvent, evnet из списка удаляются
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="events"></param>
        internal void EndBlockForAutomorfic(Event newEvent, List<Event> events)
        {
            // A hash set makes the membership test for each link cheap when scanning all links.
            var eventsIds = events.Select(p => p.ID).ToHashSet();

            // ToList takes a snapshot, because the loop below removes and adds entries of the same
            // dictionary.
            var links = _library.Index.PictureFileLinks.Where(p => eventsIds.Contains(p.Key.B)).ToList();

            foreach (var link in links)
            {
                _library.Index.PictureFileLinks.TryRemove(link);
                // Every file of the merged events is now linked to newEvent; no check is made for
                // a link the file may already have to it.
                _library.Index.PictureFileLinks.TryAdd(new Link_PictureFile_To_Parent(link.Key.A, newEvent.ID), 0);
            }

            // Each merged event leaves EventsSet and LastImport; its record itself is not removed
            // here.
            foreach (var mergedEvent in events)
            {
                linkManager.UnlinkEventFromSet(mergedEvent, EventsSet);
                linkManager.UnlinkEventFromSet(mergedEvent, LastImport);
            }

            // Only newEvent is recalculated, as the merged events no longer hold files.
            Event_RecalcDates(newEvent);
        }        

        /// <summary>
        /// файлы события newEvent помещаются в album, событие newEvent удаляется
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="album"></param>
        internal void EndBlockForAutomorfic(Event newEvent, Album album)
        {
            // Selects the links whose parent resolves to the very same Event object as newEvent;
            // the comparison is by reference.
            var links = _library.Index.PictureFileLinks.Where(p =>( (Obj(p.Key.B) as Event)==newEvent)).ToList();            

            foreach (var link in links)
            {
                _library.Index.PictureFileLinks.TryRemove(link);
                _library.Index.PictureFileLinks.TryAdd(new Link_PictureFile_To_Parent(link.Key.A, album.ID), 0);
            }            

            // newEvent leaves both sets after its files are moved to the album; its dates are not
            // recalculated.
            linkManager.UnlinkEventFromSet(newEvent, EventsSet);
            linkManager.UnlinkEventFromSet(newEvent, LastImport);
        }
        /// <summary>
        /// возвращает события из множеств EventSet
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IEnumerable<Event> EventSet_Events(EventSet obj) => Library.Links.Where(p => p.Type == LinkType.Event_To_EventSet && p.B == obj.ID).Select(p => (Event)Obj(p.A));

        /// <summary>
        /// возвращает словарь список событий С КЛЮЧОМ - тэг
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<Event>> EventSet_EventTags()

            => Library.GetRecords().OfType<Event>().Where(p => !string.IsNullOrEmpty(p.Tag)).GroupBy(p => p.Tag).ToDictionary(p => p.Key, p => p.ToList());
        /// <summary>
        /// возвращает события из множеств EventSet
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IEnumerable<Event> EventSet_EventsWithOutProtected(EventSet obj)
        {
            // Events in closed objects are taken as DbBase so that Except can subtract them;
            // Except also drops repeated events from the result.
            var alien = Safe_GetClosedObjectByType<Event>().Cast<DbBase>();

            return Library.Links.Where(p => p.Type == LinkType.Event_To_EventSet && p.B == obj.ID).Select(p => (Event)Obj(p.A)).Cast<DbBase>().Except(alien).Cast<Event>().ToList();
        }

        /// <summary>
        /// Возвращает Events к которому принадлежит файл файл
        /// </summary>
        public Event EventSet_GetEventOfFile(PictureFile file)
             => Library.Index.PictureFileLinks.Where(p => p.Key.A == file.ID)
                    .Select(p => Obj(p.Key.B))
                    .Where(p => p is Event)
                    .FirstOrDefault() as Event;

        /// <summary>
        /// возвращает события начало и окончание, которых совпадают с заданным диапазоном
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dtBegin"></param>
        /// <param name="dtEnd"></param>
        /// <returns></returns>
        public List<Event> EventSet_GetEventsByDates(EventSet obj, DateTime dtBegin, DateTime dtEnd)
        {

            // Together the four tests keep every event overlapping the range, with touching ends
            // counted, as long as DtStart is not after DtEnd. Example: for range 10 to 20, an
            // event 12 to 15 passes the first test, 5 to 25 passes the fourth, and 5 to 20 passes
            // the second and fourth.
            List<Event> eventList = new List<Event>();

            foreach (var evnt in this.EventSet_Events(obj))
            {
                if (evnt.DtStart >= dtBegin && evnt.DtEnd <= dtEnd)
                    eventList.Add(evnt);
                if (evnt.DtStart <= dtBegin && evnt.DtEnd <= dtEnd && evnt.DtEnd >= dtBegin)
                    eventList.Add(evnt);
                if (evnt.DtStart >= dtBegin && evnt.DtEnd >= dtEnd && evnt.DtStart <= dtEnd)
                    eventList.Add(evnt);
                if (evnt.DtStart <= dtBegin && evnt.DtEnd >= dtEnd)
                    eventList.Add(evnt);


            }
            // An event can pass more than one test; each is listed once.
            return eventList.Distinct().ToList();
        }
        #endregion
        /// <summary>
        /// True when the library was written with a higher schema number than this code's
        /// SchemaVersion.
        /// </summary>
        public bool IsDBVersionGraterThenAppVersion() => _library.SchemaAge > InstanceExecutor.SchemaVersion();
        internal void UpgradeSchema()
        {
            // SchemaAge is raised before each step runs, so a library at age 17 runs steps 18 to
            // 90 in order; numbers with no branch in UpgradeSchemaStep change nothing. At or above
            // the target the loop is skipped.
            while (_library.SchemaAge < InstanceExecutor.SchemaVersion())
            {
                _library.SchemaAge++;
                UpgradeSchemaStep(_library.SchemaAge);
            }
            // The cleanup and settings calls run on every call, whether or not any step ran.
            Trash_RemoveOrphans();
            Cleanup_Indexes();
            PruneIndexes();
            RefillIndexes();
            Initialize_Settings();
        }
        /// <summary>
        /// Each branch runs once for its schema number, because the loop only moves forward.
        /// Branches that assign new objects reset the stored values in those fields to defaults.
        /// </summary>
        void UpgradeSchemaStep(int i)
        {
            // Steps 3 and 4 both replace the whole settings object with defaults.
            if (i == 3)
                _library.Settings = new uCoreServices.ProjectSettings();

            if (i == 4)
                _library.Settings = new uCoreServices.ProjectSettings();

            // Step 9 empties all records.
            if (i == 9)
                _library.Records = new();

            //удаляет объекты из удаленных файлов
            if (i == 14)
                Cleanup_Indexes();

            // Step 18 creates an empty removable-file list and a new Settings2, which later steps
            // such as 21 rely on.
            if (i == 18)
            {
                _library.Index.RemovableFiles = new();
                _library.Settings2 = new ProjectSettings2();
                _library.Settings2.TrackingFolders = null; //  перенесен для Tracking

                //сохраняет схему локальных файлов для дальнейшего перемещения на диск                
                if (DB.DBInstance.uInstance.Settings.DB.LocalPhotoStorePath != null)
                {
                    var path = DB.DBInstance.uInstance.Settings.DB.LocalPhotoStorePath;
                    foreach (var file in _library.Index.PictureFiles.Values)
                    {
                        // Only files under the configured local store path, or whose first path
                        // contains the default local store name, and that still exist on disk are
                        // examined.
                        if (file.GetFirstPath().Path.StartsWith(path) || file.GetFirstPath().Path.Contains(BasicConstant.Path_LocalStoreDefault))
                            if (System.IO.File.Exists(file.FullFilePath))
                            {
                                var sysfile = new FileInfo(file.FullFilePath);
                                var rmf = new RemovableFile();

                                rmf.LastWriteTime = sysfile.LastWriteTime;
                                rmf.Name = file.FileNameOriginal;
                                rmf.PictureFileId = file.ObjID;
                                rmf.Size = sysfile.Length;
                            }
                    }
                }

                //чистит мертвые ссылки 
                var oldIdsByKey = _library.Index.IdsByKey;
                _library.Index.IdsByKey = new ConcurrentDictionary<string, int>();
                // The old map's entries are copied into the new one; step 23 drops those whose
                // picture is gone.
                foreach (var file in oldIdsByKey.Keys)
                    _library.Index.IdsByKey.TryAdd(file, oldIdsByKey[file]);
                // The old map is cleared only after its entries are copied; the new map is a
                // separate object, so clearing does not touch the copy.
                oldIdsByKey.Clear();

            }

            // Step 19 refreshes write time, creation time and length from disk for files that
            // still exist; missing files keep their stored values.
            if (i == 19)
            {
                foreach (var file in _library.Index.PictureFiles.Values)
                {
                    if (uCoreServices.IO.FileSystem.IsFileExists(file.FullFilePath))
                    {
                        var info = new FileInfoExt(file.FullFilePath);
                        file.lastWriteTimeFile = info.LastWriteTime;
                        file.creationTimeFile = info.CreationTime;
                        file.MetaDataArray.Length = info.Length;
                    }
                }
            }
            // Step 20 resets keyword settings to defaults.
            if (i == 20)
                _library.Settings.Keywords = new Settings_Keywords();
            if (i == 21)
            {
                // Settings2 used below exists because step 18 created it, so the order of steps
                // matters here.
                _library.Settings.ApplicationsToEdit = new Settings_ApplicationsToEdit();
                _library.Settings.ApplicationsToEdit.ApplicationPaths = new List<string>();
                _library.Settings2.LibraryBackup = new Settings_LibraryBackup();
            }
            //Чистит файлы без ссылок в dictonary
            if (i == 23)
            {
                // Path keys are collected first and removed afterwards, so the map is not changed
                // while its keys are walked.
                var delFiles = new List<string>();

                // Drops path entries that point to a file id no longer held in PictureFiles.
                foreach (var filepath in _library.Index.IdsByKey.Keys)
                {
                    if (!_library.Index.PictureFiles.ContainsKey(_library.Index.IdsByKey[filepath]))
                        delFiles.Add(filepath);
                }
                delFiles.ForEach(p => _library.Index.IdsByKey.TryRemove(p, out _));
            }

            if (i == 25)
            {
                foreach (var dbObject in _library.GetRecords().Where(p => p is Album))
                {
                    var album = (Album)dbObject;
                    if (_library.Index.PictureFiles.ContainsKey(album.CoverFileId))
                    {
                        var file = _library.Index.PictureFiles[album.CoverFileId];
                    }
                }
                // Step 25 turns off hiding of removed files.
                _library.Settings.ViewAndSorting.HideRemovedFiles = false;
            }

            // Step 26 resets image processing settings.
            if (i == 26)
                _library.Settings.ImageProcessing = new uCoreServices.Settings_ImageProcessing();

            if (i == 27)
            {
                // Step 27 empties the task queue and web accounts and creates the Flickr album set
                // in the tree.
                _library.TaskQueue = new Queue<DBTask>();
                _library.WebAccounts = new List<WebAccount>();
                Fabric.ConstructFlickrAlbumsSet(uPhoto.TR.Tree.Flickr);
            }

            // Step 28 creates the Google album set.
            if (i == 28)
                Fabric.ConstructGoogleAlbumsSet(uPhoto.TR.Tree.Google);

            if (i == 30)
                _library.Settings.TreePanel.ShowNode_WEB = true;

            if (i == 33)
            {
                // Step 33 removes all tree-view settings records before pruning links.
                _library.Records.RemoveAll(p => p is DBProjectSettingsTreeView);

                // Keeps set membership entries only when their target object still exists in
                // either store. A link with no target (B is 0, as the root folder's) is kept.
                _library.Links.RemoveAll(p => p.B != 0 && Library.Records.ContainsKey(p.B) == false && _library.Index.PictureFiles.ContainsKey(p.B) == false);
            }

            if (i == 34)
            {
                // Null accounts are removed first, so the second pass can read UserName without
                // meeting a null entry.
                _library.WebAccounts.RemoveAll(p => p == null);
                _library.WebAccounts.RemoveAll(p => string.IsNullOrEmpty(p.UserName));
            }

            if (i == 37)
                _library.Settings.ApplicationsToEdit.DefaultEditProgram = new Dictionary<string, string>();

            // Step 38 marks every album and live album as changed so that ratings are
            // recalculated.
            if (i == 38)
                _library.GetRecords().Where(p => p is LiveAlbum || p is Album).ForEach(p => _library.MarkChanged(p)); //пересчет рейтинга

            // Conditions that are null or have empty text are removed; the null test comes first
            // in the condition, so FullConditionText is never read on null.
            if (i == 39)
                foreach (var album in _library.GetRecords().Where(p => p is SmartAlbum).Select(p => (SmartAlbum)p).ToList())
                    album.conditions.RemoveAll(p => p == null || string.IsNullOrEmpty(p.FullConditionText));

            if (i == 40)
            {
                _library.Settings.ThumbViewer.Thumbnails_ShowBadges = true;
                // Keeps only accounts whose BeTag equals the name of Enum_BeTag.Google, then
                // clears cached data for the accounts removed.
                _library.WebAccounts.RemoveAll(p => p.BeTag != Enum.GetName(typeof(Enum_BeTag), Enum_BeTag.Google));
                ClearCacheForRemovedWebAccounts();
            }

            // Step 41 clears each description that contains the given marker text.
            if (i == 41)
                foreach (var file in _library.GetPictures().Where(p => p.MetaDataArray.Description.Contains("<Smart_Cimkoztso=\\")))
                    file.MetaDataArray.Description = string.Empty;

            if (i == 42)
                _library.Settings.Hints = new uCoreServices.Settings_Hints();

            if (i == 43)
            {
                // Indexes are refilled first; then every file whose EXIF has SoftwareShotOn set
                // gets its SoftwareUsed value cleared.
                RefillIndexesBeforeExifFix();
                foreach (var file in _library.GetPictures().Where(p => !string.IsNullOrEmpty(p.MetaDataArray.BelongExif.EXIF.SoftwareShotOn)))
                    file.MetaDataArray.EXIF.SoftwareUsed = string.Empty;
            }

            if (i == 47)
            {
                // Step 47 empties the face and person indexes.
                _library.Index.Faces = new();
                _library.Index.Persons = new();
            }



            if (i == 49)
            {
                // Step 49 turns on the info panel, tree panel and sorting display options.
                _library.Settings.InfoPanel.Basic = Library.Settings.InfoPanel.Metadata = Library.Settings.InfoPanel.Faces = Library.Settings.InfoPanel.Keywords = Library.Settings.InfoPanel.LCD = true;
                _library.Settings.TreePanel.ShowMediaTypes = _library.Settings.TreePanel.ShowTimeline = _library.Settings.TreePanel.ShowRecent = true;
                _library.Settings.ViewAndSorting.Description = _library.Settings.ViewAndSorting.Ratings = _library.Settings.ViewAndSorting.Timestamp = true;
            }

            if (i == 51)
            {
                // Step 51 turns on adding person names to keywords and the appears-in panel.
                Library.Settings.ImageProcessing.AddPersonNameToKeywords = true;
                Library.Settings.InfoPanel.AppearsIn = true;
            }

            // Step 71 creates the SmugMug album set.
            if (i == 71)
                Fabric.ConstructSmugMugAlbumsSet("Y");

            if (i == 80)
            {
                // Step 80 raises every album's cover version by one and resets title text size to
                // Normal.
                _library.GetRecords().OfType<AlbumBase>().ForEach(p => p.CoverVersion++);
                Library.Settings.ThumbViewer.TitleTextSize = uCoreServices.Enumerations.TitleTextSize.Normal;
            }

            // Step 90 resets the issue flag to None on each picture that has one.
            if (i == 90)
                _library.Index.PictureFiles.Values.Where(p => p.OcveIssues != file_OCVEIssues.None).ForEach(p => p.OcveIssues = file_OCVEIssues.None);
        }

        /// <summary>
        /// Removes trash entries whose deleted object is found in neither the records nor the
        /// picture index.
        /// </summary>
        void Trash_RemoveOrphans()
        {
            // ToList takes a snapshot, because trash entries are removed from _library.Records during the loop.
            foreach (var trashCan in Trash_GetAllTrashObjects().ToList())
            {
                if (!_library.Records.ContainsKey(trashCan.DeletedObjectID) && !_library.Index.PictureFiles.ContainsKey(trashCan.DeletedObjectID))
                    _library.Records.Remove(trashCan.ID);
            }
        }

        void Cleanup_Indexes()
        {
            // A null flagged set is replaced with an empty one so later code can use it directly.
            if (_library.Index.FlaggedIds == null)
                _library.Index.FlaggedIds = new HashSet<int>();

            // Date index entries keyed by the default date 1/1/1 are removed.
            _library.Index.DateIndex.Keys.Where(p => p == new DateTime(1, 1, 1)).ToList().ForEach(p => _library.Index.DateIndex.TryRemove(p, out _));
            // Index keys none of whose pictures is in the library any more are removed. Each list
            // is copied before removal so the dictionary is not changed while it is being enumerated.
            _library.Index.KeywordIndex.Keys.Where(p => !_library.Index.KeywordIndex[p].Keys.Any(Library.Index.PictureFiles.ContainsKey)).ToList().ForEach(p =>Library.Index.KeywordIndex.TryRemove(p, out _));
            _library.Index.NameIndex.Keys.Where(p => !_library.Index.NameIndex[p].Keys.Any(Library.Index.PictureFiles.ContainsKey)).ToList().ForEach(p => Library.Index.NameIndex.TryRemove(p, out _));
            _library.Index.TextIndex.Keys.Where(p => !_library.Index.TextIndex[p].Keys.Any(Library.Index.PictureFiles.ContainsKey)).ToList().ForEach(p => Library.Index.TextIndex.TryRemove(p, out _));

            // A null excluded set is replaced with an empty one, as with the flagged set above.
            if (_library.Index.ExcludedIds == null)
                _library.Index.ExcludedIds = new HashSet<int>();

            // Place groups left without a set get an empty one rather than being removed, so the
            // key stays present (a place with a single picture keeps it).
            foreach (var keyword in _library.Index.IdGroups.Where(p => p.Value == null).ToList())
            {
                _library.Index.IdGroups[keyword.Key] = new HashSet<int>();
            }
        }
        /// <summary>
        /// Leaves one copy of each repeated value at the end of its list. Example: [1, 2, 1, 3]
        /// collects 1 twice; the first pass removes both 1s and appends one, giving [2, 3, 1], and
        /// the second pass removes and appends it again with the same result.
        /// </summary>
        private void RemoveRepeatedPointers(IEnumerable<List<int>> categories)
        {
            foreach (var categorie in categories)
            {
                var pointers = new List<int>();

                foreach (var pointer in categorie)
                {
                    if (categorie.Count(p => p == pointer) > 1)
                        pointers.Add(pointer);
                }


                foreach (var pointer in pointers)
                {
                    categorie.RemoveAll(p => p == pointer);
                    categorie.Add(pointer);
                }

            }
        }
        /// <summary>
        /// The schema number UpgradeSchema raises the library to and
        /// IsDBVersionGraterThenAppVersion compares against.
        /// </summary>
        internal static int SchemaVersion() => 90;
        /// <summary>
        /// Creates missing settings objects, resets a few display values and rebuilds derived
        /// counts and scores; it runs after every upgrade.
        /// </summary>
        void Initialize_Settings()
        {
            if (Library.FilterSettings == null)
                Library.FilterSettings = new Dictionary<string, SortFilter>();

            if (Library.Settings2.ShareEvents == null)
                Library.Settings2.ShareEvents = new Settings_ShareEvents();



            //для динамики показа тегов                        
            Library.GetRecords().OfType<LiveAlbum>().ForEach(p => { p.Columns = 4; });

            //удалить дубликаты с Hashvalue = 0 с focus=true            
            foreach (var filter in Library.FilterSettings.Values.Where(p => p.Focus == true && p.MediaType == CollectionType.Duplicates))
            {
                // Filters focused on duplicates are switched to photos and marked changed so the
                // change is kept.
                filter.MediaType = CollectionType.Photos;
                Library.MarkChanged(filter);
            }

            // Repeats the keyword cleanup from Cleanup_Indexes, removing keywords none of whose
            // pictures is still in the library.
            foreach (var filter in Library.Index.KeywordIndex.Keys.Where(p => !Library.Index.KeywordIndex[p].Keys.Any(Library.Index.PictureFiles.ContainsKey)).ToList())
            {
                Library.Index.KeywordIndex.TryRemove(filter, out _);
            }

            // A favorites album is created when no filter setting has the Default collection type.
            if (Library.FilterSettings.Values.FirstOrDefault(p => p.TypeObject == (uint)CollectionType.Default) == null)
                Fabric.ConstructFavoritesAlbum();

            //папки на диске, тег может измениться, для работы с защищенными паоками

            RootFolder.Customizable = true;

            //производные достаются при каждом расчете
            if (Library.Index.Locations == null)
                Library.Index.Locations = new Dictionary<int, Location>();
            // Missing place groups, GPX track settings, family settings and holiday filter are
            // created empty.
            if (Library.Index.IdGroups == null)
                Library.Index.IdGroups = new();
            if (Library.Settings2.GpxTracks == null)
                Library.Settings2.GpxTracks = new Settings_GpxTracks();
            if (this._library.Settings.Family == null)
                this._library.Settings.Family = new Settings_Family();
            if (this._library.Settings.Family.HolidayFilter == null)
                this._library.Settings.Family.HolidayFilter = new HolidayFilter();


            // Counts are recomputed after the indexes are cleaned, so they reflect only pictures
            // still present.
            RecountPictures();


            // Scores are rebuilt over a snapshot of all pictures.
            new PictureFile_ScoreRebuild(_library.Index.PictureFiles.Values.ToList()).Redo();


            // A people size of 0 is treated as unset and becomes 210.
            if (this._library.Settings.ThumbViewer.PeopleSize == 0)
                this._library.Settings.ThumbViewer.PeopleSize = 210;

            // An empty date format, or one not among the known templates, is reset to the second
            // template entry.
            if (string.IsNullOrEmpty(this._library.Settings.InfoPanel.DateFormat) || !TemplateVariables.Dates.Contains(this._library.Settings.InfoPanel.DateFormat))
                this._library.Settings.InfoPanel.DateFormat = TemplateVariables.Dates[1];//{d:dddd, dd MMMM yyyy}
        }
    }
}
