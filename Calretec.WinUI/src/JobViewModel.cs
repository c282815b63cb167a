using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using uCoreServices.Jobs;

namespace Calretec.WinUI;

public partial class JobViewModel : ObservableObject
{
	[ObservableProperty] private string title;

	[ObservableProperty] private int progress;

	public Job Job;

	/// <summary>The message a job left when it ended with one; such entries take no room in the list.</summary>
	public string? OutputInfo { get; set; }

	public JobViewModel(Job job)
	{
		title    = job.Name;
		progress = 0;
		Job      = job;
		CloseCommand = new RelayCommand(CloseCommand_Execute);
	}

	public IRelayCommand CloseCommand { get; }

	public void Update()
	{
		// A zero size would make the division NaN or infinity, which Convert.ToInt32 rejects.
		if (Job.JobSize == 0)
		{
			Progress = 0;

			return;
		}

		// Percentage capped at 100: 30 of 120 gives 25, and 150 of 120 gives 100.
		Progress = Math.Min(
			100,
			Convert.ToInt32((float)Job.JobProgress / (float)Job.JobSize * 100)
		);
	}

	private void CloseCommand_Execute() => JobManager.Instance.Stop(Job);
}
