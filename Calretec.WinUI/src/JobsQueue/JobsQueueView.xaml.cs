/*
 * Shows the jobs queue through its own view model and copies that view model's Visibility onto the
 * control, so the control appears only while jobs are running or queued.
 */
using System.ComponentModel;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace Calretec.WinUI.JobsQueue;

public sealed partial class JobsQueueView : BaseControl
{
    private readonly JobsQueueViewModel viewModel = new();

    public JobsQueueView()
    {
        // Collapsed before the view model first reports, so the control stays hidden until a
        // refresh finds work.
        Visibility = Visibility.Collapsed;
        InitializeComponent();
        Subscriptions.Add(ViewModel);
        ViewModel.PropertyChanged += VmPropertyChanged;
    }

    public JobsQueueViewModel ViewModel => viewModel;

    private void VmPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(JobsQueueViewModel.Visibility))
            return;

        Visibility = ViewModel.Visibility;
        // The parent re-measures on a later dispatcher turn so its layout takes in the new size.
        DispatcherQueue.TryEnqueue(InvalidateParentMeasure);
    }

    private void InvalidateParentMeasure()
    {
        (Parent as FrameworkElement)?.InvalidateMeasure();
    }
}
