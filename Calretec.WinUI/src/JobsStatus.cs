using uCoreServices.Jobs;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using Calretec.BusinessLogic;
using ObservableExtensions = System.ObservableExtensions;

namespace Calretec.WinUI;

/// <summary>
/// Job's status output class.
/// </summary>
public sealed partial class JobsStatus
{
    /// <summary>
    /// An observable collection of jobs.
    /// </summary>
    private readonly ObservableCollection<JobViewModel> _jobs = [];

    /// <summary>
    /// Job's status WinUI control.
    /// </summary>
    public JobsStatus()
    {
        InitializeComponent();

        // Add and delete messages are marshalled to the UI thread because the collection is bound
        // to the ItemsRepeater and must only change there.
        Subscriptions.Add(ObservableExtensions.Subscribe(Messages.Instance.Observe<JobStatusAdd>().ObserveOnUI(), e => AddJob(e.job)));
        Subscriptions.Add(ObservableExtensions.Subscribe(Messages.Instance.Observe<JobStatusDelete>().ObserveOnUI(), e => DeleteJob(e.job)));
        // Refresh messages are throttled so a burst within 20 ms produces a single pass over the
        // list, run on the UI thread.
        Subscriptions.Add(ObservableExtensions.Subscribe(Messages.Instance.Observe<JobStatusRefresh>()
                .Throttle(TimeSpan.FromMilliseconds(20))
                .ObserveOnUI(), e => RefreshJobs()));
    }

    /// <summary>
    /// Provide content for the Jobs list.
    /// </summary>
    internal ObservableCollection<JobViewModel> GetJobItems() => _jobs;

    /// <summary>
    /// Update control visibility and height.
    /// </summary>
    private void OnSessionsChanged(object? sender, NotifyCollectionChangedEventArgs? e)
    {
        // Only jobs whose OutputInfo is null are counted, so entries with output do not add height
        // and cannot keep the panel visible on their own.
        int jobCount = GetJobItems().Where(info => info.OutputInfo == null).Count();

        // Each counted job takes 30 pixels plus one for the edge; for example, three jobs give a
        // height of 91.
        Height = jobCount * 30 + 1;
        Visibility = jobCount == 0 ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Add a job to the Jobs list.
    /// </summary>
    public void AddJob(Job job)
    {
        if (job.IsAlive && job.Visible)
        {
            JobViewModel info = new(job);
            GetJobItems().Add(info);
        }
    }

    /// <summary>
    /// Delete a job from the Jobs list.
    /// </summary>
    public void DeleteJob(Job job)
    {
        // While the job manager is shutting down, deletions are ignored and the list is left as it
        // stands.
        if (JobManagerComponent())
        {
            return;
        }

        // Jobs are matched by reference, so an equal but different Job instance is not removed.
        JobViewModel? info = GetJobItems().FirstOrDefault(info => ReferenceEquals(info.Job, job));
        if (info != null)
        {
            GetJobItems().Remove(info);
        }
    }

    /// <summary>
    /// Refresh content of the Jobs list.
    /// </summary>
    public void RefreshJobs()
    {
        if (JobManagerComponent())
        {
            return;
        }

        /*
        ** Note: the list is cloned so we are free to modify the original
        ** list while iterating over the cloned one!
        */
        try
        {
            // The snapshot lets entries be removed from the live collection inside the loop
            // without invalidating the enumeration.
            foreach (Job job in GetJobItems().Select(info => info.Job).ToList())
            {
                // The lookup is repeated because an entry can already be gone by the time its job
                // is reached.
                JobViewModel? info = GetJobItems().FirstOrDefault(info => ReferenceEquals(info.Job, job));
                if (info != null)
                {
                    // A job that has ended or been hidden is dropped here even without a delete
                    // message.
                    if (!job.IsAlive || !job.Visible)
                    {
                        // disappeared from the list of visible ones
                        GetJobItems().Remove(info);
                    }
                    else
                    {
                        info.Update();
                    }
                }
            }
        }
        catch (COMException) when (JobManagerComponent())
        {
            // known situation when the job manager ends during a refresh
        }
    }

    /// <summary>
    /// Just verify if the <see cref="JobManager"/> provides a state for ending.
    /// </summary>
    private static bool JobManagerComponent() => JobManager.Instance.IsShuttingDown;

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The handler is attached only on Loaded, so add and remove changes before then do not
        // resize the panel until the call below brings it up to date.
        GetJobItems().CollectionChanged += OnSessionsChanged;
        OnSessionsChanged(null, null);
    }
}
