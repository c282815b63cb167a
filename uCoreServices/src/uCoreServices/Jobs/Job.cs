using System.Threading;

namespace uCoreServices.Jobs
{
    /// <summary>Priority band of a job; Solo jobs run alone and can't be closed by the user.</summary>
    public enum JobLevel
    {
        High,
        Medium,
        Low,
        Solo,
    }

    public enum JobStatus
    {
        Queued,
        Running,
        Stopped,
        Cancelled,
        Completed,
        Failed,
    }

    /// <summary>
    /// A unit of background work run by the <see cref="JobManager"/>. JobSize and JobProgress
    /// count the items to do and done.
    /// </summary>
    public abstract class Job
    {
        private static int lastId;

        protected Job()
        {
            Id = Interlocked.Increment(ref lastId);
        }

        public int Id { get; }

        public string Name { get; set; }

        public JobLevel Level { get; set; } = JobLevel.Medium;

        public JobStatus Status { get; internal set; } = JobStatus.Queued;

        public bool Visible { get; set; } = true;

        public bool Restartable { get; set; } = true;

        public bool StoppedDueToHighCPU { get; set; }

        public int JobSize { get; set; }

        public int JobProgress { get; set; }

        public DateTime StartTime { get; internal set; }

        public Exception Error { get; internal set; }

        public bool IsAlive => Status == JobStatus.Queued || Status == JobStatus.Running;

        public bool IsRunning => Status == JobStatus.Running;

        public bool IsQueued => Status == JobStatus.Queued;

        internal CancellationTokenSource Cancellation { get; set; }

        public virtual string ClassName() => GetType().Name;

        /// <summary>Does the work; returns when done or when the token is cancelled.</summary>
        protected internal abstract void Execute(CancellationToken token);

        /// <summary>Called after a cancelled job stopped, to undo what it did.</summary>
        protected internal virtual void OnCancelled()
        {
        }
    }
}
