/*
 * Colors-category tool that creates a GraduatedFilterBehavior for the active view. While the tool
 * is active, its XAML panel is bound to the view's active behavior. That DataContext is set after
 * base activation and cleared before base deactivation, so the bindings detach before the base
 * runs.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class GraduatedFilterTool : Tool
{
    public GraduatedFilterTool(ToolContext toolContext) : base(toolContext)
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
        return new GraduatedFilterBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolGraduatedFilter_Caption";
}
