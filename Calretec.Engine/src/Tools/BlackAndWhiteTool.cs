/*
 * Colors-category tool that creates a BlackAndWhiteBehavior for the active view and, while active,
 * binds its XAML panel to the view's current behavior. On activation it sets DataContext after
 * base activation. On deactivation it clears DataContext before base deactivation, so the bindings
 * let go of the behavior first.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class BlackAndWhiteTool : Tool
{
    public BlackAndWhiteTool(ToolContext toolContext) : base(toolContext)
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
        return new BlackAndWhiteBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolBW_Caption";
}
