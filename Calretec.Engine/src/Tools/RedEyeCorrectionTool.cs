/*
 * Connects the red-eye correction panel to a RedEyeCorrectionBehavior for the active view. The
 * panel binds to the view's active behaviour only between activation and deactivation, and the
 * tool's caption is RedEye.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

/// <summary>
/// Interaction logic for RedEyeCorrectionTool.xaml
/// </summary>
public partial class RedEyeCorrectionTool : Tool
{
    public RedEyeCorrectionTool(ToolContext toolContext)
        : base(toolContext)
    {
        InitializeComponent();
    }

    protected override void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
    {
        base.OnIsBottomBarVisibleChanged(oldValue, newValue);
    }

    public override ToolBehaviorBase CreateToolBehavior()
    {
        return CreateToolBehavior(GetActiveViewContext());
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // Set after base.OnActivate; if the view has no event router the panel binds to null.
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    protected override void OnDeactivate()
    {
        // Unbound before the base tool deactivates.
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new RedEyeCorrectionBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Tools;

    public override string Caption => "RedEye";
}
