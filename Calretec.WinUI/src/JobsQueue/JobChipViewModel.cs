/*
 * Mirrors a job's name, level, status and progress into bindable properties, refreshed only when
 * Update is called, and offers a close command that asks the job manager to stop the job.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Calretec.BusinessLogic;

namespace Calretec.WinUI.JobsQueue;

public partial class JobChipViewModel(uCoreServices.Jobs.Job job) : ObservableObject
{
	public uCoreServices.Jobs.Job Job { get; } = job;

	[ObservableProperty]
	private string name;

	[ObservableProperty]
	private string levelText;

	[ObservableProperty]
	private bool isRunning;

	[ObservableProperty]
	private int progress;

	[ObservableProperty]
	private bool canClose;

	[ObservableProperty]
	private bool isIndeterminate;

	public void Update()
	{
		Name = Job.Name ?? Job.ClassName();
		LevelText = Job.Level.ToString().ToLowerInvariant();
		IsRunning = Job.Status == uCoreServices.Jobs.JobStatus.Running;
		// Running jobs and solo-level jobs never show a close option.
		CanClose = !IsRunning && Job.Level != uCoreServices.Jobs.JobLevel.Solo;
		IsIndeterminate = Job.JobSize == 0;
		// A zero size marks progress unknown, which also avoids dividing by zero; otherwise 3 of 4
		// gives 300 / 4 = 75, capped at 100.
		Progress = IsIndeterminate ? 0 : (int)Math.Min(100L, Job.JobProgress * 100L / Job.JobSize);
	}

	[RelayCommand]
	private void Close()
	{
		uCoreServices.Jobs.JobManager.Instance.Stop(Job);
	}
}
