using System.Threading;
using Calretec.BusinessLogic;
using uCoreServices.FAL;
using uCoreServices.Jobs;

namespace Calretec.BusinessLogic.Import
{
    public enum ImportPhase
    {
        Enumerating,
        PreparingPicasa,
        Importing,
    }

    /// <summary>
    /// Imports files and folders into the library: collects the files, waits for the user's
    /// confirmation when asked to, then adds the files one by one. State holds the last file added
    /// (a PictureFile) for the progress page.
    /// </summary>
    public partial class Job_Import : Job
    {
        private readonly List<FileSystemInfoExt> elements;
        private readonly ManualResetEventSlim decided = new ManualResetEventSlim(false);
        private bool discarded;

        public Job_Import(IEnumerable<FileSystemInfoExt> elements, string eventName, bool storeEventInDB, bool confirmFirst)
        {
            this.elements = elements?.Where(e => e != null).ToList() ?? new List<FileSystemInfoExt>();
            EventName = eventName;
            StoreEventInDB = storeEventInDB;
            Name = uPhoto.ResourceStrings.Jobs.Import_photos;
            Level = JobLevel.High;
            if (!confirmFirst)
            {
                this.decided.Set();
            }
        }

        public ImportPhase Phase { get; protected set; } = ImportPhase.Enumerating;

        public object State { get; protected set; }

        public string EventName { get; }

        public bool StoreEventInDB { get; }

        public List<FileInfoExt> Files { get; } = new List<FileInfoExt>();

        /// <summary>Files added to the library; those already in it are counted in Existing.</summary>
        public int Added { get; private set; }

        public int Existing { get; private set; }

        /// <summary>Waits for the user's word (Confirm or Discard) with the files collected.</summary>
        public bool Pending { get; private set; }

        /// <summary>The pictures this import added to the library, and those it found already there.</summary>
        protected List<object> AddedPictures { get; } = new List<object>();

        protected List<object> FoundPictures { get; } = new List<object>();

        /// <summary>Starts the import the job waits for.</summary>
        public void Confirm()
        {
            this.decided.Set();
        }

        /// <summary>Drops the import the job waits for.</summary>
        public void Discard()
        {
            this.discarded = true;
            this.decided.Set();
        }

        protected override void Execute(CancellationToken token)
        {
            if (Phase != ImportPhase.PreparingPicasa)
            {
                Phase = ImportPhase.Enumerating;
            }
            Collect(token);
            JobSize = Files.Count;
            Pending = !this.decided.IsSet;
            Update();
            this.decided.Wait(token);
            Pending = false;
            if (this.discarded)
            {
                return;
            }
            Phase = ImportPhase.Importing;
            foreach (FileInfoExt file in Files)
            {
                token.ThrowIfCancellationRequested();
                bool existing = false;
                object added = null;
                AddFile(file, ref added, ref existing);
                if (existing)
                {
                    Existing++;
                    FoundPictures.Add(added);
                }
                else if (added != null)
                {
                    Added++;
                    AddedPictures.Add(added);
                }
                State = added;
                JobProgress++;
                Update();
            }
            AddEvent();
        }

        /// <summary>Adds one file to the library (the library part of the job).</summary>
        partial void AddFile(FileInfoExt file, ref object added, ref bool existing);

        /// <summary>Makes the event of the import from the pictures it added (the library part of the job).</summary>
        partial void AddEvent();

        private void Collect(CancellationToken token)
        {
            foreach (FileSystemInfoExt element in this.elements)
            {
                token.ThrowIfCancellationRequested();
                if (element is FileInfoExt file)
                {
                    Files.Add(file);
                }
                else if (element is DirectoryInfoExt directory)
                {
                    Files.AddRange(uCoreServices.IO.FileSystem.EnumerateFilesFlat(directory, true, null));
                }
                JobSize = Files.Count;
                Update();
            }
        }

        protected void Update()
        {
            Messages.Instance.Publish(new OnJobImportUpdate(this));
        }
    }
}
