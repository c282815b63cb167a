/*
 * Colors-category tool that creates a DesaturateBehavior and binds its XAML panel to the view's
 * active behavior while the tool is active. Two visibility switches drive the panel. The base
 * bottom-bar flag shows or collapses the bottom toolbar, and the ShowCustom dependency property
 * shows or collapses the custom panel.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;
using System.Windows;

namespace Calretec.Engine.Tools;

public partial class DesaturateTool : Tool
{
    public DesaturateTool(ToolContext toolContext) : base(toolContext)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Defaults to true. The change callback runs only on a real change, so customPanel keeps its
    /// XAML visibility until ShowCustom is first set to false.
    /// </summary>
    public static readonly DependencyProperty ShowCustomProperty =
         DependencyProperty.Register("ShowCustom", typeof(bool), typeof(DesaturateTool),
            new PropertyMetadata(true, OnShowCustomChanged));

    protected override void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
    {
        base.OnIsBottomBarVisibleChanged(oldValue, newValue);
        // Collapsed, not Hidden, so the hidden toolbar takes up no layout space.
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
        return new DesaturateBehavior(behaviorContext);
    }

    public override ToolCategory Category => ToolCategory.Colors;

    public override string Caption => "ToolDesaturate_Caption";

    public bool ShowCustom
    {
        get { return (bool)GetValue(ShowCustomProperty); }
        set { SetValue(ShowCustomProperty, value); }
    }

    /// <summary>
    /// Static callback required by PropertyMetadata. It casts the sender and forwards the old and
    /// new values to the virtual instance method, which subclasses can override.
    /// </summary>
    private static void OnShowCustomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((DesaturateTool)d).OnShowCustomChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    protected virtual void OnShowCustomChanged(bool oldValue, bool newValue)
    {
        customPanel.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
    }
}
