/*
 * Feeds the artboard's mouse and keyboard events to a stack of tool behaviors, where only the top
 * one receives input and those below stay suspended until it is popped. A left press records the
 * start point and captures the mouse; a move beyond the system drag distance turns the press into
 * a drag, and the release ends either the drag or a click. ModifierKeyBehaviorManager is called on
 * every key event; it pushes a temporary behavior while its factory's modifier keys are held and
 * pops it once they no longer are. Behavior handlers return true to mark the routed event handled.
 */
namespace Editor.DesignSurface.Tools
{
    using System.Windows;
    using System.Windows.Input;
    using Calretec.DesignSurface.Views;
    using Calretec.Engine.Views;

    /// <summary>
    /// Routes the mouse and keyboard input of a view's artboard to the behavior on top of its
    /// stack. Positions are handed on in the coordinates of the content element. A handler that
    /// returns false for a position passes it to the artboard form of the same handler.
    /// </summary>
    public class EventRouter : IEventRouter
    {
        private readonly SceneView view;
        private readonly FrameworkElement artboard;
        private readonly FrameworkElement content;
        private readonly List<ToolBehaviorBase> behaviors = new List<ToolBehaviorBase>();
        private readonly ModifierKeyBehaviorManager modifierKeyBehaviorManager;
        private double[] dragStart;
        private bool isDragging;
        private bool isButtonDown;
        private bool isSpaceDown;
        private int clickCount;

        public EventRouter(SceneView view, FrameworkElement artboard, FrameworkElement content)
        {
            this.view = view;
            this.artboard = artboard;
            // Without a separate content element, positions are measured against the artboard
            // itself.
            this.content = content ?? artboard;
            this.modifierKeyBehaviorManager = new ModifierKeyBehaviorManager(this);
            artboard.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
            artboard.MouseLeftButtonUp += this.OnMouseLeftButtonUp;
            artboard.MouseRightButtonDown += this.OnMouseRightButtonDown;
            artboard.MouseRightButtonUp += this.OnMouseRightButtonUp;
            artboard.MouseMove += this.OnMouseMove;
            artboard.MouseLeave += this.OnMouseLeave;
            artboard.MouseWheel += this.OnMouseWheel;
            // Keys are taken in the preview phase, so the router sees them before elements inside
            // the artboard do.
            artboard.PreviewKeyDown += this.OnKeyDown;
            artboard.PreviewKeyUp += this.OnKeyUp;
        }

        public SceneView View => this.view;

        public ModifierKeyBehaviorManager ModifierKeyBehaviorManager => this.modifierKeyBehaviorManager;

        public int BehaviorStackCount
        {
            get { return this.behaviors.Count; }
            set
            {
                // Pops until the count is at most the value; a larger value pushes nothing, and a
                // negative one pops all. Example: with 3 behaviors, setting 1 pops twice.
                while (this.behaviors.Count > Math.Max(0, value))
                    this.PopBehavior();
            }
        }

        public ToolBehaviorBase ActiveBehavior => this.behaviors.Count == 0 ? null : this.behaviors[this.behaviors.Count - 1];

        public bool IsDragging => this.isDragging;

        public bool IsButtonDown => this.isButtonDown;

        public bool IsAltDown => (Keyboard.Modifiers & ModifierKeys.Alt) != 0;

