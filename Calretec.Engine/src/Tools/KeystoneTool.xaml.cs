/*
 * Pairs the Keystone panel with a KeystoneBehavior, and the parameterless CreateToolBehavior
 * forwards the active view context to the overload that builds it.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools;

/// <summary>
/// Interaction logic for KeystoneTool.xaml
/// </summary>
public partial class KeystoneTool : Tool
{
    public KeystoneTool(ToolContext toolContext)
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
        // The panel's bindings resolve against the view's current behaviour, or against null if
        // the view has no event router.
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    protected override void OnDeactivate()
    {
        // Cleared before base deactivation so the panel stops binding to the old behaviour.
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new KeystoneBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Tools;

    public override string Caption => "Keystone";
}
