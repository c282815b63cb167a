/*
 * Three bus messages, each carrying one Job reference that its constructor stores as given; they
 * differ only by type.
 */
using uCoreServices.Jobs;

namespace Calretec.BusinessLogic
{
    public class JobStatusAdd
    {
        public Job job;
        public JobStatusAdd(Job job) { this.job = job; }
    }

    public class JobStatusDelete
    {
        public Job job;
        public JobStatusDelete(Job job) { this.job = job; }
    }

    /// <summary>Progress of an import job.</summary>
    public class OnJobImportUpdate
    {
        public Job job;
        public OnJobImportUpdate(Job job) { this.job = job; }
    }
}
