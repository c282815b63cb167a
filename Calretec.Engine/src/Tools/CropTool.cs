/*
 * Colors-category tool that creates a CropBehavior for the active view and binds its XAML panel to
 * the view's active behavior while active. Unlike the plainer tools, it adjusts its panel layout
 * right after loading the XAML.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;
using System.Windows;

namespace Calretec.Engine.Tools;

public partial class CropTool : Tool
{
    public CropTool(ToolContext toolContext) : base(toolContext)
    {
        InitializeComponent();
        // This must follow InitializeComponent, which creates the named elements. It shows the
        // adjustment item and collapses the property panel.
        adjustmentItem.Visibility = Visibility.Visible;
        propertyPanel.Visibility = Visibility.Collapsed;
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
        return new CropBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolCrop_Caption";
}
