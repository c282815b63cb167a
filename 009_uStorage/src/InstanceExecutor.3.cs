using Extensions;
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
using uCoreServices.Extensions;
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
        /// Lists every group of two or more unprotected files that share a non-zero HashValue. A
        /// hash of zero is treated as "not computed" and never counts as a match. The group count
        /// is cached under CollectionType.Duplicates.
        /// </summary>
        public List<Duplicate> GetDuplicate()
        {
            var presentFiles = GetDelObjects().ToList();


            var result = new List<Duplicate>(FilesWithOutProtected().Where(p => p.HashValue > 0)
                .GroupBy(p => p.HashValue, p => p)
                .Where(p => p.Count() > 1)
                .Select(p => new Duplicate() { Hash = p.Key, Files = p.ToList() }));

            MediaTypesCache[CollectionType.Duplicates] = result.Count;
            return result;
        }

        public void CountDuplicates()
        {

            // Counts surplus copies rather than groups. The first file seen with a hash is
            // recorded, and each later file with the same non-zero hash adds one. For example,
            // three files sharing one hash give a count of 2.
            var source = FilesWithOutProtected().ToList();
            var dict = new ConcurrentDictionary<ulong, string>();
            var count = 0;

            // A ConcurrentDictionary and Interlocked keep the shared map and counter consistent
            // across the parallel iterations.
            System.Threading.Tasks.Parallel.For(0, source.Count, (i) =>
            {
                if (source[i].HashValue > 0 && dict.ContainsKey(source[i].HashValue))
                    Interlocked.Increment(ref count);
                else
                    dict[source[i].HashValue] = source[i].FullFilePath;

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
            // When no list is passed, the event's own unprotected files are loaded. Callers that
            // already hold the list can pass it to avoid reloading.
            if (files == null) files = PictureFileParent_FilesWithOutProtected(obj);
            PictureFile.Calculate_Dates(files, out obj.so, out obj.sp);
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
            // Builds a map from each file id to that file's parent links. It is read before any
            // link is moved below.
            var dict = ys.Parent_Link_All(files);        

            //  переменная евента, т.к. поиск уже будет идти в открытых объектах 
            Event actualEvetn = Fabric.ConstructEvent();

            actualEvetn.Name = newEventname;

            //  события (keys) кандидаты на удаление из-за полного раскидывания файлов по новым событиям 
            HashSet<Event> eventsForRemove = new HashSet<Event>();

            for (var i = 0; i < files.Count; i++)
            {
                // Only a link whose file is among the unprotected files is moved. Files without
                // such a link stay where they are.
                var pictureFileLink = dict[files[i].ObjId].Where(p => FilesWithOutProtected().Any(t => t.ObjID == p.A)).FirstOrDefault();
                if (pictureFileLink != null)
                {
                    // Each previous event is remembered once, so its dates and size can be
                    // recalculated after losing files.
                    var oldEvent = (Event)Obj(pictureFileLink.B);
                    if (!eventsForRemove.Contains(oldEvent))
                    {
                        eventsForRemove.Add(oldEvent);
                    }

                    // The old link is removed before the new one is added, so the file does not
                    // stay linked to both events.
                    yr.yp.it.TryRemove(pictureFileLink, out _);
                    yr.yp.it.TryAdd(new Link_PictureFile_To_Parent(pictureFileLink.A, actualEvetn.ObjId), 0);
                }
            }


            // Recalculation runs only after all links are moved, so the new event and every old
            // event see their final membership.
            Event_RecalcDates(actualEvetn);

            eventsForRemove.ForEach(p => Event_RecalcDates(p));

            // The event is added to EventsSet only after its dates are set.
            ys.Game_Add(actualEvetn, EventsSet);

            yv(actualEvetn);

            return actualEvetn;
        }
        /// <summary>
        /// файлы из списка evets помещаются в newEvent, evnet из списка удаляются
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="events"></param>
        internal void EndBlockForAutomorfic(Event newEvent, List<Event> events)
        {
            var eventsIds = events.Select(p => p.ObjId).ToHashSet();

            // A snapshot with ToList is needed because the loop below removes and adds entries in
            // the same dictionary.
            var links = yr.yp.it.Where(p => eventsIds.Contains(p.Key.B)).ToList();

            foreach (var link in links)
            {
                yr.yp.it.TryRemove(link);
                yr.yp.it.TryAdd(new Link_PictureFile_To_Parent(link.Key.A, newEvent.ObjId), 0);
            }

            // Merged events are taken out of both EventsSet and LastImport, so no list keeps
            // pointing at them.
            foreach (var delEvenet in events)
            {
                ys.Game_Remove(delEvenet, EventsSet);
                ys.Game_Remove(delEvenet, LastImport);
            }

            // Recalculating after the merge gives newEvent the combined date range and file
            // totals.
            Event_RecalcDates(newEvent);
        }        

        /// <summary>
        /// файлы события newEvent помещаются в album, событие newEvent удаляется
        /// </summary>
        /// <param name="newEvent"></param>
        /// <param name="album"></param>
        internal void EndBlockForAutomorfic(Event newEvent, Album album)
        {
            // Collects every link whose parent is newEvent. The links are then re-parented to the
            // album, and the event is dropped from both sets.
            var links = yr.yp.it.Where(p =>( (Obj(p.Key.B) as Event)==newEvent)).ToList();            

            foreach (var link in links)
            {
                yr.yp.it.TryRemove(link);
                yr.yp.it.TryAdd(new Link_PictureFile_To_Parent(link.Key.A, album.ObjId), 0);
            }            

            ys.Game_Remove(newEvent, EventsSet);
            ys.Game_Remove(newEvent, LastImport);
        }
        /// <summary>
        /// возвращает события из множеств EventSet
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IEnumerable<Event> EventSet_Events(EventSet obj) => Library.yh.Where(p => p.wx == obj.ObjId).Select(p => (Event)Obj(p.ObjB));

        /// <summary>
        /// возвращает словарь список событий С КЛЮЧОМ - тэг
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, List<Event>> EventSet_EventTags()

            => Library.ber().OfType<Event>().Where(p => !string.IsNullOrEmpty(p.Tag)).GroupBy(p => p.Tag).ToDictionary(p => p.Key, p => p.ToList());
        /// <summary>
        /// возвращает события из множеств EventSet
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public IEnumerable<Event> EventSet_EventsWithOutProtected(EventSet obj)
        {
            // Events that cannot currently be opened are subtracted from the set's events.
            var alien = Safe_GetClosedObjectByType<Event>().Cast<DbBase>();

            return Library.yh.Where(p => p.wx == obj.ObjId).Select(p => (Event)Obj(p.ObjB)).Cast<DbBase>().Except(alien).Cast<Event>().ToList();
        }

        /// <summary>
        /// Возвращает Events к которому принадлежит файл файл
        /// </summary>
        public Event EventSet_GetEventOfFile(PictureFile file)
             => Library.yp.it.Where(p => p.Key.A == file.ObjId)
                    .Select(p => (DbBase)Obj(p.Key.B))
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

            List<Event> eventList = new List<Event>();

            foreach (var evnt in this.EventSet_Events(obj))
            {
                // The four tests cover an event lying inside the range, overlapping its start,
                // overlapping its end, and spanning the whole range.
                if (evnt.DtStart >= dtBegin && evnt.DtEnd <= dtEnd)
                    eventList.Add(evnt);
                if (evnt.DtStart <= dtBegin && evnt.DtEnd <= dtEnd && evnt.DtEnd >= dtBegin)
                    eventList.Add(evnt);
                if (evnt.DtStart >= dtBegin && evnt.DtEnd >= dtEnd && evnt.DtStart <= dtEnd)
                    eventList.Add(evnt);
                if (evnt.DtStart <= dtBegin && evnt.DtEnd >= dtEnd)
                    eventList.Add(evnt);


            }
            return eventList;
        }
        #endregion
        /// <summary>
        /// True when the stored library was written by a newer schema than this build knows.
        /// </summary>
        public bool IsDBVersionGraterThenAppVersion() => yr.SchemaAge > InstanceExecutor.SchemaVersion();
        internal void UpgradeSchema()
        {
            // SchemaAge is raised before each step, so step n performs the upgrade into version n.
            // A library at age 17 runs steps 18 through 90 in order. Each version number is
            // applied exactly once.
            while (yr.SchemaAge < InstanceExecutor.SchemaVersion())
            {
                yr.SchemaAge++;
                UpgradeSchemaStep(yr.SchemaAge);
            }
            // These cleanups and defaults run on every call, even when no schema step was needed.
            Trash_RemoveOrphans();
            Cleanup_Indexes();
            bet();
            zf();
            Initialize_Settings();
        }
        void UpgradeSchemaStep(int i)
        {
            if (i == 3)
                yr.yi = new uCoreServices.ProjectSettings();

            if (i == 4)
                yr.yi = new uCoreServices.ProjectSettings();

            if (i == 9)
                yr.yf = new();

            //удаляет объекты из удаленных файлов
            if (i == 14)
                Cleanup_Indexes();

            if (i == 18)
            {
                yr.yp.iz = new();
                yr.yj = new ProjectSettings2();
                yr.yj.TrackingFolders = null; //  перенесен для Tracking

                //сохраняет схему локальных файлов для дальнейшего перемещения на диск                
                if (DB.DBInstance.uInstance.yi.DB.LocalPhotoStorePath != null)
                {
                    var path = DB.DBInstance.uInstance.yi.DB.LocalPhotoStorePath;
                    foreach (var file in yr.yp.ir.Values)
                    {
                        if (file.uf().Path.StartsWith(path) || file.uf().Path.Contains(BasicConstant.Path_LocalStoreDefault))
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
                yr.yp.ja = new ConcurrentDictionary<string, int>();
                // The map has just been replaced by an empty one, so this loop has no entries to
                // visit.
                foreach (var file in yr.yp.ja.Keys)
                    yr.yp.ja.TryAdd(file, yr.yp.ja[file]);
                yr.yp.ja.Clear();

            }

            if (i == 19)
            {
                foreach (var file in yr.yp.ir.Values)
                {
                    // Only files still present on disk get their times and length refreshed.
                    // Missing files keep their stored values.
                    if (uCoreServices.IO.FileSystem.IsFileExists(file.FullFilePath))
                    {
                        var info = new FileInfoExt(file.FullFilePath);
                        file.LastWriteTime = info.LastWriteTime;
                        file.CreationTime = info.CreationTime;
                        file.MetaDataArray.Length = info.Length;
                    }
                }
            }
            if (i == 20)
                yr.yi.Keywords = new Settings_Keywords();
            if (i == 21)
            {
                yr.yi.ApplicationsToEdit = new Settings_ApplicationsToEdit();
                yr.yi.ApplicationsToEdit.ApplicationPaths = new List<string>();
                yr.yj.LibraryBackup = new Settings_LibraryBackup();
            }
            //Чистит файлы без ссылок в dictonary
            if (i == 23)
            {
                var delFiles = new List<string>();

                // Drops path entries that point to a file id no longer held in ir.
                foreach (var filepath in yr.yp.ja.Keys)
                {
                    if (!yr.yp.ir.ContainsKey(yr.yp.ja[filepath]))
                        delFiles.Add(filepath);
                }
                delFiles.ForEach(p => yr.yp.ja.TryRemove(p, out _));
            }

            if (i == 25)
            {
                foreach (var dbObject in yr.ber().Where(p => p is Album))
                {
                    var album = (Album)dbObject;
                    if (yr.yp.ir.ContainsKey(album.Link_to_File))
                    {
                        var file = yr.yp.ir[album.Link_to_File];
                    }
                }
                yr.yi.ViewAndSorting.HideRemovedFiles = false;
            }

            if (i == 26)
                yr.yi.ImageProcessing = new uCoreServices.Settings_ImageProcessing();

            if (i == 27)
            {
                yr.yl = new Queue<DBTask>();
                yr.yn = new List<WebAccount>();
                Fabric.ConstructFlickrAlbumsSet(uPhoto.TR.Tree.Flickr);
            }

            if (i == 28)
                Fabric.ConstructGoogleAlbumsSet(uPhoto.TR.Tree.Google);

            if (i == 30)
                yr.yi.TreePanel.ShowNode_WEB = true;

            if (i == 33)
            {
                yr.yf.RemoveAll(p => p is DBProjectSettingsTreeView);

                // Keeps set membership entries only when their target object still exists in
                // either store.
                yr.yh.RemoveAll(p => Library.yf.ContainsKey(p.ObjB) == false && yr.yp.ir.ContainsKey(p.ObjB) == false);
            }

            if (i == 34)
            {
                // Null entries are removed first, so the UserName check below never dereferences
                // null.
                yr.yn.RemoveAll(p => p == null);
                yr.yn.RemoveAll(p => string.IsNullOrEmpty(p.UserName));
            }

            if (i == 37)
                yr.yi.ApplicationsToEdit.DefaultEditProgram = new Dictionary<string, string>();

            if (i == 38)
                yr.ber().Where(p => p is LiveAlbum || p is Album).ForEach(p => yr.bfx(p)); //пересчет рейтинга

            if (i == 39)
                foreach (var album in yr.ber().Where(p => p is SmartAlbum).Select(p => (SmartAlbum)p).ToList())
                    album.uu.RemoveAll(p => p == null || string.IsNullOrEmpty(p.FullConditionText));

            if (i == 40)
            {
                yr.yi.ThumbViewer.Thumbnails_ShowBadges = true;
                // Only web accounts tagged Google are kept.
                yr.yn.RemoveAll(p => p.BeTag != Enum.GetName(typeof(Enum_BeTag), Enum_BeTag.Google));
                yw();
            }

            if (i == 41)
                foreach (var file in yr.bes().Where(p => p.MetaDataArray.Description.Contains("<Smart_Cimkoztso=\\")))
                    file.MetaDataArray.Description = string.Empty;

            if (i == 42)
                yr.yi.Hints = new uCoreServices.Settings_Hints();

            if (i == 43)
            {
                ze();
                foreach (var file in yr.bes().Where(p => !p.MetaDataArray.BelongExif.EXIF.SoftwareShotOn.IsEmpty()))
                    file.MetaDataArray.EXIF.SoftwareUsed = string.Empty;
            }

            if (i == 47)
            {
                yr.yp.jb = new();
                yr.yp.jc = new();
            }



            if (i == 49)
            {
                yr.yi.InfoPanel.Basic = Library.yi.InfoPanel.Metadata = Library.yi.InfoPanel.Faces = Library.yi.InfoPanel.Keywords = Library.yi.InfoPanel.LCD = true;
                yr.yi.TreePanel.ShowMediaTypes = yr.yi.TreePanel.ShowTimeline = yr.yi.TreePanel.ShowRecent = true;
                yr.yi.ViewAndSorting.Description = yr.yi.ViewAndSorting.Ratings = yr.yi.ViewAndSorting.Timestamp = true;
            }

            if (i == 51)
            {
                Library.yi.ImageProcessing.AddPersonNameToKeywords = true;
                Library.yi.InfoPanel.AppearsIn = true;
            }

            if (i == 71)
                Fabric.vr("Y");

            if (i == 80)
            {
                // Incremented once per album, in a single pass.
                yr.ber().OfType<AlbumBase>().ForEach(p => p.tz++);
                Library.yi.ThumbViewer.TitleTextSize = TitleTextSize.Normal;
            }

            if (i == 90)
                yr.yp.ir.Values.Where(p => p.OcveIssues != file_OCVEIssues.None).ForEach(p => p.OcveIssues = file_OCVEIssues.None);
        }

        void Trash_RemoveOrphans()
        {
            // ToList takes a snapshot, because trash entries are removed from yf during the loop.
            foreach (var trashCan in Trash_GetAllTrashObjects().ToList())
            {
                // A trash entry is dropped when its deleted object exists in neither the object
                // store nor the file store.
                if (!yr.yf.ContainsKey(trashCan.DeletedObjectID) && !yr.yp.ir.ContainsKey(trashCan.DeletedObjectID))
                    yr.yf.Remove(trashCan.ObjId);
            }
        }

        void Cleanup_Indexes()
        {
            if (yr.yp.iy == null)
                yr.yp.iy = new HashSet<int>();

            // Drops the DateTime.MinValue key, the default for a date that was never set.
            yr.yp.iv.Keys.Where(p => p == new DateTime(1, 1, 1)).ToList().ForEach(p => yr.yp.iv.Remove(p));
            // Index keys with no entry in ja are removed. Each list is copied before removal so
            // the dictionary is not changed while it is being enumerated.
            yr.yp.iu.Keys.Where(p => Library.yp.ja.ContainsKey(p) == false).ToList().ForEach(p =>Library.yp.iu.TryRemove(p, out _));
            yr.yp.iw.Keys.Where(p => Library.yp.ja.ContainsKey(p) == false).ToList().ForEach(p => Library.yp.iw.Remove(p));
            yr.yp.ix.Keys.Where(p => Library.yp.ja.ContainsKey(p) == false).ToList().ForEach(p => Library.yp.ix.Remove(p));

            if (yr.yp.jf == null)
                yr.yp.jf = new HashSet<int>();

            // Keywords with fewer than two entries are reset to an empty set rather than removed,
            // so the key stays present.
            foreach (var keyword in yr.yp.jh.Where(p => p.Value.Count < 2).ToList())
            {
                yr.yp.jh[keyword.Key] = new HashSet<int>();
            }
        }
        /// <summary>
        /// Keeps one copy of each repeated value and moves it to the end of its list. For example,
        /// [5, 7, 5] becomes [7, 5]. A value listed twice in pointers is handled twice with the
        /// same result.
        /// </summary>
        private void RemoveRepeatedPointers(IEnumerable<List<int>> v)
        {
            foreach (var categorie in v)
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
        /// Each increase of this number needs a matching branch in UpgradeSchemaStep. Otherwise
        /// that version passes as a no-op.
        /// </summary>
        internal static int SchemaVersion() => 90;
        void Initialize_Settings()
        {
            if (Library.FilterSettings == null)
                Library.FilterSettings = new Dictionary<string, SortFilter>();

            if (Library.yj.ShareEvents == null)
                Library.yj.ShareEvents = new Settings_ShareEvents();



            //для динамики показа тегов                        
            Library.ber().OfType<LiveAlbum>().ForEach(p => { p.Columns = 4; });

            //удалить дубликаты с Hashvalue = 0 с focus=true            
            foreach (var filter in Library.bes().Where(p => p.yb == true && p.MediaType == CollectionType.Duplicates))
            {
                filter.MediaType = CollectionType.Photos;
                Library.bfx(filter);
            }

            foreach (var filter in Library.yp.iu.Keys.Where(p => Library.yp.ja.ContainsKey(p) == false).ToList())
            {
                Library.yp.iu.TryRemove(filter, out _);
            }

            // Guarantees exactly one favourites album exists when none of type Default is found.
            if (Library.ber().FirstOrDefault(p => p.TypeObject == (uint)CollectionType.Default) == null)
                Fabric.ConstructFavoritesAlbum();

            //папки на диске, тег может измениться, для работы с защищенными паоками

            RootFolder.Customizable = true;

            //производные достаются при каждом расчете
            if (Library.yp.jg == null)
                Library.yp.jg = new Dictionary<int, Location>();
            if (Library.yp.jh == null)
                Library.yp.jh = new();
            if (Library.yj.GpxTracks == null)
                Library.yj.GpxTracks = new Settings_GpxTracks();
            if (this.yr.yi.Family == null)
                this.yr.yi.Family = new Settings_Family();
            if (this.yr.yi.Family.HolidayFilter == null)
                this.yr.yi.Family.HolidayFilter = new HolidayFilter();


            zg();


            new PictureFile_ScoreRebuild(yr.yp.ir.Values.ToList()).__n97aceb03f8f51841993943cb();


            // Zero means the size was never set, so it gets the default of 210.
            if (this.yr.yi.ThumbViewer.PeopleSize == 0)
                this.yr.yi.ThumbViewer.PeopleSize = 210;

            // An empty format, or one not in the known list, falls back to the second template.
            if (string.IsNullOrEmpty(this.yr.yi.InfoPanel.DateFormat) || !TemplateVariables.Dates.Contains(this.yr.yi.InfoPanel.DateFormat))
                this.yr.yi.InfoPanel.DateFormat = TemplateVariables.Dates[1];//{d:dddd, dd MMMM yyyy}
        }
    }
}
