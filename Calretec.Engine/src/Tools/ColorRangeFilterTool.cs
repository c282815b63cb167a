/*
 * Colors-category tool that creates a ColorRangeFilterBehavior for the active view. While the tool
 * is active, its XAML panel is bound to the view's active behavior. That DataContext is set after
 * base activation and is cleared before base deactivation, so the panel stops binding to the
 * behavior before the base tears down.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class ColorRangeFilterTool : Tool
{
    public ColorRangeFilterTool(ToolContext toolContext) : base(toolContext)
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
        return new ColorRangeFilterBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolColorRangeFilter_Caption";
}