        public bool IsShiftDown => (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

        public bool IsControlDown => (Keyboard.Modifiers & ModifierKeys.Control) != 0;

        public bool IsSpaceDown => this.isSpaceDown;

        public void PushBehavior(ToolBehaviorBase behavior)
        {
            if (behavior == null)
                throw new ArgumentNullException(nameof(behavior));
            ToolBehaviorBase top = this.ActiveBehavior;
            // The current top is suspended, not removed, and it resumes when the new behavior is
            // popped.
            if (top != null)
                top.Suspend();
            this.behaviors.Add(behavior);
            behavior.Attach();
        }

        public void PopBehavior()
        {
            ToolBehaviorBase top = this.ActiveBehavior;
            if (top == null)
                return;
            // An ongoing drag is ended with no end point, so the leaving behavior gets
            // IsDraggingChanged but no drag-end call.
            this.EndDrag(null);
            this.behaviors.RemoveAt(this.behaviors.Count - 1);
            top.Detach();
            ToolBehaviorBase next = this.ActiveBehavior;
            if (next != null)
                next.Resume();
        }

        public void PopAllBehaviors()
        {
            while (this.behaviors.Count > 0)
                this.PopBehavior();
        }

        internal ExtendedModifierKeys CurrentModifiers
        {
            get
            {
                ExtendedModifierKeys keys = ExtendedModifierKeys.None;
                if (this.IsAltDown)
                    keys |= ExtendedModifierKeys.Alt;
                if (this.IsControlDown)
                    keys |= ExtendedModifierKeys.Control;
                if (this.IsShiftDown)
                    keys |= ExtendedModifierKeys.Shift;
                // The Windows key has no shortcut property here and is read directly; Space comes
                // from the router's own flag because ModifierKeys has no value for it.
                if ((Keyboard.Modifiers & ModifierKeys.Windows) != 0)
                    keys |= ExtendedModifierKeys.Windows;
                if (this.isSpaceDown)
                    keys |= ExtendedModifierKeys.Space;
                return keys;
            }
        }

        private double[] Position(MouseEventArgs e)
        {
            Point p = e.GetPosition(this.content);
            return new[] { p.X, p.Y };
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToolBehaviorBase behavior = this.ActiveBehavior;
            double[] p = this.Position(e);
            this.isButtonDown = true;
            this.dragStart = p;
            // Kept for the release, which hands the same count to the click-end handlers.
            this.clickCount = e.ClickCount;
            // Focus puts the artboard on the keyboard route for its preview key handlers; capture
            // keeps move and release events coming to the artboard even when the pointer is
            // outside it.
            this.artboard.Focus();
            this.artboard.CaptureMouse();
            if (behavior != null && (behavior.HandleLeftButtonDown(p, e.ClickCount) || behavior.HandleArtboardLeftButtonDown(p, e.ClickCount)))
                e.Handled = true;
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release without a press that this router saw is ignored.
            if (!this.isButtonDown)
                return;
            double[] p = this.Position(e);
            this.isButtonDown = false;
            this.artboard.ReleaseMouseCapture();
            ToolBehaviorBase behavior = this.ActiveBehavior;
            // A release ends either a drag or a click, never both: after a drag, no click-end
            // handler is called.
            if (this.isDragging)
            {
                this.EndDrag(p);
                e.Handled = true;
            }
            else if (behavior != null && (behavior.HandleClickEnd(p, this.clickCount) || behavior.HandleArtboardClickEnd(p, this.clickCount)))
            {
                e.Handled = true;
            }
        }

        private void EndDrag(double[] end)
        {
            // Calls made when no drag is active, including each PopBehavior made without one, do
            // nothing.
            if (!this.isDragging)
                return;
            ToolBehaviorBase behavior = this.ActiveBehavior;
            this.isDragging = false;
            if (behavior != null)
            {
                if (end != null && !behavior.HandleDragEnd(this.dragStart, end))
                    behavior.HandleArtboardDragEnd(this.dragStart, end);
                // Raised after isDragging is cleared, so the behavior reads false when it checks
                // the router.
                behavior.IsDraggingChanged();
            }
        }

        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToolBehaviorBase behavior = this.ActiveBehavior;
            double[] p = this.Position(e);
            if (behavior != null && (behavior.HandleRightButtonDown(p) || behavior.HandleArtboardRightButtonDown(p)))
                e.Handled = true;
        }

        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ToolBehaviorBase behavior = this.ActiveBehavior;
            if (behavior != null && behavior.HandleRightButtonUp(this.Position(e)))
                e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            ToolBehaviorBase behavior = this.ActiveBehavior;
            if (behavior == null)
                return;
            double[] p = this.Position(e);
            // Both the router's own flag and the live button state must show the left button down;
            // otherwise the move is a hover.
            if (this.isButtonDown && e.LeftButton == MouseButtonState.Pressed)
            {
                if (!this.isDragging)
                {
                    // Example: if both system drag distances are 4, a move of 3 across and 2 down
                    // stays a click, while 5 across starts the drag; the distance is measured from
                    // the press point each time.
                    if (Math.Abs(p[0] - this.dragStart[0]) < SystemParameters.MinimumHorizontalDragDistance
                        && Math.Abs(p[1] - this.dragStart[1]) < SystemParameters.MinimumVerticalDragDistance)
                        return;
                    this.isDragging = true;
                    behavior.IsDraggingChanged();
                }

                // Every drag step passes the original press point along with the current one, not
                // the previous step's point.
                if (!behavior.HandleDrag(this.dragStart, p))
                    behavior.HandleArtboardDrag(this.dragStart, p);
                e.Handled = true;
                return;
            }

