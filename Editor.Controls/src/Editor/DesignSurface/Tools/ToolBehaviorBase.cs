namespace Editor.DesignSurface.Tools
{
    using Calretec.Core.MVVM;
    using Calretec.DesignSurface.ViewModels;
    using Calretec.DesignSurface.Views;

    /// <summary>
    /// A key of the keyboard, with the values of System.Windows.Input.Key, as the event router
    /// hands it to a behavior.
    /// </summary>
    public enum Key
    {
    }

    /// <summary>
    /// What a tool does with the input of a view. Behaviors are stacked on the view's event
    /// router: the top one gets the input; a behavior pushed above another suspends it until it is
    /// popped. Positions are in document space, as { x, y }. A handler returns true when it handled
    /// the input.
    /// </summary>
    public abstract class ToolBehaviorBase : NotificationObject
    {
        private readonly ToolBehaviorContext toolBehaviorContext;
        private bool isAttached;

        protected ToolBehaviorBase(ToolBehaviorContext toolContext)
        {
            this.toolBehaviorContext = toolContext;
        }

        public ToolBehaviorContext ToolBehaviorContext => this.toolBehaviorContext;

        public ITool Tool => this.toolBehaviorContext?.Tool;

        public SceneView ActiveView => this.toolBehaviorContext?.View;

        public SceneViewModel ActiveViewModel => this.ActiveView?.ViewModel;

        public bool IsAttached => this.isAttached;

        public bool IsDragging => this.ActiveView?.EventRouter != null && this.ActiveView.EventRouter.IsDragging;

        public bool IsAltDown => this.ActiveView?.EventRouter != null && this.ActiveView.EventRouter.IsAltDown;

        public bool IsShiftDown => this.ActiveView?.EventRouter != null && this.ActiveView.EventRouter.IsShiftDown;

        public bool IsControlDown => this.ActiveView?.EventRouter != null && this.ActiveView.EventRouter.IsControlDown;

        public bool IsSpaceDown => this.ActiveView?.EventRouter != null && this.ActiveView.EventRouter.IsSpaceDown;

        protected void PushBehavior(ToolBehaviorBase behavior)
        {
            this.ActiveView.EventRouter.PushBehavior(behavior);
        }

        protected void PopSelf()
        {
            IEventRouter router = this.ActiveView?.EventRouter;
            if (router != null && ReferenceEquals(router.ActiveBehavior, this))
                router.PopBehavior();
        }

        /// <summary>
        /// Called by the event router when the behavior is pushed.
        /// </summary>
        public void Attach()
        {
            this.isAttached = true;
            this.OnAttach();
        }

        /// <summary>
        /// Called by the event router when the behavior is popped.
        /// </summary>
        public void Detach()
        {
            this.OnDetach();
            this.isAttached = false;
        }

        /// <summary>
        /// Called by the event router when another behavior is pushed above this one.
        /// </summary>
        public void Suspend()
        {
            this.OnSuspend();
        }

        /// <summary>
        /// Called by the event router when the behavior above this one is popped.
        /// </summary>
        public void Resume()
        {
            this.OnResume();
        }

        protected virtual void OnAttach()
        {
        }

        protected virtual void OnDetach()
        {
        }

        protected virtual void OnSuspend()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual bool HandleLeftButtonDown(double[] pointerPosition, int clickCount) => false;

        public virtual bool HandleRightButtonDown(double[] pointerPosition) => false;

        public virtual bool HandleRightButtonUp(double[] pointerPosition) => false;

        public virtual bool HandleClickEnd(double[] pointerPosition, int clickCount) => false;

        public virtual bool HandleDrag(double[] dragStartPosition, double[] dragCurrentPosition) => false;

        public virtual bool HandleDragEnd(double[] dragStartPosition, double[] dragEndPosition) => false;

        public virtual bool HandleHover(double[] pointerPosition) => false;

        public virtual bool HandleHoverExit() => false;

        public virtual bool HandleMouseWheel(double[] pointerPosition, int delta) => false;

        public virtual bool HandleKey(Key key, bool isDown) => false;

        public virtual bool HandleArtboardLeftButtonDown(double[] pointerPosition, int clickCount) => false;

        public virtual bool HandleArtboardRightButtonDown(double[] pointerPosition) => false;

        public virtual bool HandleArtboardClickEnd(double[] pointerPosition, int clickCount) => false;

        public virtual bool HandleArtboardMouseWheel(double[] pointerPosition, int delta) => false;

        public virtual bool HandleArtboardDrag(double[] dragStartPosition, double[] dragCurrentPosition) => false;

        public virtual bool HandleArtboardDragEnd(double[] dragStartPosition, double[] dragEndPosition) => false;

        public virtual bool HandleArtboardHover(double[] pointerPosition) => false;

        /// <summary>
        /// Called by the event router when a drag starts or ends.
        /// </summary>
        public virtual void IsDraggingChanged()
        {
        }
    }
}
