/*
 * Base control for editing tools. Activate does nothing without an active view; otherwise it
 * creates the tool's behavior, rebuilds adorners, pushes the behavior onto the view's event router
 * when one exists, and then calls OnActivate. Deactivate runs OnDeactivate first, then pops every
 * behavior from the router and clears adorners. The active view is read through the tool context
 * on each access, and the IsBottomBarVisible dependency property forwards its changes to a virtual
 * hook.
 */
using System.Windows;
using Editor.DesignSurface.Tools;
using Calretec.DesignSurface.Views;
using Calretec.Engine.Tools.Behaviors;

namespace Calretec.Engine.Tools
{
    using System.Windows.Controls;

    public abstract class Tool : UserControl, ITool
    {
        /// <summary>
        /// Defaults to true, and derived tools react to changes through
        /// OnIsBottomBarVisibleChanged.
        /// </summary>
        public static readonly DependencyProperty IsBottomBarVisibleProperty =
            DependencyProperty.Register(
                nameof(IsBottomBarVisible),
                typeof(bool),
                typeof(Tool),
                new PropertyMetadata(true, OnIsBottomBarVisibleChanged));

        private ToolContext m_toolContext;
        private bool m_bIsActivated = false;

        protected Tool(ToolContext toolContext)
        {
            this.m_toolContext = toolContext;
        }

        public object Icon { get; set; }

        /// <summary>
        /// The behavior is created before the adorners are rebuilt and pushed after them.
        /// OnActivate comes last, so a subclass finds the behavior already on the router.
        /// </summary>
        public virtual void Activate()
        {
            if (this.ActiveView == null)
            {
                return;
            }

            this.m_bIsActivated = true;
            var toolBehavior = this.CreateToolBehavior();
            this.RebuildAdornerSets();
            if (this.ActiveView.EventRouter != null)
            {
                this.ActiveView.EventRouter.PushBehavior(toolBehavior);
            }
            this.OnActivate();
        }

        public virtual void Deactivate()
        {
            if (this.ActiveView == null)
            {
                return;
            }

            this.m_bIsActivated = false;
            this.OnDeactivate();
            if (this.ActiveView.EventRouter != null)
            {
                // Removes every behavior on the router, not only the one this tool pushed.
                this.ActiveView.EventRouter.PopAllBehaviors();
            }
            this.ClearAdornerSets();
        }

        /// <summary>
        /// Hook called during Activate between creating and pushing the behavior; it is empty by
        /// default.
        /// </summary>
        protected virtual void RebuildAdornerSets()
        {
        }

        protected virtual void ClearAdornerSets()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        public abstract ToolBehaviorBase CreateToolBehavior();

        /// <summary>
        /// Read from the tool context on each access. Activate and Deactivate return early when it
        /// is null.
        /// </summary>
        public SceneView ActiveView
        {
            get { return this.m_toolContext.ActiveView; }
        }

        public virtual bool IsActive
        {
            get { return true; }
        }

        public virtual bool IsVisible
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a new context on each call from the tool context, this tool and the current
        /// active view.
        /// </summary>
        public ToolBehaviorContext GetActiveViewContext()
        {
            return new ToolBehaviorContext(this.ToolContext, this, this.ActiveView);
        }

        public ToolContext ToolContext
        {
            get { return this.m_toolContext; }
        }

        public abstract string Caption { get; }

        public bool IsBottomBarVisible
        {
            get => (bool)GetValue(IsBottomBarVisibleProperty);
            set => SetValue(IsBottomBarVisibleProperty, value);
        }

        public abstract ToolCategory Category { get; }

        private static void OnIsBottomBarVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Tool)d).OnIsBottomBarVisibleChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsBottomBarVisibleChanged(bool oldValue, bool newValue)
        {
        }
    }
}
