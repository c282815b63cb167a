/*
 * Navigate-category tool that has no XAML part and hands out a PanBehavior for the active view. It
 * is marked with ISelectionTool.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public class DummyTool(ToolContext toolContext) : Tool(toolContext), ISelectionTool
{
    public override ToolBehaviorBase CreateToolBehavior() => CreateToolBehavior(GetActiveViewContext());

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new PanBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Navigate;

    public override string Caption => "ToolDummy_Caption";
}
