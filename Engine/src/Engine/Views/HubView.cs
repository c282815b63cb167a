/*
 * Sets up the start hub. The constructor loads a header image from the view model's assembly and
 * sizes the image element to the bitmap's pixel dimensions. When a FreeEditorShellViewModel
 * arrives as the DataContext, the view picks the pivot tab to show first. Clicking the open
 * section header or a recent file runs the shared Open command if it can execute, and wheel events
 * are turned into line-by-line scrolling.
 */
namespace Engine.Views;

using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Engine.ViewModels;
using Calretec.Boost.Models;
using Calretec.Controls;

public partial class HubView : System.Windows.Controls.UserControl
{
    private FreeEditorShellViewModel viewModel;
    
    public HubView()
    {
        this.InitializeComponent();
        
        var image = new BitmapImage(System.UriHelper.MakePackUri(k.ce(1816348506), typeof(FreeEditorShellViewModel).Assembly));
        
        this.actionButton.Visibility = Visibility.Visible;
        this.headerImage.Source = image;
        // Uses the bitmap's pixel counts rather than its DPI-scaled size, so the header shows one
        // device-independent unit per image pixel.
        this.headerImage.Width = image.PixelWidth;
        this.headerImage.Height = image.PixelHeight;

        this.DataContextChanged += OnDataContextChanged;
    }
    
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The as cast yields null for any other DataContext type, which clears the field and stops
        // here.
        this.viewModel = this.DataContext as FreeEditorShellViewModel;

        if (this.viewModel == null)
        {
            return;
        }

        // The first non-empty list wins, in the order recent, samples, tutorials. For example, no
        // recent items and three samples selects index 2.
        if (this.viewModel.RecentItems != null &&
            this.viewModel.RecentItems.Count > 0)
        {
            this.hubPivot.SelectedIndex = 1;
            return;
        }
        
        if (this.viewModel.Samples != null &&
            this.viewModel.Samples.Count > 0)
        {
            this.hubPivot.SelectedIndex = 2;
            return;
        }
        
        if (this.viewModel.Tutorials != null &&
            this.viewModel.Tutorials.Count > 0)
        {
            this.hubPivot.SelectedIndex = 3;
            return;
        }
        
        // none have content
        this.hubPivot.SelectedIndex = 1;
    }
    
    private void OnSectionHeaderClick(object sender, HubSectionHeaderClickEventArgs e)
    {
        // Only the open pivot item's header is intercepted, and e.Cancel is set only after Open
        // runs. Other headers, or a disabled command, keep their default handling.
        if (e.Section != this.openPivotItem || !ApplicationCommandsEx.Open.CanExecute(null, null))
        {
            return;
        }
        
        ApplicationCommandsEx.Open.Execute(null, null);
        e.Cancel = true;
    }
    
    private void OnRecentFileClick(object sender, RoutedEventArgs e)
    {
        var recentFile = (sender as Button).DataContext as RecentFile;
        var path = recentFile.Path;
        
        if (!ApplicationCommandsEx.Open.CanExecute(path, null))
        {
            return;
        }
        
        ApplicationCommandsEx.Open.Execute(path, null);
    }
    
    private void OnScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        var scrollViewer = sender as ScrollViewer;
        
        // Only a disabled horizontal bar with an auto vertical bar counts as vertical. Any other
        // combination scrolls sideways. A positive Delta moves up or left by one line, whatever
        // the size of the delta.
        if (scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled &&
            scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Auto)
        {
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
            }
        }
        else
        {
            if (e.Delta > 0)
            {
                scrollViewer.LineLeft();
            }
            else
            {
                scrollViewer.LineRight();
            }
        }

        // Marking the event handled stops the ScrollViewer from also applying its own wheel
        // scrolling.
        e.Handled = true;
    }
}
