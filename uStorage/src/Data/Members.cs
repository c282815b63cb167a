using ProtoBuf;
using uCoreServices.Enumerations;
using uStorage.Data.Albums;

// Members of the data classes that their callers use and that had no counterpart in the model.
// Stored ones take new protobuf tags after the existing ones.
namespace uStorage.Data
{
    public partial class DbBase
    {
        /// <summary>Runs on each object read from the library file (the root type carries the hook).</summary>
        [ProtoAfterDeserialization]
        protected internal virtual void AfterLoad()
        {
        }
    }

    public abstract partial class DbPhysical
    {
        /// <summary>The group (album set) the object was made for; copied with the object.</summary>
        [ProtoMember(10)] public int GroupAlbumID;

        /// <summary>The text the place index is built from for this object (its description).</summary>
        internal string GetLocationName() => Description;
    }

    public partial class PictureFile
    {
        /// <summary>The lens model read from the file.</summary>
        [ProtoMember(30)] public string LensModel;
        /// <summary>Whether the face index holds the faces of this picture.</summary>
        [ProtoMember(31)] public DB.FaceIdxAssign FaceIdxAssignment;
        /// <summary>Image-check problems found on the picture.</summary>
        [ProtoMember(32)] public file_OCVEIssues OcveIssues;
        /// <summary>Version of the scene network that scored the picture (0: not scored).</summary>
        [ProtoMember(33)] public int AI_Network;
        /// <summary>Kinds of picture found by the image classifiers.</summary>
        [ProtoMember(34)] public bool IsLongExposure;
        [ProtoMember(35)] public bool IsScreenshot;
        [ProtoMember(36)] public bool IsInstagramCropped;
        [ProtoMember(37)] public bool IsInstagramSquared;
        [ProtoMember(38)] public string SelfieResult;

        /// <summary>Whether the rendering of the picture was checked (kept in the library index).</summary>
        [ProtoIgnore] public bool IsRendererChecked;
        /// <summary>Decoded image kept while faces are processed.</summary>
        [ProtoIgnore] public object DomImage;
        [ProtoIgnore] public bool ThumbnailAvailable;

        public string exifLens => LensModel;

        /// <summary>In the trash (a trash record names the picture).</summary>
        public bool IsRemoved => DB.DBInstance.Executor.IObj_IsDeleted(this);

        public bool HasGPSMetaData => MetaDataArray?.GPS?.Latitude != null && MetaDataArray.GPS.Longitude != null;

        public double Latitude => HasGPSMetaData ? (double)MetaDataArray.GPS.ToDecimal().Latitude : 0;

        public double Longitude => HasGPSMetaData ? (double)MetaDataArray.GPS.ToDecimal().Longitude : 0;

        public bool IsRaw => FileFormat == BinaryFormat.RAW;

        public bool IsVideo => this is VideoFile;

        public string ExtensionWithDot => System.IO.Path.GetExtension(StringFileSecondPath ?? string.Empty);

        public string Extension => ExtensionWithDot.TrimStart('.').ToLowerInvariant();

        public long Size => MetaDataArray?.Length ?? 0;

        public string FileNameOriginal => StringFileSecondPath;

        /// <summary>The keywords of the picture, each once.</summary>
        public List<string> SingleTags => (MetaDataArray?.IPTC_Keywords ?? new List<string>()).Distinct().ToList();

        /// <summary>Ids of the persons whose faces are on the picture, each once.</summary>
        public HashSet<int> SinglePersons => new HashSet<int>((Faces ?? new HashSet<int>())
            .Select(id => DB.Instance.Index.Faces.TryGetValue(id, out var f) ? f.PersonId : 0).Where(p => p != 0));

        public List<int> Persons => SinglePersons.ToList();

        /// <summary>How many pictures of the library were taken at the same moment as this one.</summary>
        public int GetSizeOfTimestampGroup()
        {
            var t = CreationTime;
            return DB.Instance.Index.PictureFiles.Values.Count(p => p.CreationTime == t);
        }

        /// <summary>The EXIF date the picture was taken, or null when the file gave none.</summary>
        public DateTime? GetAccurateExifCreationDateProperty(Instance library)
        {
            var t = MetaDataArray?.EXIF_TimeDigitized ?? default;
            return t == default ? null : t;
        }
    }

