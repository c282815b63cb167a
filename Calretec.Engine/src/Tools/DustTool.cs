/*
 * Colors-category tool that creates a DustBehavior for the active view and binds its XAML panel to
 * the view's active behavior while the tool is active. It also mirrors the base bottom-bar flag
 * onto its own bottom toolbar. The DataContext is set after base activation and cleared before
 * base deactivation.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;
using System.Windows;

namespace Calretec.Engine.Tools;

public partial class DustTool : Tool
{
    public DustTool(ToolContext toolContext) : base(toolContext)
    {
        InitializeComponent();
    }

    protected override void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
    {
        base.OnIsBottomBarVisibleChanged(oldValue, newValue);
        // A true flag makes the toolbar Visible. A false flag makes it Collapsed, so it leaves no
        // gap in the layout.
        toolbarBottom.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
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
        return new DustBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolDust_Caption";
}
