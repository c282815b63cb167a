/*
 * Hosts the Info tool panel: its behaviour is created as an InfoBehavior for the active view, and
 * while the tool is active the panel's DataContext points at the view's active behaviour so the
 * XAML bindings reach it.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

/// <summary>
/// Interaction logic for InfoTool.xaml
/// </summary>
public partial class InfoTool : Tool
{
    public InfoTool(ToolContext toolContext)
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
        // Null when the active view has no event router.
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    protected override void OnDeactivate()
    {
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new InfoBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Tools;

    public override string Caption => "Info";
}