    public partial class Location
    {
        public string Country => IPTC?.Country;
        public string State => IPTC?.ProvinceState;
        public string City => IPTC?.City;
        public string Address => IPTC?.SubLocation;

        /// <summary>Whether the place lies within the radius (km) of the point.</summary>
        public bool InCircleRadius(GraphicProcessor.GPSDecimal center, double radiusKm)
        {
            if (GPS is null || center is null) return false;
            const double R = 6371.0;
            double lat1 = (double)GPS.Latitude * Math.PI / 180, lat2 = (double)center.Latitude * Math.PI / 180;
            double dLat = lat2 - lat1, dLon = ((double)center.Longitude - (double)GPS.Longitude) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(a))) <= radiusKm;
        }
    }

    public partial class Face
    {
        /// <summary>How sure the recognizer was that the face is its person.</summary>
        [ProtoMember(20)] public float RecognitionConfidence;
        /// <summary>The face was removed from its picture.</summary>
        [ProtoMember(21)] public bool Deleted;
    }

    public partial class Person
    {
        /// <summary>The person's cluster is hidden from the people view.</summary>
        [ProtoMember(20)] public bool HideCluster;
    }

    /// <summary>Description texts of an album: its own and the text read from its pages.</summary>
    public sealed class AlbumDescriptions
    {
        public string Description;
        public string OCR_Book;
    }

    public abstract partial class PictureFileParent
    {
        /// <summary>Text read from the album's pages.</summary>
        [ProtoMember(10)] public string OCR_Book;

        public AlbumDescriptions Descriptions => new AlbumDescriptions { Description = Description, OCR_Book = OCR_Book };
    }
}

namespace uStorage
{
    public partial class DB
    {
        /// <summary>Whether the face index holds the faces of a picture.</summary>
        public enum FaceIdxAssign
        {
            VersionRequest,
            Ok,
            Failure
        }
    }
}

namespace uStorage.Data
{
    public abstract partial class PictureFileParent
    {
        /// <summary>The album or event whose data a rebuilt copy takes over (itself).</summary>
        internal PictureFileParent getObjExtendTo() => this;
    }
}

namespace uStorage.Data
{
    public sealed partial class Event
    {
        /// <summary>Total size and number of the event's pictures, worked out when shown.</summary>
        [ProtoIgnore] public long FilesSize;
        [ProtoIgnore] public int FilesCount;
        /// <summary>The user's comment on the event.</summary>
        [ProtoMember(10)] public string Comment = string.Empty;
    }

    public sealed partial class LiveAlbum
    {
        /// <summary>How many columns the album's tag view shows.</summary>
        [ProtoMember(10)] public int Columns = 4;
    }

    public abstract partial class WebAccount
    {
        /// <summary>The user name of the account at its service.</summary>
        public string UserName => this switch
        {
            WebAccountFlickr f => f.Username,
            WebAccountSmugmug s => s.Username,
            WebAccountGoogle g => g.email,
            _ => null
        };

        /// <summary>The service of the account, as the name of its Enum_BeTag value.</summary>
        public string BeTag => this switch
        {
            WebAccountFlickr => nameof(Enum_BeTag.Flickr),
            WebAccountSmugmug => nameof(Enum_BeTag.SmugMug),
            WebAccountGoogle => nameof(Enum_BeTag.Google),
            _ => nameof(Enum_BeTag.None)
        };
    }

    /// <summary>A tree-view settings record of old libraries; schema upgrades remove it.</summary>
    [ProtoContract(SkipConstructor = true)]
    internal sealed class DBProjectSettingsTreeView : DbBase
    {
    }
}

namespace uStorage.Data.Albums
{
    public abstract partial class AlbumBase
    {
        /// <summary>Version of the album's cover; raised to make covers be drawn again.</summary>
        [ProtoMember(11)] public int CoverVersion;
    }
}

namespace uStorage
{
    public partial class Instance
    {
        /// <summary>
        /// Marks an object as changed: what is worked out from it is worked out again. An album or
        /// event has the rating (score) of its pictures recounted; the library is saved as a
        /// whole, so nothing more is kept (a changed filter is saved as it is).
        /// </summary>
        internal void MarkChanged(object changed)
        {
            if (changed is not Data.PictureFileParent parent) return;
            foreach (var link in Index.PictureFileLinks.Keys.Where(l => l.B == parent.ID).ToList())
                if (Index.PictureFiles.TryGetValue(link.A, out var file))
                    DB.DBInstance.Executor.PictureFile_SetScoreSilent(file, DB.DBInstance.Executor.PictureFile_PerformRating(file));
        }
    }
}

