using uCoreServices.FAL;

namespace Calretec.BusinessLogic.Import
{
    /// <summary>What to import: the files and folders, from which drive, into which event.</summary>
    public class ImportRequest
    {
        public bool StoreEventInDB { get; set; }

        public string EventName { get; set; }

        public DriveInfoExt RemovableDrive { get; set; }

        /// <summary>The import starts at once, with no confirmation page.</summary>
        public bool HasNoUI { get; set; }

        public List<FileSystemInfoExt> ElementsInDirectory { get; set; } = new List<FileSystemInfoExt>();
    }
}
