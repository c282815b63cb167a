/*
 * Binds the white balance tool panel to the behavior that the active view's event router is
 * currently running, for as long as the tool is active. Deactivation drops that binding. Behaviors
 * created for a view are new WhiteBalanceBehavior instances built on that view's context.
 */
using System.Windows.Controls;
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

public partial class WhiteBalanceTool : Tool
{
    public WhiteBalanceTool(ToolContext toolContext)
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
        // The null-conditional leaves DataContext null when the view has no event router.
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    protected override void OnDeactivate()
    {
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new WhiteBalanceBehavior(behaviorContext);
    }

    #region ITool成员

    public override ToolCategory Category
    {
        get { return ToolCategory.Complex; }
    }

    public override string Caption
    {
        get { return "白平衡"; }
    }

    #endregion
}