namespace uStorage.Data
{
    public partial class Album
    {
        /// <summary>Ids of the album's pictures.</summary>
        internal List<int> Files =>
            DB.Instance.Index.PictureFileLinks.Keys.Where(l => l.B == ID).Select(l => l.A).ToList();
    }

    public sealed partial class Folder
    {
        /// <summary>Ids of the albums in the folder (not in its subfolders).</summary>
        internal List<int> Content =>
            DB.Instance.Links.Where(l => l.Type == LinkType.Album_To_Folder && l.B == ID).Select(l => l.A).ToList();

        /// <summary>The folder and all folders below it that are not in the trash.</summary>
        internal List<Folder> GetSubtreeWithoutTrashed(Instance library)
        {
            var trashed = new HashSet<int>(library.Records.Values.OfType<TrashObject>().Select(t => t.DeletedObjectID));
            var result = new List<Folder>();
            var pending = new Stack<Folder>();
            pending.Push(this);
            while (pending.Count > 0)
            {
                var folder = pending.Pop();
                if (trashed.Contains(folder.ID) || result.Contains(folder)) continue;
                result.Add(folder);
                foreach (var link in library.Links.Where(l => l.Type == LinkType.FolderA_Inside_FolderB && l.B == folder.ID))
                    if (library.Records.TryGetValue(link.A, out var child) && child is Folder f)
                        pending.Push(f);
            }
            return result;
        }
    }

    public sealed partial class Safe
    {
        /// <summary>The objects in the safe that pass the filter.</summary>
        internal List<DbPhysical> GetObjectCopyByFilter(Func<DbBase, bool> filter) =>
            DB.Instance.Links.Where(l => l.Type == LinkType.Safe_To_DbBase && l.A == ID)
                .Select(l => DB.DBInstance.Executor.ObjectNullable(l.B) as DbPhysical)
                .Where(o => o != null && filter(o)).ToList();

        /// <summary>Opens the safe when the tag is its password.</summary>
        internal void OpenIfPassword(string tag)
        {
            if (pass != null && tag != null && Pass == tag) Status = SafeStatus.Open;
        }

        /// <summary>Empties this safe when it is the one whose tag is removed.</summary>
        internal void RemoveTagInObjectsDictionary(Safe safe)
        {
            if (safe == this)
                DB.Instance.Links.RemoveAll(l => l.Type == LinkType.Safe_To_DbBase && l.A == ID);
        }