            if (!behavior.HandleHover(p))
                behavior.HandleArtboardHover(p);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving during a press is not treated as a hover exit, since the captured mouse may
            // still be dragging.
            if (!this.isButtonDown)
                this.ActiveBehavior?.HandleHoverExit();
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ToolBehaviorBase behavior = this.ActiveBehavior;
            double[] p = this.Position(e);
            if (behavior != null && (behavior.HandleMouseWheel(p, e.Delta) || behavior.HandleArtboardMouseWheel(p, e.Delta)))
                e.Handled = true;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            this.OnKey(e, true);
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            this.OnKey(e, false);
        }

        private void OnKey(KeyEventArgs e, bool isDown)
        {
            System.Windows.Input.Key key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            if (key == System.Windows.Input.Key.Space)
            {
                // Auto-repeated Space presses are swallowed without reaching the behavior or the
                // modifier manager; only the first press and the release pass through.
                if (this.isSpaceDown == isDown && isDown)
                {
                    e.Handled = true;
                    return;
                }
                this.isSpaceDown = isDown;
            }

            // Runs before the behavior sees the key, so a behavior pushed or popped for the new
            // modifiers is the one that receives it.
            this.modifierKeyBehaviorManager.Update();
            ToolBehaviorBase behavior = this.ActiveBehavior;
            if (behavior != null && behavior.HandleKey((Key)(int)key, isDown))
                e.Handled = true;
        }
    }

    /// <summary>
    /// Pushes the behavior of the first registered factory that the held modifier keys activate,
    /// and pops it when they are released.
    /// </summary>
    public class ModifierKeyBehaviorManager
    {
        private readonly EventRouter router;
        private readonly List<IModifierKeyBehaviorFactory> factories = new List<IModifierKeyBehaviorFactory>();
        private ToolBehaviorBase pushed;
        private IModifierKeyBehaviorFactory pushedBy;

        internal ModifierKeyBehaviorManager(EventRouter router)
        {
            this.router = router;
        }

        public void Register(IModifierKeyBehaviorFactory factory)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));
            this.factories.Add(factory);
        }

        internal void Update()
        {
            // Example: if a factory activates for Space, its behavior is pushed when Space goes
            // down. On release the factory no longer activates, so the behavior is popped, unless
            // a drag is running; in that case it stays on the stack and is only forgotten.
            ExtendedModifierKeys modifiers = this.router.CurrentModifiers;
            if (this.pushed != null)
            {
                // The pushed behavior is kept only while its factory still activates and it is
                // still on top.
                if (this.pushedBy.ShouldActivate(modifiers) && ReferenceEquals(this.router.ActiveBehavior, this.pushed))
                    return;
                // If another behavior sits above it, it is not popped here, just no longer
                // tracked.
                if (ReferenceEquals(this.router.ActiveBehavior, this.pushed) && !this.router.IsDragging)
                    this.router.PopBehavior();
                this.pushed = null;
                this.pushedBy = null;
            }

            ToolBehaviorBase active = this.router.ActiveBehavior;
            // No behavior is pushed over an empty stack or while the button is held.
            if (active == null || this.router.IsButtonDown)
                return;
            // Factories are tried in registration order; one that activates but returns null is
            // skipped, and the search goes on.
            foreach (IModifierKeyBehaviorFactory factory in this.factories)
            {
                if (!factory.ShouldActivate(modifiers))
                    continue;
                // The new behavior is built from the context of the behavior it will sit on.
                ToolBehaviorBase behavior = factory.CreateInstance(active.ToolBehaviorContext);
                if (behavior == null)
                    continue;
                this.pushed = behavior;
                this.pushedBy = factory;
                this.router.PushBehavior(behavior);
                return;
            }
        }
    }
}
