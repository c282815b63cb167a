/*
 * Checks how JobManager ends jobs and how Job_Import behaves when it must wait for confirmation.
 * Cancel and Stop are each tried on a WaitJob, which blocks on its token so that it is still
 * running when the test acts. A cancelled job must be undone, while a stopped job must not be. An
 * import of a folder, created with confirmFirst, must count the files and hold in the Enumerating
 * phase; Discard must then end it as completed with no progress.
 */
using System;
using System.IO;
using System.Threading;
using Calretec.BusinessLogic.Import;
using uCoreServices.FAL;
using uCoreServices.Jobs;
using Xunit;

namespace Calretec.WinUI.Tests;

public class JobTests
{
    private sealed class WaitJob : Job
    {
        /// <summary>
        /// Set once Execute runs, so the test cancels or stops a job that is truly running, not one
        /// still queued.
        /// </summary>
        public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
        public bool Undone;

        protected override void Execute(CancellationToken token)
        {
            Started.Set();
            // Returns early once the token is signalled, or after ten seconds; the throw turns
            // cancellation into the job's end.
            token.WaitHandle.WaitOne(TimeSpan.FromSeconds(10));
            token.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Records that the cancel path ran; a stopped job must leave this false.
        /// </summary>
        protected override void OnCancelled() => Undone = true;
    }

    private static void WaitEnd(Job job)
    {
        // Waits until the job is no longer alive and JobManager no longer lists it; the result is
        // not asserted here.
        SpinWait.SpinUntil(() => !job.IsAlive && !JobManager.Instance.GetJobs().Contains(job), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void Cancel_stops_a_running_job_and_undoes_it_stop_keeps_it()
    {
        var cancelled = new WaitJob();
        JobManager.Instance.Add(cancelled);
        Assert.True(cancelled.Started.Wait(TimeSpan.FromSeconds(10)));
        JobManager.Instance.Cancel(cancelled);
        WaitEnd(cancelled);
        Assert.Equal(JobStatus.Cancelled, cancelled.Status);
        Assert.True(cancelled.Undone);

        var stopped = new WaitJob();
        JobManager.Instance.Add(stopped);
        Assert.True(stopped.Started.Wait(TimeSpan.FromSeconds(10)));
        JobManager.Instance.Stop(stopped);
        WaitEnd(stopped);
        Assert.Equal(JobStatus.Stopped, stopped.Status);
        Assert.False(stopped.Undone);
    }

    [Fact]
    public void Import_collects_the_files_and_waits_for_the_users_word()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "a.jpg"), "x");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "sub", "b.jpg"), "y");

        var job = new Job_Import(new FileSystemInfoExt[] { new DirectoryInfoExt(dir) }, "Trip", true, confirmFirst: true);
        JobManager.Instance.Add(job);
        // JobSize 2 counts a.jpg and sub/b.jpg, so the enumeration goes into subfolders; the job
        // then stays running while it waits.
        Assert.True(SpinWait.SpinUntil(() => job.JobSize == 2, TimeSpan.FromSeconds(10)));
        Assert.True(job.IsRunning);
        Assert.Equal(ImportPhase.Enumerating, job.Phase);

        // Discarding at the prompt completes the job with a progress of 0, with nothing imported.
        job.Discard();
        WaitEnd(job);
        Assert.True(job.Error == null, job.Error?.ToString());
        Assert.Equal(JobStatus.Completed, job.Status);
        Assert.Equal(0, job.JobProgress);
        Directory.Delete(dir, true);
    }
}
