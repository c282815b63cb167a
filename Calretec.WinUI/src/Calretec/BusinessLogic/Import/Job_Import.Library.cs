using GraphicProcessor;
using GraphicProcessor.Commands;
using uCoreServices.BusinessLogic;
using uCoreServices.FAL;
using uStorage;
using uStorage.Command;
using uStorage.Data;

namespace Calretec.BusinessLogic.Import
{
    public partial class Job_Import
    {
        /// <summary>
        /// Reads the file's metadata and makes its square thumbnail, then adds it to the library.
        /// A file whose metadata can't be read (not a picture or video) is skipped.
        /// </summary>
        partial void AddFile(FileInfoExt file, ref object added, ref bool existing)
        {
            FileImportResult import = Read(file);
            if (import == null)
            {
                return;
            }
            OnRead(file, import);
            PictureFile picture = DB.DBInstance.Executor.sAddFile(file, import, out bool had);
            existing = had;
            added = picture;
            if (RemovableDrive != null && picture != null)
            {
                // The memory-card browser marks the card's files already imported from these records.
                DB.DBInstance.ExecCommand(new uStorage.Command.AddMemoryCardFileCommand(new RemovableFile
                {
                    Path = file.FullName,
                    Name = file.Name,
                    LastWriteTime = file.LastWriteTime,
                    Size = file.Length,
                    PictureFileId = picture.ObjID,
                    VolumeSerialString = RemovableDrive.VolumeSerial,
                }));
            }
        }

        /// <summary>Adds what the import's source knows of the file to what was read from it.</summary>
        protected virtual void OnRead(FileInfoExt file, FileImportResult import)
        {
        }

        /// <summary>
        /// With an event asked for (StoreEventInDB), the pictures the import added make a new event,
        /// named EventName, among the library's events.
        /// </summary>
        partial void AddEvent()
        {
            List<PictureFile> pictures = AddedPictures.OfType<PictureFile>().ToList();
            if (!StoreEventInDB || pictures.Count == 0)
            {
                return;
            }
            Event created = DB.DBInstance.ExecCommand(new Event_CreateNew(EventName ?? string.Empty));
            DB.DBInstance.ExecCommand(new Event_AddToDefaultSet(created));
            DB.DBInstance.ExecCommand(new PictureFileParent_AddPictureFiles(created, pictures));
        }

        /// <summary>Reads a file for the library (a test reads files without the Windows imaging).</summary>
        internal static Func<FileInfoExt, FileImportResult> Read = ReadForLibrary;

        /// <summary>The memory card the files come from (null for other imports).</summary>
        public DriveInfoExt RemovableDrive { get; init; }

        /// <summary>What the library keeps of a file: its metadata and square thumbnail; null when it is not a picture or video.</summary>
        internal static FileImportResult ReadForLibrary(FileInfoExt file)
        {
            var read = new GraphicCmd_ReadMetadata { FilePath = file };
            read.Execute();
            if (read.Result != ResultCode.Succesfull || read.Metadata == null)
            {
                return null;
            }
            var decode = new GraphicCmd_PyramidDecode
            {
                Input = new GraphicCmd_PyramidDecode.InputParams
                {
                    FilePath = file,
                    ThumbnailSize = uPhoto.BasicConstant.ThumbnailSize,
                    Squared = true,
                    OutputToStream = true,
                    Metadata = read.Metadata,
                },
            };
            CommandBase.RunCommand(decode);
            var thumbnail = new MemoryStream();
            Stream made = decode.Output?.ThumbnailStream;
            if (made != null)
            {
                if (made.CanSeek)
                {
                    made.Position = 0;
                }
                made.CopyTo(thumbnail);
                thumbnail.Position = 0;
            }
            return new FileImportResult { Metadata = read.Metadata, VideoMetadata = read.MetadataVideo, MemoryStream = thumbnail };
        }
    }
}
