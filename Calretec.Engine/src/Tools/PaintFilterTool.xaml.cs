/*
 * Hosts the paint filter panel, creating a PaintFilterBehavior for the active view and binding the
 * panel to the view's active behaviour from activation until deactivation.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

/// <summary>
/// Interaction logic for PaintFilterTool.xaml
/// </summary>
public partial class PaintFilterTool : Tool
{
    public PaintFilterTool(ToolContext toolContext)
        : base(toolContext)
    {
        InitializeComponent();
    }

    public override ToolBehaviorBase CreateToolBehavior()
    {
        return CreateToolBehavior(GetActiveViewContext());
    }

    /// <summary>
    /// Reads and writes the IsExpanded state of the showMore element directly, so the tool keeps no
    /// copy of the value itself.
    /// </summary>
    public bool ShowMore
    {
        get => showMore.IsExpanded;
        set => showMore.IsExpanded = value;
    }
    protected override void OnActivate()
    {
        base.OnActivate();
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    protected override void OnDeactivate()
    {
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new PaintFilterBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Tools;

    public override string Caption => "PaintFilters";
}
