/*
 * Hosts a template popup that opens and closes through IsDropDownOpen, and uses mouse capture to
 * notice clicks outside it. Opening takes subtree mouse capture; class handlers for lost capture,
 * mouse down and mouse move then decide when to close and track a press that starts on the toggle
 * part. A request to open before the control is loaded is coerced to false and retried after
 * Loaded. DropDownOpened is raised on opening. DropDownClosed is raised when the template popup
 * closes, or directly from the property callback when there is no popup.
 */
using System; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using System.Windows.Controls.Primitives;

namespace Calretec.Controls
{
    public partial class Picker : HeaderedContentControl
    {
        static Picker()
        {
            // Binds two-way by default, so a bound source sees the picker close itself. The coerce
            // callback can turn an early true into false.
            IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(Picker),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnIsDropDownOpenChanged), new CoerceValueCallback(CoerceIsDropDownOpen)));
            PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(Picker),
                new PropertyMetadata(PlacementMode.Bottom, new PropertyChangedCallback(OnPlacementPropertyChanged)));
            DropDownStyleProperty = DependencyProperty.Register("DropDownStyle", typeof(Style), typeof(Picker), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Picker), new FrameworkPropertyMetadata(typeof(Picker)));
            // The lost-capture and mouse-move handlers only see unhandled events. The mouse-down
            // handler is registered with handledEventsToo true, so the picker sees presses even
            // when a child already handled them.
            EventManager.RegisterClassHandler(typeof(Picker), Mouse.LostMouseCaptureEvent,new MouseEventHandler(OnLostMouseCaptureHandler));
            EventManager.RegisterClassHandler(typeof(Picker), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDownHandler), true);
            EventManager.RegisterClassHandler(typeof(Picker), Mouse.MouseMoveEvent, new MouseEventHandler(OnMouseMoveHandler));
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the previous popup so that a re-applied template does not leave the old
            // popup raising close notifications.
            if (_popup != null)
            {
                _popup.Closed -= new EventHandler(OnPopupClosed);
            }

            _popup = GetTemplateChild("PART_Popup") as Popup;
            _toggle = GetTemplateChild("PART_Toggle") as FrameworkElement;
            // Without PART_Popup nothing is hooked, and OnIsDropDownOpenChanged raises
            // DropDownClosed itself. _toggle may also be null; the mouse-move handler checks for
            // that.
            if (_popup == null) return;
            
           _popup.Closed += new EventHandler(OnPopupClosed);
        }
        
        public static readonly DependencyProperty IsDropDownOpenProperty;
        private Popup _popup;
        private FrameworkElement _toggle;
        private bool _hasMouseEnteredToggle;
        private bool _isMouseOverToggle;
        private Point _toggleEnterPosition;
        
        private void OnPopupClosed(object sender, EventArgs e)
        {
            OnDropDownClosed(EventArgs.Empty);
        }

        protected virtual void OnDropDownClosed(EventArgs e)
        {
            EventHandler handler = this.DropDownClosed;
            if (handler == null)
            {
                return;
            }
            handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// If the picker still holds capture, nothing happens. If the picker itself lost capture,
        /// it stays open only when capture moved to one of its descendants. If a descendant lost
        /// capture while the picker is open and nothing holds capture, the picker takes subtree
        /// capture back so outside clicks still reach it. In every other case it closes.
        /// </summary>
        private static void OnLostMouseCaptureHandler(object sender, MouseEventArgs e)
        {
            Picker combo = (Picker)sender;
            if (Mouse.Captured == combo)
            {
                return;
            }
            if (e.OriginalSource == combo)
            {
                if ((Mouse.Captured != null) && IsDescendant(combo, Mouse.Captured as DependencyObject))
                {
                    return;
                }
                combo.CloseDropDown();
                return;
            }
            if (IsDescendant(combo, e.OriginalSource as DependencyObject))
            {
                if (!combo.IsDropDownOpen || (Mouse.Captured != null))
                {
                    return;
                }
                Mouse.Capture(combo, CaptureMode.SubTree);
                e.Handled = true;
                return;
            }
            combo.CloseDropDown();
        }

        /// <summary>
        /// Walks up from descendant, returning true as soon as it reaches ancestor and false when
        /// the chain ends.
        /// </summary>
        internal static bool IsDescendant(DependencyObject ancestor, DependencyObject descendant)
        {
            DependencyObject current = descendant;
            while (current != null)
            {
                if (current == ancestor)
                {
                    return true;
                }
                // For an element whose ToString equals this type name, the walk continues at its
                // Parent if that is a Popup, then at the popup's Parent or, failing that, its
                // PlacementTarget. Content shown in such a popup therefore counts as inside the
                // picker. If the Parent is not a Popup, current becomes null and the walk ends.
                if (current.ToString() == "ClearXaml.Native.Controls.ClickableThumb")
                {
                    FrameworkElement element = current as FrameworkElement;
                    if (element != null)
                    {
                        Popup parent = element.Parent as Popup;
                        current = parent;
                        if (parent != null)
                        {
                            current = parent.Parent ?? parent.PlacementTarget;
                        }
                    }
                }
                else
                {
                    current = GetParentElement(current);
                }
            }
            return false;
        }
        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        protected virtual void OnDropDownOpened(EventArgs e)
        {
            EventHandler handler = this.DropDownOpened;
            if (handler == null)
            {
                return;
            }
            handler(this, EventArgs.Empty);
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Picker combo = (Picker)d;
            // Each open or close starts toggle tracking afresh, so a press from an earlier
            // drop-down cannot close this one.
            combo._hasMouseEnteredToggle = false;
            if ((bool)e.NewValue)
            {
                // Subtree capture routes mouse input anywhere on screen to the picker while still
                // letting its own descendants receive input.
                Mouse.Capture(combo, CaptureMode.SubTree);
                combo.OnDropDownOpened(EventArgs.Empty);
            }
            else
            {
                // Moves keyboard focus from the closing content back onto the picker.
                if (combo.IsKeyboardFocusWithin)
                {
                    combo.Focus();
                }

                if (combo == Mouse.Captured)
                {
                    Mouse.Capture(null);
                }
                // With a popup, DropDownClosed comes from its Closed event instead, so it is
                // raised only once.
                if (combo._popup == null)
                {
                    combo.OnDropDownClosed(EventArgs.Empty);
                }
            }
            // Asks WPF to recompute the tooltip's enabled state now that the open state has
            // changed.
            combo.CoerceValue(ToolTipService.IsEnabledProperty);
        }


        private static void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            Picker combo = (Picker)sender;
            if (!combo.IsKeyboardFocusWithin)
            {
                combo.Focus();
            }
            // Every press is marked handled, including presses inside the picker.
            e.Handled = true;
            // It closes only when it holds capture and the source is the picker itself; with
            // subtree capture, a press outside the picker arrives that way.
            if ((Mouse.Captured != combo) || (e.OriginalSource != combo))
            {
                return;
            }
            combo.CloseDropDown();
        }


        /// <summary>
        /// While open, records whether the pointer is directly over the toggle. The position is
        /// saved on the first entry only, and _hasMouseEnteredToggle stays true until the next open
        /// or close.
        /// </summary>
        private static void OnMouseMoveHandler(object sender, MouseEventArgs e)
        {
            Picker combo = (Picker)sender;
            if (combo.IsDropDownOpen)
            {
                bool isMouseOverToggle = (combo._toggle != null) && combo._toggle.IsMouseDirectlyOver;
                if (isMouseOverToggle && !combo._hasMouseEnteredToggle)
                {
                    combo.SaveMousePosition();
                }
                combo._isMouseOverToggle = isMouseOverToggle;
                combo._hasMouseEnteredToggle |= isMouseOverToggle;
            }
            // Movement is marked handled only while the left button is pressed, the toggle has
            // been entered, and the picker holds capture.
            if (((Mouse.LeftButton != MouseButtonState.Pressed) || !combo._hasMouseEnteredToggle) || (Mouse.Captured != combo))
            {
                return;
            }
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                combo.ReleaseMouseCapture();
                combo.ResetMousePosition();
            }
            e.Handled = true;
        }
        internal void SaveMousePosition()
        {
            this._toggleEnterPosition = Mouse.GetPosition(this);
        }
        internal void ResetMousePosition()
        {
            this._toggleEnterPosition = new Point();
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // A release off the toggle after the pointer has been over it, such as a drag from the
            // toggle into the list, closes the open drop-down and marks the event handled.
            if (this._hasMouseEnteredToggle && !_isMouseOverToggle)
            {
                if (IsDropDownOpen)
                {
                    CloseDropDown();
                    e.Handled = true;
                }
            }
            base.OnMouseLeftButtonUp(e);
        }
        private void CloseDropDown()
        {
            if (!IsDropDownOpen)
            {
                return;
            }
            // Clearing the local value first lets a style or binding value apply. Only if the
            // property is still true afterwards is false set as a local value, e.g. when a style
            // setter supplies true.
            base.ClearValue(Picker.IsDropDownOpenProperty);
            if (!IsDropDownOpen)
            {
                return;
            }
            IsDropDownOpen = false;
        }
        public static readonly DependencyProperty PlacementProperty;
        
        public PlacementMode Placement
        {
            get
            {
                return (PlacementMode)GetValue(PlacementProperty);
            }
            set
            {
                SetValue(PlacementProperty, value);
            }

        }

        private static void OnPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Picker)d).OnPlacementChanged((PlacementMode)e.OldValue, (PlacementMode)e.NewValue);
        }

        protected virtual void OnPlacementChanged(PlacementMode oldValue, PlacementMode newValue)
        {
        }

        private static object CoerceIsDropDownOpen(DependencyObject d, object value)
        {
            // Opening before Loaded yields false and defers the retry; closing, or opening once
            // loaded, passes through unchanged.
            if ((bool)value)
            {
                Picker combo = (Picker)d;
                if (!combo.IsLoaded)
                {
                    combo.DelayCoerceUntilLoaded();
                    return false;
                }
            }
            return value;
        }

        private void DelayCoerceUntilLoaded()
        {
            base.Loaded += new RoutedEventHandler(this.Picker_Loaded);
        }
        private void Picker_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-coerces at Input priority after loading, when CoerceIsDropDownOpen no longer
            // blocks the requested value.
            base.Dispatcher.BeginInvoke(new Action(this.CoerceIsDropDownOpenValue), DispatcherPriority.Input);
        }
        public static readonly DependencyProperty DropDownStyleProperty;
        
        public Style DropDownStyle
        {
            get { return (Style)GetValue(DropDownStyleProperty); }
            set { SetValue(DropDownStyleProperty, value); }
        }


        private void CoerceIsDropDownOpenValue()
        {
            base.CoerceValue(Picker.IsDropDownOpenProperty);
        }
    }
}
