using System.Threading;
using Calretec.BusinessLogic;

namespace uCoreServices.Jobs
{
    /// <summary>
    /// Queue of the program's background jobs: runs one job at a time, highest level first, and
    /// tells the bus when the queue or a job's state changes.
    /// </summary>
    public sealed class JobManager
    {
        public static JobManager Instance { get; } = new JobManager();

        private readonly List<Job> jobs = new List<Job>();
        private readonly object sync = new object();
        private Task runner = Task.CompletedTask;
        private bool running;

        public bool IsShuttingDown { get; private set; }

        public List<Job> GetJobs()
        {
            lock (this.sync)
            {
                return this.jobs.ToList();
            }
        }

        public void Add(Job job)
        {
            lock (this.sync)
            {
                if (IsShuttingDown || this.jobs.Contains(job))
                {
                    return;
                }
                job.Status = JobStatus.Queued;
                this.jobs.Add(job);
                StartRunner();
            }
            if (job.Visible)
            {
                Messages.Instance.Publish(new JobStatusAdd(job));
            }
            Messages.Instance.Publish(new JobQueueChanged());
        }

        /// <summary>Stops the job; what it did so far stays.</summary>
        public void Stop(Job job) => End(job, JobStatus.Stopped);

        /// <summary>Stops the job and has it undo its work.</summary>
        public void Cancel(Job job) => End(job, JobStatus.Cancelled);

        public void Shutdown()
        {
            List<Job> all;
            lock (this.sync)
            {
                IsShuttingDown = true;
                all = this.jobs.ToList();
            }
            foreach (Job job in all)
            {
                Stop(job);
            }
        }

        private void End(Job job, JobStatus status)
        {
            if (job == null)
            {
                return;
            }
            bool wasQueued;
            lock (this.sync)
            {
                if (!this.jobs.Contains(job))
                {
                    return;
                }
                wasQueued = job.Status == JobStatus.Queued;
                job.Status = status;
                job.Cancellation?.Cancel();
                if (wasQueued)
                {
                    this.jobs.Remove(job);
                }
            }
            if (wasQueued)
            {
                Finished(job);
            }
        }

        private void StartRunner()
        {
            if (!this.running)
            {
                this.running = true;
                this.runner = Task.Run(RunQueue);
            }
        }

        private void RunQueue()
        {
            while (true)
            {
                Job job;
                lock (this.sync)
                {
                    job = this.jobs.Where(j => j.Status == JobStatus.Queued)
                        .OrderBy(j => j.Level == JobLevel.Solo ? -1 : (int)j.Level).ThenBy(j => j.Id).FirstOrDefault();
                    if (job == null)
                    {
                        this.running = false;
                        return;
                    }
                    job.Status = JobStatus.Running;
                    job.StartTime = DateTime.Now;
                    job.Cancellation = new CancellationTokenSource();
                }
                Messages.Instance.Publish(new OnJobStateIsChanged());
                try
                {
                    job.Execute(job.Cancellation.Token);
                    lock (this.sync)
                    {
                        if (job.Status == JobStatus.Running)
                        {
                            job.Status = JobStatus.Completed;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    job.Error = ex;
                    job.Status = JobStatus.Failed;
                    uCoreServices.Logger.Logger.Append("Job " + job.ClassName() + " failed: " + ex.Message);
                }
                if (job.Status == JobStatus.Cancelled)
                {
                    job.OnCancelled();
                }
                lock (this.sync)
                {
                    this.jobs.Remove(job);
                }
                Finished(job);
            }
        }

        private static void Finished(Job job)
        {
            if (job.Visible)
            {
                Messages.Instance.Publish(new JobStatusDelete(job));
            }
            Messages.Instance.Publish(new OnJobStateIsChanged());
            Messages.Instance.Publish(new JobQueueChanged());
        }
    }
}
