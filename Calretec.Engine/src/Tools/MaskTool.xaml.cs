/*
 * Links the Mask panel to a MaskBehavior created for the active view, and binds the panel to the
 * view's active behaviour while the tool is active. The control panel follows the bottom bar's
 * visibility, while the persisted element is collapsed on every change of it.
 */
using Editor.DesignSurface.Tools;
using Calretec.Engine.Tools.Behaviors;
using System.Windows;

namespace Calretec.Engine.Tools
{
    /// <summary>
    /// Interaction logic for MaskTool.xaml
    /// </summary>
    public partial class MaskTool : Tool
    {
        public MaskTool(ToolContext toolContext)
            : base(toolContext)
        {
            InitializeComponent();
        }

        protected override void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
        {
            base.OnIsBottomBarVisibleChanged(oldValue, newValue);
            this.controlPanel.Visibility = newValue ? Visibility.Visible: Visibility.Collapsed;
            // Collapsed whatever newValue is, so showing the bar does not reveal this element.
            this.persisted.Visibility = Visibility.Collapsed;
        }

        public override ToolBehaviorBase CreateToolBehavior()
        {
            return CreateToolBehavior(GetActiveViewContext());
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Read after base.OnActivate; null if the view has no event router.
            DataContext = ActiveView.EventRouter?.ActiveBehavior;
        }

        protected override void OnDeactivate()
        {
            DataContext = null;
            base.OnDeactivate();
        }

        public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
        {
            return new MaskBehavior(behaviorContext);
        }

        public override ToolCategory Category => ToolCategory.Tools;

        public override string Caption => "Mask";
    }
}
