/*
 * Tilt-shift tool panel that creates a TiltShiftBehavior for the active view and binds itself to
 * the router's active behavior while the tool is active. It shows its options and custom radio
 * button according to IsBottomBarVisible and ShowCustom.
 */
using System.Windows;
using System.Windows.Controls;
using Editor.DesignSurface.Tools;
using Calretec.Controls;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools
{
    public partial class TiltShiftTool : Tool
    {
        public TiltShiftTool(ToolContext toolContext)
            : base(toolContext)
        {
            // Sets the starting visibility after InitializeComponent, once the named controls
            // exist. The slide radio is shown and the slider starts collapsed.
            InitializeComponent();

            this.radio_tltshSlide.Visibility = Visibility.Visible;
            this.tltshslide.Visibility = Visibility.Collapsed;
            this.radio_tltshCustom.Visibility = this.ShowCustom ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Defaults to false, and OnShowCustomChanged runs only when the value later changes.
        /// </summary>
        public static readonly DependencyProperty ShowCustomProperty =
            DependencyProperty.Register(nameof(ShowCustom),
                typeof(bool),
                typeof(TiltShiftTool),
                new PropertyMetadata(false, OnShowCustomChanged));

        /// <summary>
        /// Hides the options panel together with the bottom bar.
        /// </summary>
        protected override void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
        {
            base.OnIsBottomBarVisibleChanged(oldValue, newValue);

            this.TiltShiftOptions.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Tool.Activate calls this and then pushes the new behavior onto the view's event router.
        /// </summary>
        public override ToolBehaviorBase CreateToolBehavior()
        {
            return this.CreateToolBehavior(this.GetActiveViewContext());
        }

        /// <summary>
        /// Tool.Activate runs this after pushing the behavior, so the panel binds to the router's
        /// active behavior. With no router, the context becomes null.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            this.DataContext = this.ActiveView.EventRouter?.ActiveBehavior;
        }

        /// <summary>
        /// Unbinds before the base call, and so before Tool.Deactivate pops the behaviors.
        /// </summary>
        protected override void OnDeactivate()
        {
            this.DataContext = null;
            base.OnDeactivate();
        }

        public ToolBehaviorBase CreateToolBehavior(ToolBehaviorContext behaviorContext)
        {
            return new TiltShiftBehavior(behaviorContext);
        }

        public override ToolCategory Category
        {
            get { return ToolCategory.Shifting; }
        }

        public override string Caption
        {
            get { return "Tilt-Shift"; }
        }

        public bool ShowCustom
        {
            get { return (bool)GetValue(ShowCustomProperty); }
            set { SetValue(ShowCustomProperty, value); }
        }

        private static void OnShowCustomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TiltShiftTool)d).OnShowCustomChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Shows the custom radio button only while ShowCustom is true. Its default is false, and
        /// the constructor applies it.
        /// </summary>
        protected virtual void OnShowCustomChanged(bool oldValue, bool newValue)
        {
            this.radio_tltshCustom.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
