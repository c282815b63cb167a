/*
 * Colors-category tool that supplies a ClusterMaskBehavior for the active view and binds its XAML
 * panel to the event router's active behavior while the tool is active. The null-conditional
 * leaves DataContext null when the view has no event router. Deactivation clears the binding
 * before the base runs.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class ClusterMaskTool : Tool
{
    public ClusterMaskTool(ToolContext toolContext) : base(toolContext)
    {
        InitializeComponent();
    }

    public override ToolBehaviorBase CreateToolBehavior() => CreateToolBehavior(GetActiveViewContext());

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
        return new ClusterMaskBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolClusterMask_Caption";
}
