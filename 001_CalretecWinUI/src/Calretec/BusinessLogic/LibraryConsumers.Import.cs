using Calretec.BusinessLogic.Import;
using uCoreServices;
using uCoreServices.FAL;
using uCoreServices.Jobs;

namespace Calretec.BusinessLogic
{
    public sealed partial class LibraryConsumers
    {
        partial void SubscribeImport(Messages bus)
        {
            Add(bus.Observe<ImportRequestRegular>(), e => StartImport(e.request));
            Add(bus.Observe<AppImportFilesRequestedDragDrop>(), e => StartImport(new ImportRequest { ElementsInDirectory = ToInfos(e.files) }));
        }

        private static void StartImport(ImportRequest request)
        {
            if (request?.ElementsInDirectory == null || request.ElementsInDirectory.Count == 0)
            {
                return;
            }
            var job = new Job_Import(request.ElementsInDirectory, request.EventName, request.StoreEventInDB, confirmFirst: !request.HasNoUI) { RemovableDrive = request.RemovableDrive };
            DataContext.Instance.ImportJob = job;
            JobManager.Instance.Add(job);
            // The import progress page shows the job.
            DataContext.Instance.Navigate(job);
        }

        private static List<FileSystemInfoExt> ToInfos(IEnumerable<string> paths)
        {
            return (paths ?? Enumerable.Empty<string>())
                .Select(p => Directory.Exists(p) ? (FileSystemInfoExt)new DirectoryInfoExt(p) : File.Exists(p) ? new FileInfoExt(p) : null)
                .Where(i => i != null).ToList();
        }

    }

    public class ImportRequestRegular
    {
        public ImportRequest request;
        public ImportRequestRegular(ImportRequest request) { this.request = request; }
    }
}
