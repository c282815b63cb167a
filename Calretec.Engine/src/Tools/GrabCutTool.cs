/*
 * Colors-category tool that creates a GrabCutBehavior and binds its XAML panel to that behavior
 * while the tool is active. On deactivation, it copies the behavior's brush, feather, view mode
 * and overlay settings into its own properties. This happens before DataContext is cleared, so the
 * last values stay readable on the tool after the behavior is unbound.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Imaging.BitmapSources;
using System.Windows.Media;

namespace Calretec.Engine.Tools;

public partial class GrabCutTool : Tool
{
    public GrabCutTool(ToolContext toolContext) : base(toolContext)
    {
        InitializeComponent();
    }

    protected override void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
    {
        base.OnIsBottomBarVisibleChanged(oldValue, newValue);
    }

    public override ToolBehaviorBase CreateToolBehavior() => CreateToolBehavior(GetActiveViewContext());

    protected override void OnActivate()
    {
        base.OnActivate();
        DataContext = ActiveView.EventRouter?.ActiveBehavior;
    }

    /// <summary>
    /// These properties hold the values copied in OnDeactivate and keep their defaults until the
    /// first deactivation.
    /// </summary>
    public double BrushSize { get; set; }

    public int Feather { get; set; }

    public SelectionView ViewMode { get; set; }

    public Color OverlayColor { get; set; }

    public double OverlayOpacity { get; set; }

    protected override void OnDeactivate()
    {
        // This step expects DataContext to still hold the GrabCutBehavior set in OnActivate. The
        // copying therefore has to run before DataContext is set to null.
        BrushSize = ((GrabCutBehavior)DataContext).BrushSize;
        // The (int) cast drops any fractional part of the radius, so a radius of 3.7 would be
        // stored as 3.
        Feather = (int)((GrabCutBehavior)DataContext).GuidedFilterRadius;
        ViewMode = ((GrabCutBehavior)DataContext).ViewMode;
        OverlayColor = ((GrabCutBehavior)DataContext).OverlayColor;
        OverlayOpacity = ((GrabCutBehavior)DataContext).OverlayOpacity;
        DataContext = null;
        base.OnDeactivate();
    }

    public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
    {
        return new GrabCutBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolGrabcut_Caption";
}
