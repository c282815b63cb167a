/*
 * Colors-category tool that creates a DeblurBehavior for the active view. While the tool is
 * active, its XAML panel is bound to the view's active behavior. That DataContext is set after
 * base activation and cleared before base deactivation, and it stays null if the view has no event
 * router.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class DeblurTool : Tool
{
    public DeblurTool(ToolContext toolContext) : base(toolContext)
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
        return new DeblurBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolDeblur_Caption";
}