        /// <summary>Drops from the safe the pictures whose files lie under the removed path.</summary>
        internal void Upd_RemoveBrokenObjects(string pathToRemove)
        {
            DB.Instance.Links.RemoveAll(l => l.Type == LinkType.Safe_To_DbBase && l.A == ID &&
                DB.Instance.Index.PictureFiles.TryGetValue(l.B, out var p) &&
                (p.FullFilePath ?? string.Empty).StartsWith(pathToRemove ?? "\0", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Safes keep no size figures; nothing to update.</summary>
        internal void Upd_UpdateFreeSpace(Safe toUpdate)
        {
        }
    }
}

namespace uStorage
{
    public partial class Instance
    {
        /// <summary>Filter for safe contents: library objects that are not in the trash.</summary>
        internal bool IsSafeContent(Data.DbBase obj) =>
            obj is Data.DbPhysical && !Records.Values.OfType<Data.TrashObject>().Any(t => t.DeletedObjectID == obj.ID);
    }

    public partial class SearchObject
    {
        public SearchObject()
        {
        }

        /// <summary>A suggestion that is only a text (a place name): no library object behind it.</summary>
        public SearchObject(object source, string name)
        {
            Name = name;
            Type = MatchedObject.Location;
        }
    }
}

namespace uStorage.ViewModel
{
    public partial class FaceViewModel
    {
        public uStorage.Data.FaceState DB_FaceState => Face.State;
        public float Width => Face.W;
        public float Height => Face.H;
        public float? W => Face.W;
        public float? H => Face.H;
        public float RecognitionConfidence => Face.RecognitionConfidence;
        public GraphicProcessor.FaceType FaceType => Face.FaceType;
    }
}

namespace uStorage.Data
{
    public sealed partial class SmartAlbumCondition
    {
        /// <summary>The whole condition as text: attribute, operation and value.</summary>
        public string FullConditionText => argument1 == null ? null : $"{attribute} {operation} {argument1}";
    }

    public partial class Face
    {
        /// <summary>
        /// No recognizer scored the face (it was read from the picture's metadata), so how sure
        /// its person is stays unknown; such faces are shown on their person's page.
        /// </summary>
        [ProtoMember(22)] public bool UnknownConfidence;
    }
}

namespace uStorage.Data
{
    public partial class PictureFile
    {
        /// <summary>EXIF shooting values read from the file (0 when the file gave none).</summary>
        [ProtoMember(39)] public decimal exifaperture;
        [ProtoMember(40)] public decimal exiffocallength;
        [ProtoMember(41)] public int exifiso;
        [ProtoMember(42)] public decimal exifshutterspeed;
        /// <summary>EXIF flash value (bit 0: the flash fired).</summary>
        [ProtoMember(43)] public int exifflash;

        /// <summary>3 when the picture was edited in the program, else 0.</summary>
        public int status => EditedInternally ? 3 : 0;

        public MediaType media => IsVideo ? MediaType.VIDEO : MediaType.IMAGE;

        /// <summary>The persons whose faces are on the picture.</summary>
        public List<Person> PersonTags => SinglePersons
            .Select(id => DB.Instance.Index.Persons.TryGetValue(id, out var p) ? p : null).ToList();
    }

    public sealed partial class Folder
    {
        /// <summary>The albums in the folder itself.</summary>
        internal List<Albums.AlbumBase> OwnAlbums => Content
            .Select(id => DB.Instance.Records.TryGetValue(id, out var a) ? a as Albums.AlbumBase : null)
            .Where(a => a != null).ToList();
    }

    public sealed partial class Location
    {
        private IEnumerable<string> Names => new[] { Country, State, City, Address }.Where(n => !string.IsNullOrEmpty(n));

        /// <summary>Whether one of the place's names contains the text (ignoring case).</summary>
        public bool Contains(string text) => Names.Any(n => n.Contains(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase));

        public bool StartsWith(string text) => Names.Any(n => n.StartsWith(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase));

        public bool EndsWith(string text) => Names.Any(n => n.EndsWith(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase));

        /// <summary>Whether one of the place's names is the text (ignoring case).</summary>
        public bool Is(string name) => Names.Any(n => string.Equals(n, name, StringComparison.CurrentCultureIgnoreCase));
    }
}

namespace uStorage.Data
{
    public sealed partial class SmartAlbum
    {
        /// <summary>
        /// Puts a new smart album into the library tree: it gets the default condition when it has
        /// none, and goes into the root folder.
        /// </summary>
        internal void CreateInDatabase()
        {
            if (conditions == null || conditions.Count == 0)
                AddDefaultCondition();
            var executor = DB.DBInstance.Executor;
            executor.linkManager.Add(this, executor.RootFolder);
        }
    }
}

namespace uStorage.Data
{
    public sealed partial class Person
    {
        /// <summary>Pictures whose faces of the person were removed from the library.</summary>
        [ProtoIgnore] internal List<int> FacePositionsReference = new List<int>();

        /// <summary>Whether the face (on the picture) belongs to the person.</summary>
        internal bool HasFace(int fileId, int faceId) => Faces != null && Faces.Contains(faceId);
    }
}

namespace uStorage
{
    public partial class Instance
    {
        /// <summary>The image shown while thumbnails are being made (tag 16 is new).</summary>
        [ProtoBuf.ProtoMember(16)] internal byte[] WaitImage;
    }
}

namespace uStorage.Data
{
    public abstract partial class WebAlbumUploadTask
    {
        /// <summary>Where the upload stands.</summary>
        [ProtoMember(20)] public WebAlbumTaskStatus Status;
    }
}

namespace uStorage.Data
{
    public sealed partial class Safe
    {
        /// <summary>A safe read from the library file starts closed.</summary>
        protected internal override void AfterLoad() => Status = SafeStatus.Close;
    }
}
