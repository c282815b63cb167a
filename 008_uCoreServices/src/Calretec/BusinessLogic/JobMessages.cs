using uCoreServices.Jobs;

namespace Calretec.BusinessLogic
{
    public class JobStatusAdd
    {
        public Job o;
        public JobStatusAdd(Job o) { this.o = o; }
    }

    public class JobStatusDelete
    {
        public Job o;
        public JobStatusDelete(Job o) { this.o = o; }
    }

    /// <summary>Progress of an import job.</summary>
    public class OnJobImportUpdate
    {
        public Job j;
        public OnJobImportUpdate(Job j) { this.j = j; }
    }
}
