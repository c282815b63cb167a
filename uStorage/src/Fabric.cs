/*
 * Factory for library objects. Each Construct method passes a fresh object through Init, which
 * assigns a new id and creation date and registers the object in Executor.Library.Records unless
 * it is a PictureFile. Init also clears any thumbnail already stored under that id. Faces, persons
 * and locations go through InitNoAdd instead and are registered in the index collections. The
 * static Executor must be assigned before any of these methods is called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using uCoreServices;
using uPhoto;
using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage
{
    public class Fabric
    {
        /// <summary>
        /// Static, so all construction goes through whichever executor was assigned last.
        /// </summary>
        public static InstanceExecutor Executor;

        public static DbBase Init(DbBase obj)
        {
            obj.ID = Executor.NewObjectId();
            obj.ObjectDate = DateTime.Now;
            // if the object is a photo its registered during import no need here to re-register
            if (!(obj is PictureFile))
            {
                Executor.Library.Records.Add(obj.ObjID, obj);
            }

            // Removes any thumbnail already stored for the new id before the object is handed out.
            DeleteStaleThumbnail(obj.ObjID);
            return obj;
        }
        private static void DeleteStaleThumbnail(int id)
        {
            // Any failure while checking or deleting the thumbnail is logged and swallowed, so
            // construction still continues.
            try
            {
                if (ThumbnailsEngine.ThumbnailExists(id))
                {
                    ThumbnailsEngine.DeleteThumbnail(id);
                }
            }
            catch (Exception ex)
            {
                uCoreServices.Logger.Logger.Instance.Log("Library incoherence message:" + ex);
            }
        }
        /// <summary>
        /// Like Init, but it does not set ObjectDate or add the object to Library.Records. Callers
        /// register the object themselves, as ConstructFace, ConstructPerson and ConstructLocation
        /// do.
        /// </summary>
        public static DbBase InitNoAdd(DbBase obj)
        {
            obj.ID = Executor.NewObjectId();
            DeleteStaleThumbnail(obj.ObjID);
            return obj;
        }
        
        public static EventSet ConstructEventSet()
        {
            // Init returns the same object it was given, so these as casts always yield the new
            // instance.
            return Init(new EventSet()) as EventSet;
        }
        public static EventSet_LastImport ConstructEventSet_LastImport()
        {
            return Init(new EventSet_LastImport()) as EventSet_LastImport;
        }
        public static Trash ConstructTrash()
        {
            return Init(new Trash()) as Trash;
        }
        public static Safe ConstructSafe()
        {
            return Init(new Safe()) as Safe;
        }
        public static SafeSet ConstructSafeSet()
        {
            return Init(new SafeSet()) as SafeSet;
        }
        public static TrashObject ConstructTrashObject()
        {
            return Init(new TrashObject()) as TrashObject;
        }
        public static Album ConstructAlbum()
        {
            return Init(new Album()) as Album;
        }
        public static LiveAlbum ConstructLiveAlbum()
        {
            return Init(new LiveAlbum()) as LiveAlbum;
        }
        public static Last12MonthsQueryAlbum ConstructLast12MonthsQueryAlbum()
        {
            return Init(new Last12MonthsQueryAlbum()) as Last12MonthsQueryAlbum;
        }
        public static CalendarYearQueryAlbum ConstructCalendarYearQueryAlbum()
        {
            return Init(new CalendarYearQueryAlbum()) as CalendarYearQueryAlbum;
        }
        public static CalendarMonthQueryAlbum ConstructCalendarMonthQueryAlbum()
        {
            return Init(new CalendarMonthQueryAlbum()) as CalendarMonthQueryAlbum;
        }
        public static Event ConstructEvent()
        {
            return Init(new Event()) as Event;
        }
        public static SmartAlbum ConstructSmartAlbum()
        {
            return Init(new SmartAlbum()) as SmartAlbum;
        }
        public static Folder ConstructFolder(string name)
        {
            // Here the name is set after Init, while the web album constructors below set it
            // before Init.
            return (Folder)(Init(new Folder()) as Folder).SetName(name);
        }
        public static TaggedQueryAlbum ConstructTaggedQueryAlbum()
        {
            return Init(new TaggedQueryAlbum()) as TaggedQueryAlbum;
        }
        public static FavoritesQueryAlbum ConstructFavoritesAlbum()
        {
            return Init(new FavoritesQueryAlbum()) as FavoritesQueryAlbum;
        }
        public static uStorage.Data.FlickrAlbum ConstructFlickrAlbum(string name)
        {
            return Init(new uStorage.Data.FlickrAlbum().SetName(name)) as uStorage.Data.FlickrAlbum;
        }
        public static uStorage.Data.GoogleAlbum ConstructGoogleAlbum(string name)
        {
            return Init(new uStorage.Data.GoogleAlbum().SetName(name)) as uStorage.Data.GoogleAlbum;
        }
        
        public static SmugMugAlbum ConstructSmugMugAlbum(string name)
        {
            return Init(new SmugMugAlbum().SetName(name)) as SmugMugAlbum;
        }
        internal static SmugMugAlbumsSet ConstructSmugMugAlbumsSet(string name)
        {
            return Init(new SmugMugAlbumsSet().SetName(name)) as SmugMugAlbumsSet;
        }

        public static FlickrAlbumsSet ConstructFlickrAlbumsSet(string name)
        {
            return Init(new FlickrAlbumsSet().SetName(name)) as FlickrAlbumsSet;
        }
        public static GoogleAlbumsSet ConstructGoogleAlbumsSet(string name)
        {
            return Init(new GoogleAlbumsSet().SetName(name)) as GoogleAlbumsSet;
        }
        public static PictureFile ConstructPictureFile()
        {
            return Init(new PictureFile()) as PictureFile;
        }
        public static VideoFile ConstructVideoFile()
        {
            return Init(new VideoFile()) as VideoFile;
        }

        internal static Face ConstructFace()
        {
            // TryAdd returns false instead of throwing if the id is already present, and that
            // result is ignored here.
            var face = InitNoAdd(new Face()) as Face;
            DB.DBInstance.uInstance.Index.Faces.TryAdd(face.ObjID, face);
            return face;
        }

        internal static Person ConstructPerson(int initialFaceId, string name)
        {
            // initialFaceId must already be in Index.Faces. The person is built from that face's
            // id, and the face then gets a PersonId pointing back, so the two are linked both
            // ways.
            var person = (Person)InitNoAdd(new Person(DB.DBInstance.uInstance.Index.Faces[initialFaceId].ObjID));
            person.Name = name;
            DB.DBInstance.uInstance.Index.Faces[initialFaceId].PersonId = person.ObjID;
            DB.DBInstance.uInstance.Index.Persons.Add(person.ObjID, person);
            return person;
        }
        public static Location ConstructLocation()
        {
            var location = (Location)InitNoAdd(new Location());
            // Each location gets an entry in Locations and an empty id set in IdGroups, both under
            // the same id.
            DB.DBInstance.uInstance.Index.Locations.Add(location.ObjID, location);
            DB.DBInstance.uInstance.Index.IdGroups.Add(location.ObjID, new HashSet<int>());
            return location;
        }
    }
}
