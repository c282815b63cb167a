/*
 * Drives the photo montage panel: a PhotoMontageBehavior is created for the active view and
 * becomes the DataContext while the tool is active. Backdrops appear grouped by Category in one
 * list with a second list of the groups, and the zoom switches between the two.
 */
using Editor.DesignSurface.Tools;
using Calretec.Controls;
using Calretec.Engine.Tools.Behaviors;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PropertyChangedEventArgs = Calretec.Controls.PropertyChangedEventArgs<object>;

namespace Calretec.Engine.Tools;

/// <summary>
/// Interaction logic for PhotoMontageTool.xaml
/// </summary>
public partial class PhotoMontageTool : Tool
{
    /// <summary>
    /// Built on the first activation and reused on later ones.
    /// </summary>
    CollectionViewSource groupedResults;

    public PhotoMontageTool(ToolContext toolContext)
        : base(toolContext)
    {
        InitializeComponent();
    }
    public override ToolBehaviorBase CreateToolBehavior()
    {
        return CreateToolBehavior(GetActiveViewContext());
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (groupedResults == null)
        {
            groupedResults = new CollectionViewSource();
            groupedResults.Source = BackdropSource.Backdrops;
            groupedResults.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
            // The group list shows the Groups of the same view that the results list uses.
            results.ItemsSource = groupedResults.View;
            groups.ItemsSource = groupedResults.View.Groups;
        }

        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }
    /// <summary>
    /// Forwards the changed property's name and new value to the behaviour currently set as
    /// DataContext.
    /// </summary>
    private void RemovePropertyValueControlOnPropertyRemoving(object sender, PropertyChangedEventArgs e)
    {
        (DataContext as PhotoMontageBehavior).ApplyPropertyChange(e.PropertyName, e.NewValue);
    }

    protected override void OnDeactivate()
    {
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new PhotoMontageBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Tools;

    public override string Caption => "PhotoMontage";

    private void OnGroupClicked(object sender, GroupEventArgs e)
    {
        // Clicking a group clears the zoomed-in state.
        zoom.IsZoomedIn = false;
    }

    private void ZoomInClick(object sender, RoutedEventArgs e)
    {
        // Scrolls and expands only when the clicked control's content is a non-empty string; the
        // group name is read from the Tag's Category property by reflection, so the tag may be of
        // any type with that property. The zoom is set in either case.
        if (!string.IsNullOrEmpty(((ContentControl)sender).Content as string))
        {
            var tag = ((FrameworkElement)sender).Tag;
            results.ScrollIntoView(tag);
            results.ExpandGroup(tag.GetType().GetProperty("Category").GetValue(tag, null) as string);
        }
        zoom.IsZoomedIn = true;
    }

    private void ListView_MouseWheel(object sender, MouseWheelEventArgs e)
    {

    }

    private void results_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
    }
}
