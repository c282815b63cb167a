using System.Reactive.Linq;
using System.Reactive.Subjects;
using uCoreServices.Enumerations;
using uCoreServices.FAL;
using uCoreServices.IO;
using uStorage;

namespace Calretec.BusinessLogic.Import
{
    /// <summary>
    /// "Check for new photos in known folders": with tracking on, the files of the tracked folders
    /// (and their subfolders, less the excluded ones) that the library lacks are imported when the
    /// library is loaded, and again as they appear while the program runs.
    /// </summary>
    public sealed class FolderTracker : IDisposable
    {
        private readonly List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        private readonly Subject<string> appeared = new Subject<string>();
        private readonly IDisposable batches;
        private readonly Action<List<FileSystemInfoExt>> import;
        private List<string> excluded = new List<string>();

        /// <summary>Files appearing together (a copy of many) are imported together, once none came for a second.</summary>
        public FolderTracker(Action<List<FileSystemInfoExt>> import)
        {
            this.import = import;
            this.batches = this.appeared.Buffer(this.appeared.Throttle(TimeSpan.FromSeconds(1))).Subscribe(ImportNew);
        }

        /// <summary>Takes the tracking settings (again): imports what the folders hold new and watches them.</summary>
        public void Start(Settings_Tracking settings)
        {
            StopWatching();
            if (settings == null || !settings.DoTracking)
            {
                return;
            }
            List<string> tracked = settings.TrackedFolders.Where(f => f.TrackOption == TrackingFolder_Option.Track && Directory.Exists(f.Path)).Select(f => f.Path).ToList();
            this.excluded = settings.TrackedFolders.Where(f => f.TrackOption == TrackingFolder_Option.Excluded && !string.IsNullOrEmpty(f.Path)).Select(f => f.Path).ToList();
            foreach (string folder in tracked)
            {
                var watcher = new FileSystemWatcher(folder) { IncludeSubdirectories = true };
                watcher.Created += (s, e) => this.appeared.OnNext(e.FullPath);
                watcher.Renamed += (s, e) => this.appeared.OnNext(e.FullPath);
                watcher.EnableRaisingEvents = true;
                lock (this.watchers)
                {
                    this.watchers.Add(watcher);
                }
            }
            ImportNew(tracked.SelectMany(f => FileSystem.EnumerateFilesFlat(new DirectoryInfoExt(f), true, null)).Select(f => f.FullName).ToList());
        }

        public void Dispose()
        {
            StopWatching();
            this.batches.Dispose();
        }

        private void StopWatching()
        {
            lock (this.watchers)
            {
                this.watchers.ForEach(w => w.Dispose());
                this.watchers.Clear();
            }
        }

        /// <summary>The pictures and videos among the paths that the library does not hold yet.</summary>
        private void ImportNew(IList<string> paths)
        {
            List<FileSystemInfoExt> files = paths.Distinct(StringComparer.OrdinalIgnoreCase)
                .Where(p => File.Exists(p) && !this.excluded.Any(x => p.StartsWith(x.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                .Select(p => new FileInfoExt(p))
                .Where(f => FileSystem.FastDetectFileFormat(f) != BinaryFormat.OTHER && DB.DBInstance.Executor.sCheckFileBeforeAdd(f) == null)
                .ToList<FileSystemInfoExt>();
            if (files.Count > 0)
            {
                this.import(files);
            }
        }
    }
}
