/*
 * Builds the people page as a two-row grid: a status bar whose text, button caption and button
 * visibility are bound to the view model, over the thumbnails view of that model. The constructor
 * only sets the empty grid as content and the model as DataContext, so Init must run afterwards to
 * fill the grid. Navigating to the page attaches the view model and navigating away disposes it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Calretec.WinUI.ViewModels;

namespace Calretec.WinUI;

/// <summary>
/// The people page: the face-recognition status bar (status, Suspend/Resume) over the faces
/// grid of its thumbnails view model.
/// </summary>
public sealed class PeoplePage : PeoplePageProxy
{
    private readonly Grid root = new();

    public PeoplePage(PeoplePageViewModel model) : base(model)
    {
        Content = this.root;
        // The bindings built in Init give only a path, so they resolve against this DataContext.
        DataContext = model;
    }

    public void Init()
    {
        this.root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        // Row 0 sizes to the status bar and row 1 takes the remaining height for the thumbnails.
        this.root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var status = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        status.SetBinding(TextBlock.TextProperty, new Binding { Path = new PropertyPath(nameof(PeoplePageViewModel.StatusText)) });
        var button = new Button { Command = ViewModel.StartStopCommand };
        button.SetBinding(ContentControl.ContentProperty, new Binding { Path = new PropertyPath(nameof(PeoplePageViewModel.ButtonText)) });
        button.SetBinding(VisibilityProperty, new Binding { Path = new PropertyPath(nameof(PeoplePageViewModel.ButtonVisibility)) });
        var bar = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new Thickness(12, 6, 12, 6) };
        bar.Children.Add(status);
        bar.Children.Add(button);
        this.root.Children.Add(bar);

        // Without a thumbnails view model or a view that is a UIElement, the page shows only the
        // status bar.
        if (ViewModel.ThumbsViewModel?.View is UIElement thumbs)
        {
            Grid.SetRow((FrameworkElement)thumbs, 1);
            this.root.Children.Add(thumbs);
        }
    }

    public override void NavigatingTo() => ViewModel.Attach();

    public override void NavigatingFrom() => ViewModel.Dispose();
}
