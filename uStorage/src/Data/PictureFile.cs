/*
 * Persisted record for one picture file, with VideoFile stored as protobuf subtype 100. The file's
 * location is kept as two parts: a folder id that GetFirstPath resolves through DBInstance's index
 * on every access, and the file name with its extension. The full-path properties, the existence
 * test and the change checks all build on that pair. SetFileTimeAttributes records the write time,
 * creation time, length and XMP sidecar date. Check_LastWriteTimeOfFile_IsChanged later compares
 * those against the disk. Score combines metadata, faces, file size and date into one ranking
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uCoreServices.Interfaces;
using uCoreServices.IO;
using uCoreServices.Text;
using static uStorage.DB;
using uStorage.ViewModel;
using FileInfo = System.IO.FileInfo;
using GraphicProcessor;
namespace uStorage.Data
{
    [ProtoBuf.ProtoContract]
    [ProtoBuf.ProtoInclude(100, typeof(VideoFile))]
    public partial class PictureFile : DbPhysical, IPictureFile, ICalendarObject_2, ITaggedObject, IFavoritedObject
    {
        /// <summary>
        /// The contract does not skip the constructor, so these defaults exist before deserialized
        /// members overwrite them; Faces and Scenes stay non-null when a saved record has none.
        /// </summary>
        public PictureFile()
        {
            FirstpathId = 0;
            MetaDataArray = new MetaData_GeneralItem();
            tagged = false;
            Faces = new HashSet<int>();
            Scenes = new List<SceneResult>();
        }

        /// <summary>
        /// Set to the current local time whenever the record is initialised from a file.
        /// </summary>
        [ProtoBuf.ProtoMember(1)] internal DateTime isolatedDate;
        [ProtoBuf.ProtoMember(2)] internal TypeOfPath _TypeOfFileStore;
        [ProtoBuf.ProtoMember(3)] internal string StringFileSecondPath;
        [ProtoBuf.ProtoMember(4)] internal BinaryFormat FileFormat;
        [ProtoBuf.ProtoMember(5)] public ulong Hash;
        [ProtoBuf.ProtoMember(6)] internal bool tagged;
        /// <summary>
        /// Backing field for MetaDataArray, which is serialized through the property as member 7.
        /// </summary>
        private MetaData_GeneralItem baseMetaDataArray;
        [ProtoBuf.ProtoMember(8)] internal DateTime lastWriteTimeFile;
        [ProtoBuf.ProtoMember(9)] internal DateTime creationTimeFile;
        [ProtoBuf.ProtoMember(10)] public bool SidecarXMPPresent;
        [ProtoBuf.ProtoMember(11)] public bool EditedInternally;
        [ProtoBuf.ProtoMember(12)] public string EditedOriginalFile;
        [ProtoBuf.ProtoMember(13)] internal DateTime logoDate;

        [ProtoBuf.ProtoMember(14)]
        public FaceRecognitionState FacesState;

        [ProtoBuf.ProtoMember(15)] public DateTime FacesProcessingDate;
        /// <summary>
        /// Not a protobuf member, so it reads false again after every load.
        /// </summary>
        public bool FacesFailedToProcess;
        /// <summary>
        /// Index key of the folder; 0 until SetFromFile or SetFirstPath assigns it.
        /// </summary>
        [ProtoBuf.ProtoMember(16)] internal int FirstpathId;
        [ProtoBuf.ProtoMember(17)] internal bool favorite;
        [ProtoBuf.ProtoMember(18)] public int LocationId;
        [ProtoBuf.ProtoMember(19)] public HashSet<int> Faces;
        [ProtoBuf.ProtoMember(20)] public List<SceneResult> Scenes;

        [ProtoBuf.ProtoMember(7)]
        public MetaData_GeneralItem MetaDataArray
        {
            get => baseMetaDataArray;
            internal set => baseMetaDataArray = value;
        }

        /// <summary>
        /// Resolved on every call, and the path properties call it up to three times each, so every
        /// path depends on the index entry for FirstpathId.
        /// </summary>
        internal FirstPath GetFirstPath() => DBInstance.uInstance.Index.GetFirstPath(FirstpathId);
        public string FileFirstPathString => GetFirstPath().Path;

        /// <summary>
        /// Не сохранять. То же что и LocationId
        /// </summary>
        public int Location => LocationId;
        /// <summary>
        /// Полное имя папки
        /// </summary>
        public FirstPath GetFileFirstPathObj => GetFirstPath();


        public DateTime LastWriteTime => lastWriteTimeFile;
        public DateTime CreationTimeFile => creationTimeFile;

        /// <summary>
        /// Дата, по которой фотографии сортируются по хронологии на центральной панели
        /// </summary>
        public override DateTime SortDate => MetaDataArray.EXIF_TimeDigitized;


        /// <summary>
        /// Runtime-only; the Score getter fills both on each read and neither is saved.
        /// </summary>
        [ProtoBuf.ProtoIgnore] public int CacheState;
        [ProtoBuf.ProtoIgnore] public double ScoreCached;

        /// <summary>
        /// The display name is the file name without its extension (only the suffix: "a.jpg.jpg"
        /// becomes "a.jpg"). The time attributes are read
        /// last, after the folder id is set, because the sidecar check builds FullFilePath from it.
        /// </summary>
        public void SetFromFile(FileInfoExt fileInfo, FirstPath newFirstPath)
        {
            isolatedDate = DateTime.Now;
            _TypeOfFileStore = TypeOfPath.Full;
            SetNameInternal(TextFormatter.CutFileExtension(fileInfo.Name));
            FirstpathId = newFirstPath.ObjID;
            // The stored second path keeps the extension while the display name drops it, e.g.
            // "IMG_1.JPG" is stored as is and named "IMG_1".
            StringFileSecondPath = fileInfo.Name;
            FileFormat = FAL.GetFileFormat(fileInfo);
            SetFileTimeAttributes(fileInfo.FullName);
        }

        public void SetFirstPath(FirstPath path)
        {
          FirstpathId = path.ID;  
        }

        public void SetSecondPath(FileInfoExt fileInfo)
        {   
            StringFileSecondPath = fileInfo.Name;
            FileFormat = FAL.GetFileFormat(fileInfo);
        }

        /// <summary>
        /// Sets the same name, file and format fields as SetFromFile but neither folder id nor file
        /// times, so the folder must be assigned before any path property is read; returns this for
        /// chaining.
        /// </summary>
        public PictureFile Init(FileInfoExt fi)
        {
            isolatedDate = DateTime.Now;
            _TypeOfFileStore = TypeOfPath.Full;
            SetNameInternal(TextFormatter.CutFileExtension(fi.Name));
            StringFileSecondPath = fi.Name;
            FileFormat = FAL.GetFileFormat(fi);
            return this;
        }

        /// <summary> Формат файла </summary>
        public BinaryFormat PictureFormat => FileFormat;

        /// <summary>
        /// Полный путь к файлу в нижнем регистре
        /// </summary>
        public string? FullFilePath
        {
            get
            {
                // A bare drive folder such as "D:" gets an explicit separator: with file "a.jpg"
                // this gives "d:\a.jpg", while Path.Combine("D:", "a.jpg") would produce the
                // drive-relative "D:a.jpg".
                if ((GetFirstPath().Path[1] == ':' && GetFirstPath().Path.Length == 2))
                    return (GetFirstPath().Path + @"\" + StringFileSecondPath).ToLower();
                // Lower-cased for comparison; code that touches the disk uses
                // OriginalFullFilePath, which keeps the original case.
                return System.IO.Path.Combine(GetFirstPath().Path, StringFileSecondPath).ToLower();;
            }
        }
        
        public string? OriginalFullFilePath
        {
            get
            {
                if ((GetFirstPath().Path[1] == ':' && GetFirstPath().Path.Length == 2))
                    return GetFirstPath().Path + @"\" + StringFileSecondPath;
                return System.IO.Path.Combine(GetFirstPath().Path, StringFileSecondPath);
            }
        }

        public string? GetFileSecondPath => StringFileSecondPath;
        public string? GetFileFirstPath => GetFirstPath().Path;
        /// <summary>
        /// Возвращает оригинальный путь
        /// </summary>
        public string? FileFolderOriginal => GetFirstPath().Original;
        

        /// <summary> Дата публикации, дата записи </summary>
        public DateTime CreationTime => MetaDataArray.EXIF_TimeDigitized;

        /// <summary> Флаг </summary>
        public bool Tagged => tagged;
        
        /// <summary> Избранное </summary>
        public bool Favorite => favorite;

        /// <summary>
        /// Returns the case-preserving path, not the lower-cased FullFilePath.
        /// </summary>
        public string GetFullFilePath()
        {
            return OriginalFullFilePath;
        }

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.File;
        }
        
        /// <summary>
        /// Проверяет, существует ли файл изображения по указанному пути.
        /// </summary>
        /// <param name="skipNetwork">Не проверяет файл, лежащий по сетевому пути, и сразу возвращает true - так быстрее.</param>
        /// <returns>True, если файл существует, иначе false.</returns>
        public bool TestPictureStreamExists(bool skipNetwork = false)
        {
            if (string.IsNullOrEmpty(FullFilePath)) return false;
            // Paths starting with "\\" are UNC network paths; with skipNetwork they are reported
            // as present without any file system call.
            if (skipNetwork && OriginalFullFilePath.StartsWith(@"\\"))
                return true;
            return FileSystem.IsFileExists(OriginalFullFilePath);
        }

        public static long GetFilesSize(IEnumerable<PictureFile> files)
        {
            long sum = 0;
            // Sums the length recorded by SetFileTimeAttributes, not the current size on disk; an
            // empty sequence gives 0.
            foreach (var pictureFile in files) sum += pictureFile.MetaDataArray.Length;
            return sum;
        }

        public static void Calculate_Dates(IEnumerable<PictureFile> files, out DateTime startDate,
            out DateTime endDate)
        {
            // Starting at the opposite extremes means an empty sequence returns startDate =
            // MaxValue and endDate = MinValue, so start later than end signals no files.
            endDate = DateTime.MinValue;
            startDate = DateTime.MaxValue;
            foreach (var pictureFile in files)
            {
                if (pictureFile.MetaDataArray.EXIF_TimeDigitized > endDate)
                    endDate = pictureFile.MetaDataArray.EXIF_TimeDigitized;
                if (pictureFile.MetaDataArray.EXIF_TimeDigitized < startDate)
                    startDate = pictureFile.MetaDataArray.EXIF_TimeDigitized;
            }
        }

        public List<string> GetKeywords()
        {
            return MetaDataArray.IPTC_Keywords;
        }

        /// <summary>
        /// Returns IPTC keywords as flatten string
        /// </summary>
        /// <returns></returns>
        public string FlatKeywords()
        {
            // Sorts a copy, so the stored keyword order is untouched; ["sea", "beach"] gives
            // "beach, sea".
            var lst = new List<string>(MetaDataArray.IPTC_Keywords);
            lst.Sort();
            return string.Join(", ", lst.ToArray()).Trim();;
        }

        public FileChanges Check_LastWriteTimeOfFile_IsChanged()
        {
            FileChanges Result = new FileChanges();
            // If the file is missing, the method returns a new FileChanges without setting either
            // flag.
            FileInfoExt fileInfo = new FileInfoExt(FullFilePath);
            if (fileInfo.Exists)
            {
                // A record that never stored a write time adopts the disk value first, so write
                // time alone cannot flag it; creation time or length still can.
                if (lastWriteTimeFile == DateTime.MinValue) lastWriteTimeFile = fileInfo.LastWriteTime;
                Result.FileChanged = lastWriteTimeFile != fileInfo.LastWriteTime ||
                                     creationTimeFile != fileInfo.CreationTime ||
                                     MetaDataArray.Length !=
                                     fileInfo.Length;
                // The presence flag changes only when a sidecar object is returned; otherwise the
                // previous value is kept.
                var sidecar = FileInfoExt.GetXMPSidecar(fileInfo);
                if (sidecar != null) SidecarXMPPresent = sidecar.Exists;
                if (SidecarXMPPresent)
                {
                    var Changes = FileInfoExt.FastLastWriteTimeCheckSidecar(FullFilePath);
                    // The first sidecar date seen is stored and reported as changed. Later calls
                    // only compare it, so a changed sidecar keeps being reported until
                    // SetFileTimeAttributes stores the new date.
                    if (logoDate == DateTime.MinValue)
                    {
                       logoDate=Changes.Changed;
                        Result.SidecarChanged = true;
                    }
                    else
                    {
                        Result.SidecarChanged = logoDate != Changes.Changed;
                    }   
                }
            }

            return Result;
        }

        public FileAttribs GetFileTimeAttributes()
        {
            return new FileAttribs() { Changed = lastWriteTimeFile, Created = creationTimeFile };
        }

        public void SetFileTimeAttributes(string path)
        {
            FileInfoExt fileInfo = new FileInfoExt(path);
            // For a missing file, the stored times and length are left as they were, but the
            // sidecar check below still runs.
            if (fileInfo.Exists)
            {
                lastWriteTimeFile = fileInfo.LastWriteTime;
                creationTimeFile = fileInfo.CreationTime;
                MetaDataArray.Length = fileInfo.Length;
            }

            var sidecar = FileInfoExt.GetXMPSidecar(fileInfo);
            if (sidecar != null) SidecarXMPPresent = sidecar.Exists;
            if (SidecarXMPPresent)
            {
                // Builds the path from FirstpathId, so the folder id must be set before this call.
                var Changes = FileInfoExt.FastLastWriteTimeCheckSidecar(FullFilePath);
                if (Changes != null) logoDate=Changes.Changed;
            }
        }

        public string? GetFullFileName()
        {
            // Rebuilds the name from the display name plus the stored file's extension: name
            // "Holiday" with "img.JPG" gives "Holiday.JPG"; with no dot, only the name is
            // returned.
            int index = StringFileSecondPath.LastIndexOf('.');
            if (index < 0) return GetName();
            return GetName() + '.' + StringFileSecondPath.Substring(index + 1,
                StringFileSecondPath.Length - index - 1);
        }

        public List<string> AnyText()
        {
            // Name, description, folder and file name are lower-cased, while keywords and the
            // camera model are added as stored; the camera model entry may be null.
            List<string> _default = new List<string>(1) { Name.ToLower() };
            if (GetDescription() != null)
                _default.Add(GetDescription().ToLower());
            _default.Add(GetFirstPath().Path.ToLower());
            _default.Add(StringFileSecondPath.ToLower());
            _default.AddRange(MetaDataArray.IPTC_Keywords.ToArray());
            _default.Add(MetaDataArray.EXIF_CameraModel);
            return _default;
        }

        /// <summary>
        /// Возвращает унифицированный класс PictureFile-наследник (приведение из объекта).
        /// </summary>
        /// <param name="obj">Объект для привидения к наследнику PictureFile</param>
        /// <returns>Наследник PictureFile</returns>
        public static PictureFile FromObject(object obj)
        {
            // Null throws. Any PictureFile, VideoFile included, is returned as is, a FaceViewModel
            // is unwrapped to its File, and anything else yields null.
            if (obj == null) throw new NullReferenceException();
            if (obj is PictureFile) return obj as PictureFile;
            if (obj is FaceViewModel) return (obj as FaceViewModel).File;
            return null;
        }

        public BinaryFormat CompatibleSaveFormat()
        {
            // JPEG, RAW, PNG and TIFF keep their own format. An OTHER file ending in ".jp2" or
            // ".jpf" maps to JPEG2000, and every remaining case falls back to PNG.
            if (FileFormat == BinaryFormat.JPEG || FileFormat == BinaryFormat.RAW || FileFormat == BinaryFormat.PNG ||
                FileFormat == BinaryFormat.TIFF) return FileFormat;
            if (FileFormat == BinaryFormat.OTHER) //jp2k
            {
                if (FullFilePath.ToLower().EndsWith(".jp2") || FullFilePath.ToLower().EndsWith(".jpf"))
                {
                    return BinaryFormat.JPEG2000;
                }
            }

            return BinaryFormat.PNG;
        }

        internal double GetDaysDifference()
        {

            // Approximates day of year with 30-day months and penalises distance from 196. For 16
            // July, 6*30+16 = 196, giving 0; for 1 January, |196-1|*0.3 = 58.5; for 31 December,
            // |196-361|*0.3 = 49.5.
            return Math.Abs(196 - (MetaDataArray.EXIF_TimeDigitized.Month - 1) * 30 - MetaDataArray.EXIF_TimeDigitized.Day) * 0.3f;
        }

        internal double GetFaceScore()
        {
            // The five faces with the largest 3*Width+Height each add (0.5+(Width+Height)*0.8)*20.
            // That sum times 17 is raised to 0.5+(min(5,count)*0.85)^1.6, then min(count,6)^1.5*6
            // and 35 per face are added. No faces gives 0. One face of 0.1 by 0.1 gives about
            // 973+6+35 ≈ 1014.
            return Math.Pow(MetaDataArray.Faces.OrderByDescending(b => b.Width * 3 + b.Height).Take(5).Sum(b => (0.5 + (b.Width + b.Height) * 0.8) * 20) * 17d, 0.5 + Math.Pow(Math.Min(5 , MetaDataArray.Faces.Count) * 0.85, 1.6))
                   + Math.Pow(Math.Min(MetaDataArray.Faces.Count, 6f), 1.5) * 6d
                   + MetaDataArray.Faces.Count * 35;
        }

        public double Score
        {
            // Recomputed on every read. Rating adds only from 4 up, and each brand found in the
            // camera model adds 10 independently. Example: favorite, rating 5, three keywords,
            // 1,000,000 bytes, a "Canon" model, no faces, taken 16 July:
            // 0.3+50+100+15*ln(11)≈35.97+10 ≈ 196.3; a video loses 100.
            get {

                // A null camera model becomes empty so the brand checks' ToLower calls cannot
                // fail.
                var cameraModel = MetaDataArray.EXIF_CameraModel ?? string.Empty;
            ScoreCached = (MetaDataArray.IPTC_Keywords != null ? MetaDataArray.IPTC_Keywords.Count / 10f : 0)
                          + (MetaDataArray.Rating >= 4 ? MetaDataArray.Rating * 10f : 0)
                          + (favorite ? 100 : 0)
                          + GetFaceScore()
                          + Math.Log(1 + MetaDataArray.Length / 100000d) * 15f
                          + (MetaDataArray.EXIF != null && MetaDataArray.EXIF.CustomRendered == 8 ? 50 : 0)
                          + (cameraModel
                                  .ToLower().Contains("sony") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("nikon") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("canon") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("fujifilm") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("panasonic") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("olympus") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("ricoh") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("leica") ? 10 : 0)
                          + (cameraModel
                                  .ToLower().Contains("hasselblad") ? 10 : 0)
                          + (MetaDataArray.IPTC != null && !string.IsNullOrEmpty(MetaDataArray.IPTC.SubLocation) &&
                             !string.IsNullOrEmpty(MetaDataArray.IPTC.City)
                              ? 20
                              : 0)
                          + (!string.IsNullOrEmpty(MetaDataArray.Caption) && !string.IsNullOrWhiteSpace(MetaDataArray.Caption) 
                              ? 20
                              : 0)
                          - GetDaysDifference()
                          - (this is IVideoFile ? 100 : 0);
            // Marks ScoreCached as filled by this read.
            CacheState = 1;
            return ScoreCached;
            }
        }
    }
}
