/*
 * Provides the noise estimation tool, whose behaviour is a NoiseEstimationBehavior built from a
 * ToolBehaviorContext; the no-argument factory takes that context from the active view.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

/// <summary>
/// Interaction logic for NoiseEstimationTool.xaml
/// </summary>
public partial class NoiseEstimationTool : Tool
{
    public NoiseEstimationTool(ToolContext toolContext)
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
        // The panel's bindings target the view's current behaviour; with no event router the
        // DataContext becomes null.
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    protected override void OnDeactivate()
    {
        // Reset first so the panel is unbound before the base tool deactivates.
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new NoiseEstimationBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Tools;

    public override string Caption => "NoiseEstimation";
}
