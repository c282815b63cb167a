/*
 * Keeps two chip lists, running and queued, in step with the job manager. Job queue and job state
 * messages are merged into one stream and throttled, and each quiet period triggers a single
 * Refresh. Refresh orders the restartable jobs and updates both collections in place, so existing
 * chips keep their identity. It also sets three visibility flags. Dispose ends the message
 * subscription.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using uCoreServices.Jobs;

namespace Calretec.WinUI.JobsQueue;

public partial class JobsQueueViewModel : ObservableObject, IDisposable
{
    private readonly IDisposable subscription;
    private readonly ObservableCollection<JobChipViewModel> active = [];
    private readonly ObservableCollection<JobChipViewModel> inactive = [];
    private readonly string runningLabel = uPhoto.ResourceStrings.Jobs.Running;
    private readonly string nextLabel = uPhoto.ResourceStrings.Jobs.Next;

    [ObservableProperty]
    private Visibility highCpuVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility nextVisibility = Visibility.Collapsed;

    [ObservableProperty]
    private Visibility visibility = Visibility.Collapsed;
    internal string highCpuTitle = uPhoto.ResourceStrings.NavigationBar.High_CPU_Usage;
    internal string highCpuMessage = uPhoto.ResourceStrings.NavigationBar.High_CPU_Usage_Message;

    public JobsQueueViewModel()
    {
        // A burst of messages less than 30 ms apart leads to only one Refresh, after the burst
        // ends.
        subscription = Messages.Instance.Observe<JobQueueChanged>().Select(_ => Unit.Default)
            .Merge(Messages.Instance.Observe<OnJobStateIsChanged>().Select(_ => Unit.Default))
            .Throttle(TimeSpan.FromMilliseconds(30))
            .ObserveOnUI()
            .Subscribe(_ => Refresh());
    }

    public ObservableCollection<JobChipViewModel> ActiveChips => active;

    public ObservableCollection<JobChipViewModel> InactiveChips => inactive;

    public string RunningLabel => runningLabel;

    public string NextLabel => nextLabel;

    public void Refresh()
    {
        // During shutdown the chips and flags keep their last state.
        if (JobManager.Instance.IsShuttingDown)
            return;

        var jobs = JobManager.Instance.GetJobs().Where(job => job.Restartable).ToList();
        bool hasRunning = jobs.Any(job => job.IsRunning);
        bool hasQueued = jobs.Any(job => job.IsQueued);
        bool shouldShow = hasRunning || hasQueued;
        // When nothing is running or queued, the list is empty, so Sync clears both collections.
        // Otherwise a High job with id 5 sorts ahead of a Medium job with id 2.
        var ordered = shouldShow
            ? jobs.OrderBy(job => GetOrder(job.Level)).ThenBy(job => job.Id).ThenBy(job => job.StartTime).ToList()
            : [];

        Sync(ActiveChips, ordered.Where(job => job.IsRunning).ToList());
        Sync(InactiveChips, ordered.Where(job => job.IsQueued).ToList());

        Visibility = shouldShow ? Visibility.Visible : Visibility.Collapsed;
        NextVisibility = InactiveChips.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // Looks at every restartable job, not only running or queued ones.
        HighCpuVisibility = jobs.Any(job => job.StoppedDueToHighCPU) ? Visibility.Visible : Visibility.Collapsed;
    }

    private static void Sync(ObservableCollection<JobChipViewModel> target, List<Job> ordered)
    {
        // Reuses the chip already shown for a job, if it matches by ==, and creates chips only for
        // jobs that are new.
        var source = ordered.Select(job => target.FirstOrDefault(chip => chip.Job == job) ?? new JobChipViewModel(job)).ToList();

        // Removes from the end so the indices still to be checked stay valid.
        for (int i = target.Count - 1; i >= 0; i--)
            if (!source.Contains(target[i]))
                target.RemoveAt(i);

        // After the removal pass, each position either already matches, takes a chip moved from
        // further along, or gets a newly inserted chip. For example, [B, A] against source [A, B]
        // moves A from index 1 to index 0.
        for (int i = 0; i < source.Count; i++)
        {
            if (i < target.Count && ReferenceEquals(target[i], source[i]))
                continue;

            int index = target.IndexOf(source[i]);
            if (index >= 0)
                target.Move(index, i);
            else
                target.Insert(i, source[i]);
        }

        // Reused and new chips alike are refreshed.
        foreach (var chip in source)
            chip.Update();
    }

    /// <summary>
    /// Any other level sorts after Low.
    /// </summary>
    private static int GetOrder(JobLevel level)
        => level switch
        {
            JobLevel.High => 0,
            JobLevel.Medium => 1,
            JobLevel.Low => 2,
            _ => 3,
        };

    public void Dispose()
    {
        subscription.Dispose();
    }
}
