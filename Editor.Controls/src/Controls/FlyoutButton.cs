using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Calretec.Controls
{
    [ContentProperty("Flyout")]
    public partial class FlyoutButton : ToggleButton
    {
        /// <summary>
        /// Used only through the IsCompact wrapper in this file; nothing here reads it, so any
        /// effect comes from the control template or styles.
        /// </summary>
        public static readonly DependencyProperty IsCompactProperty = DependencyProperty.Register("IsCompact", typeof(bool), typeof(FlyoutButton), new PropertyMetadata(false));
        public static readonly DependencyProperty FlyoutProperty = DependencyProperty.Register("Flyout", typeof(object), typeof(FlyoutButton), new PropertyMetadata(null, FlyoutButton.OnFlyoutPropertyChanged));
        public static readonly DependencyProperty FlyoutPlacementProperty = DependencyProperty.Register("FlyoutPlacement", typeof(PlacementMode), typeof(FlyoutButton), new PropertyMetadata(PlacementMode.Bottom));
        public static readonly DependencyProperty FlyoutAnimationProperty = DependencyProperty.Register("FlyoutAnimation", typeof(PopupAnimation), typeof(FlyoutButton), new PropertyMetadata(PopupAnimation.Slide));
        /// <summary>
        /// Opening is gated by CoerceIsFlyoutOpen, so a true value set before the button is loaded
        /// is coerced to false until Loaded re-runs coercion.
        /// </summary>
        public static readonly DependencyProperty IsFlyoutOpenProperty = DependencyProperty.Register("IsFlyoutOpen", typeof(bool), typeof(FlyoutButton), new PropertyMetadata(false, FlyoutButton.OnIsFlyoutOpenPropertyChanged, FlyoutButton.CoerceIsFlyoutOpen));
        /// <summary>
        /// Evaluated once, when the type is initialized, so the default stays at a third of the
        /// primary screen height even if the display changes later.
        /// </summary>
        public static readonly DependencyProperty MaxFlyoutHeightProperty = DependencyProperty.Register("MaxFlyoutHeight", typeof(double), typeof(FlyoutButton), new PropertyMetadata(SystemParameters.PrimaryScreenHeight / 3));

        /// <summary>
        /// Win32 capture is checked next to WPF's Mouse.Captured so that capture is not taken back
        /// while another native window holds the mouse.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr GetCapture();

        private Popup openPopup;
        private FrameworkElement flyoutChild;
        private bool openedOnMouseDown;
        /// <summary>
        /// True while the mouse is over the FlyoutVisual template part; updated only in OnMouseMove
        /// while the flyout is open.
        /// </summary>
        private bool isMouseOverFlyoutChild;
        /// <summary>
        /// Set once the mouse has entered the flyout child and reset on every open or close, so a
        /// release outside the panel closes it only after the user has been inside it.
        /// </summary>
        private bool flyoutRepositionPerformed;
        private Point prevMousePosition;
        private EventHandler flyoutOpenedHandler;
        private EventHandler flyoutClosedHandler;
        /// <summary>
        /// Static constructor: registers the default style key and class-level context menu
        /// handlers once for every FlyoutButton.
        /// </summary>
        static FlyoutButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutButton),
                new FrameworkPropertyMetadata(typeof(FlyoutButton)));

            // handledEventsToo is true, so the flag is kept in step even when another handler has
            // already marked the routed event handled.
            EventManager.RegisterClassHandler(typeof(FlyoutButton), ContextMenuService.ContextMenuOpeningEvent, new ContextMenuEventHandler(FlyoutButton.OnContextMenuOpeningEvent), true);
            EventManager.RegisterClassHandler(typeof(FlyoutButton), ContextMenuService.ContextMenuClosingEvent, new ContextMenuEventHandler(FlyoutButton.OnContextMenuClosingEvent), true);
        }
        /// <summary>
        /// IsChecked follows IsFlyoutOpen in both directions, so clicking the toggle opens and
        /// closes the flyout and code that sets IsFlyoutOpen updates the checked look.
        /// </summary>
        public FlyoutButton()
        {

            SetBinding(IsCheckedProperty, new Binding("IsFlyoutOpen")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            });
        }
        private static void OnContextMenuOpeningEvent(object sender, ContextMenuEventArgs args)
        {
            ((FlyoutButton)sender).openedOnMouseDown = true;
        }

        private static void OnContextMenuClosingEvent(object sender, ContextMenuEventArgs args)
        {
            ((FlyoutButton)sender).openedOnMouseDown = false;
        }
        /// <summary>
        /// Detaches from the previous popup before the template parts are fetched again, so a
        /// re-applied template does not leave a stale Closed handler that raises FlyoutClosed
        /// twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (openPopup != null)
            {
                openPopup.Closed -= OnPopupClosed;
            }

            openPopup = GetTemplateChild("PART_Popup") as Popup;
            flyoutChild = GetTemplateChild("FlyoutVisual") as FrameworkElement;

            // With no PART_Popup the control still works, but FlyoutClosed is then raised from the
            // IsFlyoutOpen change handler instead of Popup.Closed.
            if (openPopup == null)
            {
                return;
            }
            openPopup.Closed += OnPopupClosed;
        }


        /// <summary>
        /// Lock-free add and remove: each loop retries Combine or Remove until CompareExchange sees
        /// no concurrent change to the handler field, so no subscription is lost under races.
        /// </summary>
        public event EventHandler FlyoutOpened
        {
            add
            {
                // create a strongly-typed reference that is initialized
                // to the same value as this.flyoutOpenedHandler
                EventHandler current = this.flyoutOpenedHandler;
                EventHandler initial;
                do
                {
                    // copy from current into initial
                    initial = current;
                    // modify initial
                    EventHandler changed = (EventHandler)Delegate.Combine(initial, value);
                    // write changes to current
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.flyoutOpenedHandler,
                        changed,
                        initial);
                    // if current == initial it has been overwritten  with the changes
                    // otherwise, current will have been updated to a new value from
                    // flyoutOpenedHandler and the cycle should be repeated
                }
                while (current != initial);
            }

            remove
            {
                // create a strongly-typed reference that is initialized
                // to the same value as this.flyoutOpenedHandler
                EventHandler current = this.flyoutOpenedHandler;
                EventHandler initial;
                do
                {
                    // copy from current into initial
                    initial = current;
                    // modify initial
                    EventHandler changed = (EventHandler)Delegate.Remove(initial, value);
                    // write changes to current
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.flyoutOpenedHandler,
                        changed,
                        initial);
                    // if current == initial it has been overwritten  with the changes
                    // otherwise, current will have been updated to a new value from
                    // this.FlyoutOpened and the cycle should be repeated
                }
                while (current != initial);
            }
        }

        public event EventHandler FlyoutClosed
        {
            add
            {
                // create a strongly-typed reference that is initialized
                // to the same value as this.FlyoutClosed
                EventHandler current = this.flyoutClosedHandler;
                EventHandler initial;
                do
                {
                    // copy from current into initial
                    initial = current;
                    // modify initial
                    EventHandler changed = (EventHandler)Delegate.Combine(initial, value);
                    // write changes to current
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.flyoutClosedHandler,
                        changed,
                        initial);
                    // if current == initial it has been overwritten  with the changes
                    // otherwise, current will have been updated to a new value from
                    // this.FlyoutClosed and the cycle should be repeated
                }
                while (current != initial);
            }

            remove
            {
                // create a strongly-typed reference that is initialized
                // to the same value as this.FlyoutClosed
                EventHandler current = this.flyoutClosedHandler;
                EventHandler initial;
                do
                {
                    // copy from current into initial
                    initial = current;
                    // modify initial
                    EventHandler changed = (EventHandler)Delegate.Remove(initial, value);
                    // write changes to current
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(
                        ref this.flyoutClosedHandler,
                        changed,
                        initial);
                    // if current == initial it has been overwritten  with the changes
                    // otherwise, current will have been updated to a new value from
                    // this.FlyoutClosed and the cycle should be repeated
                }
                while (current != initial);
            }
        }

        /// <summary>
        /// Called when the template popup reports it has closed; this is the FlyoutClosed source
        /// whenever a popup exists.
        /// </summary>
        protected virtual void OnPopupClosed(object source, EventArgs e)
        {
            this.OnFlyoutClosed();
        }

        protected virtual void OnFlyoutClosed()
        {
            // Copied to a local first, so an unsubscribe on another thread between the null check
            // and the call cannot lead to a null invocation.
            EventHandler handler = this.flyoutClosedHandler;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnFlyoutOpened()
        {
            EventHandler handler = this.flyoutOpenedHandler;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A ContextMenu flyout is anchored to this button with the chosen placement and is made at
        /// least as wide as the button before the toggle changes state.
        /// </summary>
        protected override void OnClick()
        {
            if (Flyout != null && Flyout is ContextMenu)
            {
                ((ContextMenu)Flyout).PlacementTarget = this;
                ((ContextMenu)Flyout).Placement = FlyoutPlacement;
                (Flyout as ContextMenu).MinWidth = ActualWidth;
            }
            base.OnClick();
        }
        public bool IsCompact
        {
            get { return (bool)GetValue(IsCompactProperty); }
            set { SetValue(IsCompactProperty, value); }
        }
        public object Flyout
        {
            get { return GetValue(FlyoutProperty); }
            set { SetValue(FlyoutProperty, value); }
        }

        private static void OnFlyoutPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((FlyoutButton)sender).OnFlyoutChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// A ContextMenu flyout replaces the IsChecked to IsFlyoutOpen binding with a one-way
        /// binding to the menu's IsOpen, so the toggle mirrors the menu rather than the popup.
        /// </summary>
        protected virtual void OnFlyoutChanged(object oldValue, object newValue)
        {
            if (oldValue != null)
            {
                if (oldValue is ContextMenu)
                {
                    // Clearing IsChecked removes any binding on it, the one from the constructor
                    // included, so that binding is set again here.
                    this.ClearValue(ToggleButton.IsCheckedProperty);
                    this.SetBinding(IsCheckedProperty, new Binding("IsFlyoutOpen")
                    {
                        Source = this,
                        Mode = BindingMode.TwoWay
                    });
                }
            }

            if (newValue != null)
            {
                if (newValue is ContextMenu)
                {
                    this.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsOpen")
                    {
                        Source = newValue
                    });
                }
            }
        }
        public PlacementMode FlyoutPlacement
        {
            get { return (PlacementMode)GetValue(FlyoutPlacementProperty); }
            set { SetValue(FlyoutPlacementProperty, value); }
        }

        public PopupAnimation FlyoutAnimation
        {
            get { return (PopupAnimation)GetValue(FlyoutAnimationProperty); }
            set { SetValue(FlyoutAnimationProperty, value); }
        }

        public bool IsFlyoutOpen
        {
            get { return (bool)GetValue(IsFlyoutOpenProperty); }
            set { SetValue(IsFlyoutOpenProperty, value); }
        }

        /// <summary>
        /// Runs on every open and close; the reposition flag is reset first so an earlier session
        /// cannot let the first mouse release close the new flyout.
        /// </summary>
        private static void OnIsFlyoutOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FlyoutButton button = (FlyoutButton)sender;

            // Reset tracking properties for the MouseLeftButtonUp event.
            button.flyoutRepositionPerformed = false;
            if ((bool)e.NewValue)
            {
                // SubTree capture keeps mouse input routed to the button and its popup content, so
                // clicks elsewhere arrive here and can close the flyout.
                Mouse.Capture(button, CaptureMode.SubTree);
                // Invoke CoerceValue on the IsEnabled property.  
                // This will cause the IsEnabledProperty.CoerceValueCallback to be invoked.
                button.Dispatcher.BeginInvoke(DispatcherPriority.Send, () => button.CoerceValue(ToolTipService.IsEnabledProperty), button);
                button.OnFlyoutOpened();
            }
            else
            {
                // Focus is pulled back to the button so it does not remain inside popup content
                // that is being hidden.
                if (button.IsKeyboardFocusWithin)
                {
                    button.Focus();
                }

                if (button.IsMouseCapturedWithin())
                {
                    Mouse.Capture(null);
                }

                // Without a template popup, Popup.Closed never fires, so FlyoutClosed is raised
                // here; with a popup it is raised only by OnPopupClosed, to avoid raising it
                // twice.
                if (button.openPopup == null)
                {
                    button.OnFlyoutClosed();
                }
            }

            // Invoke CoerceValue on the IsEnabled property.  
            // This will cause the IsEnabledProperty.CoerceValueCallback to be invoked.
            button.CoerceValue(ToolTipService.IsEnabledProperty);
            button.OnIsFlyoutOpenChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsFlyoutOpenChanged(bool oldValue, bool newValue)
        {

        }

        public double MaxFlyoutHeight
        {
            get { return (double)GetValue(MaxFlyoutHeightProperty); }
            set { SetValue(MaxFlyoutHeightProperty, value); }
        }

        /// <summary>
        /// Returns true if the Mouse is currently captured by this FlyoutButton.
        /// </summary>
        private bool IsMouseCapturedWithin()
        {
            return Mouse.Captured == this;
        }

        /// <summary>
        /// Returns false while the button is not loaded and subscribes to Loaded so the requested
        /// open can be retried there.
        /// </summary>
        private static object CoerceIsFlyoutOpen(DependencyObject d, object baseValue)
        {
            // Can't open the flyout unless we're loaded
            if ((bool)baseValue)
            {
                FlyoutButton button = (FlyoutButton)d;
                if (!button.IsLoaded)
                {
                    // Each refused open adds another Loaded handler, and none is ever removed, so
                    // coercion repeats on every later Loaded.
                    button.SubscribeToLoaded();
                    return false;
                }
            }
            return baseValue;
        }

        private static object CoerceIsEnabled(DependencyObject d, object baseValue)
        {
            // No matter what anyone sets IsEnabled to, it always returns false (disabled) while the flyout is opened.
            if (((FlyoutButton)d).IsFlyoutOpen)
            {
                return false;
            }

            return baseValue;
        }

        private void SubscribeToLoaded()
        {
            this.Loaded += OnFlyoutButtonLoaded;
        }

        /// <summary>
        /// Posted at Input priority so layout and template application settle before the flyout
        /// opens.
        /// </summary>
        private void OnFlyoutButtonLoaded(object sender, RoutedEventArgs e)
        {
            // Coerce IsFlyoutOpen again at Input priority now that the button is loaded.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new System.Action(this.OnApplyMenuTemplates), null);
        }

        private void OnApplyMenuTemplates()
        {
            CoerceValue(IsFlyoutOpenProperty);
        }
        /// <summary>Responds to the <see cref="E:System.Windows.UIElement.MouseDown" /> event.</summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);

            // if we've already captured the mouse and there weren't any problems above...
            // and we clicked on this control..
            if (Mouse.Captured != this || e.OriginalSource != this)
            {
                return;
            }

            // destroy the menu...
            this.ClosePopup();
        }

        /// <summary>
        /// Closes the flyout when the mouse is released outside the flyout after it has been over it.
        /// </summary>
        /// <param name="e">Event data passed with this event</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Closes only after the mouse has been inside the flyout and was then released outside
            // it; the event is marked handled so the release does not toggle the button again.
            if (this.flyoutRepositionPerformed && !this.isMouseOverFlyoutChild && this.IsFlyoutOpen)
            {
                this.ClosePopup();
                e.Handled = true;
            }
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Responds to the MouseMove event.
        /// </summary>
        /// <param name="e">Arguments for this event</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsFlyoutOpen)
            {
                // False when the template has no FlyoutVisual part, so reposition tracking never
                // starts and a release outside cannot close the flyout.
                bool newMouseOverFlyoutChildValue = this.flyoutChild != null && this.flyoutChild.IsMouseOver;
                if (newMouseOverFlyoutChildValue && !this.isMouseOverFlyoutChild)
                {
                    OnFlyoutRepositionPerformed();
                }

                this.isMouseOverFlyoutChild = newMouseOverFlyoutChildValue;
                this.flyoutRepositionPerformed |= newMouseOverFlyoutChildValue;
            }

            // Mouse moves during a drag that has already entered the flyout are marked handled
            // while this button holds capture.
            if (Mouse.LeftButton == MouseButtonState.Pressed && this.flyoutRepositionPerformed &&
                this.IsMouseCapturedWithin())
            {
                // The outer condition has just required the left button to be pressed, so this
                // block runs only if the state changes between the two reads.
                if (Mouse.LeftButton != MouseButtonState.Pressed)
                {
                    this.ReleaseMouseCapture();
                    OnMouseHoverStopped();
                }
                e.Handled = true;
            }
            base.OnMouseMove(e);
        }

        internal void OnFlyoutRepositionPerformed()
        {
            this.prevMousePosition = Mouse.GetPosition(this);
        }

        internal void OnMouseHoverStopped()
        {
            this.prevMousePosition = default(Point);
        }

        /// <summary>
        /// Handler for the LostMouseCapture event.
        /// </summary>
        /// <remarks>
        /// Closes the flyout when capture moved to an element outside of this button,
        /// and takes capture back when it was lost to one of its own elements while the flyout is open.
        /// </remarks>
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            // If we're capturing the mouse and we're not over an element that should be maintaining the capture, 
            // close out.
            if (!this.IsMouseCapturedWithin())
            {
                if (e.OriginalSource == this)
                {
                    if (Mouse.Captured == null || IsAnElementForFlyoutButton(this, Mouse.Captured as DependencyObject) == false)
                    {
                        ClosePopup();
                    }
                }
                else if (IsAnElementForFlyoutButton(this, e.OriginalSource as DependencyObject))
                {
                    // Takes capture back only while the flyout is open and neither WPF nor any
                    // Win32 window has claimed the mouse; returning early skips the base handler.
                    if (IsFlyoutOpen && Mouse.Captured == null && GetCapture() == IntPtr.Zero)
                    {
                        Mouse.Capture(this, CaptureMode.SubTree);
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // We lost capture but the new Capture isn't set to us.  This should cause us to close.
                    ClosePopup();
                }
            }
            base.OnLostMouseCapture(e);
        }

        /// <summary>
        /// Checks to see if the provided DependencyObject is contained as a parent
        /// anywhere in this tree of elements.
        /// </summary>
        internal static bool IsAnElementForFlyoutButton(DependencyObject possibleParent, DependencyObject find)
        {
            // We use logical parent so we travel outside of popups into their true parents
            DependencyObject currentParent = find;

            bool isChild = false;
            while (currentParent != null)
            {
                if (currentParent == possibleParent)
                {
                    isChild = true;
                    break;
                }

                FrameworkElement parentAsElement = currentParent as FrameworkElement;
                // A popup's root is matched by its ToString text, because the popup gives no
                // logical parent across it; the walk jumps to the Popup, then to its parent or,
                // failing that, its PlacementTarget.
                if (parentAsElement != null && parentAsElement.ToString() == "Popup-->PopupRoot")
                {
                    // We need to special case the logic since we should technically use the placement target
                    // as the parent, but Popup doesn't expose that as a logical parent in any way so we don't have 
                    // a way to travel across it normally.
                    Popup popup = parentAsElement.Parent as Popup;
                    currentParent = popup;
                    if (popup != null)
                    {
                        currentParent = popup.Parent ?? popup.PlacementTarget;
                    }
                }
                else
                {
                    currentParent = GetLogicalParent(currentParent);
                }
            }
            return isChild;
        }

        /// <summary>
        /// Closes the flyout if it is open.
        /// </summary>
        private void ClosePopup()
        {
            if (!this.IsFlyoutOpen)
            {
                return;
            }
            this.ClearValue(IsFlyoutOpenProperty);
            if (this.IsFlyoutOpen)
            {
                this.IsFlyoutOpen = false;
            }
        }
    }
}
