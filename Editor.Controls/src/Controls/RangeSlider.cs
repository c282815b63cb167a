using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Calretec.Controls;


namespace Calretec.Controls
{
    /// <summary>Represents a slider control that has two thumbs that you can use to select a range of values.</summary>
    [TemplatePart(Name = "PART_SelectionRange", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_MinTrack", Type = typeof(Track))]
    [TemplatePart(Name = "PART_MaxTrack", Type = typeof(Track))]
    [Localizability(LocalizationCategory.Ignore)]
    [DefaultEvent("MaxValueChanged")]
    [DefaultProperty("MaxValue")]
    public partial class RangeSlider : DoubleRangeBase
    {
        #region Fields

        private static RoutedCommand _decreaseLarge;
        private static RoutedCommand _decreaseSmall;
        private static RoutedCommand _increaseLarge;
        private static RoutedCommand _increaseSmall;
        private static RoutedCommand _maximizeValue;
        private static RoutedCommand _minimizeValue;

        public static readonly DependencyProperty AutoToolTipPlacementProperty;
        public static readonly DependencyProperty AutoToolTipPrecisionProperty;
        public static readonly DependencyProperty DelayProperty;
        public static readonly DependencyProperty IntervalProperty;
        public static readonly DependencyProperty IsDirectionReversedProperty;
        public static readonly DependencyProperty IsMoveToPointEnabledProperty;
        public static readonly DependencyProperty IsSelectionRangeEnabledProperty;
        public static readonly DependencyProperty IsSnapToTickEnabledProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty SelectionEndProperty;
        public static readonly DependencyProperty SelectionStartProperty;
        public static readonly DependencyProperty TickFrequencyProperty;
        public static readonly DependencyProperty TickPlacementProperty;
        public static readonly DependencyProperty TicksProperty;

        private ToolTip _autoToolTip;
        private FrameworkElement _selectionRange;
        /// <summary>
        /// Holds the dragged thumb's own tooltip until the drag completes.
        /// </summary>
        private object _currentToolTip;
        private Track _minTrack;
        private Track _maxTrack;
        private Track _middleTrack;

        #endregion Fields

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="RangeSlider"/> class.</summary>
        public RangeSlider()
        {
        }

        /// <summary>Initializes the <see cref="RangeSlider"/> class.</summary>
        [SuppressMessage("Microsoft.Usage", "CA2207:InitializeValueTypeStaticFieldsInline", Justification = "RangeSlider.ctor(): Default values are explicitly specified in metadata.")]
        static RangeSlider()
        {
            // Register dependency properties
            AutoToolTipPlacementProperty = DependencyProperty.Register("AutoToolTipPlacement", typeof(AutoToolTipPlacement), typeof(RangeSlider), new FrameworkPropertyMetadata(AutoToolTipPlacement.None), IsValidAutoToolTipPlacement);
            AutoToolTipPrecisionProperty = DependencyProperty.Register("AutoToolTipPrecision", typeof(int), typeof(RangeSlider), new FrameworkPropertyMetadata(0), IsValidAutoToolTipPrecision);
            // Delay and Interval share RepeatButton's properties. Their defaults are read from the
            // system keyboard settings once, when the type is initialized.
            DelayProperty = RepeatButton.DelayProperty.AddOwner(typeof(RangeSlider), new FrameworkPropertyMetadata(GetRepeatDelay()));
            IntervalProperty = RepeatButton.IntervalProperty.AddOwner(typeof(RangeSlider), new FrameworkPropertyMetadata(GetRepeatInterval()));
            IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(RangeSlider), new FrameworkPropertyMetadata(false));
            IsMoveToPointEnabledProperty = DependencyProperty.Register("IsMoveToPointEnabled", typeof(bool), typeof(RangeSlider), new FrameworkPropertyMetadata(false));
            IsSelectionRangeEnabledProperty = DependencyProperty.Register("IsSelectionRangeEnabled", typeof(bool), typeof(RangeSlider), new FrameworkPropertyMetadata(false));
            IsSnapToTickEnabledProperty = DependencyProperty.Register("IsSnapToTickEnabled", typeof(bool), typeof(RangeSlider), new FrameworkPropertyMetadata(false));
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RangeSlider), new FrameworkPropertyMetadata(Orientation.Horizontal));
            // Both selection ends bind two-way by default and are coerced on every change.
            // IsValidDouble makes setting NaN or an infinity throw.
            SelectionEndProperty = DependencyProperty.Register("SelectionEnd", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionXChanged, CoerceSelectionEnd), IsValidDouble);
            SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionStartChanged, CoerceSelectionStart), IsValidDouble);
            TickFrequencyProperty = DependencyProperty.Register("TickFrequency", typeof(double), typeof(RangeSlider), new FrameworkPropertyMetadata(1.0), IsValidDouble);
            TickPlacementProperty = DependencyProperty.Register("TickPlacement", typeof(TickPlacement), typeof(RangeSlider), new FrameworkPropertyMetadata(TickPlacement.None), IsValidTickPlacement);
            // The shared default Ticks collection is frozen, so every slider can use the one
            // instance and none can change it.
            DoubleCollection defaultTicks = new DoubleCollection();
            defaultTicks.Freeze();
            TicksProperty = DependencyProperty.Register("Ticks", typeof(DoubleCollection), typeof(RangeSlider), new FrameworkPropertyMetadata(defaultTicks));
            InitializeCommands();

            // Override default metadata of inherited DependencyProperties
            MinimumProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure));
            // Changes to Minimum, Maximum, MinValue or MaxValue invalidate measure.
            MaximumProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MinValueProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MaxValueProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(10d, FrameworkPropertyMetadataOptions.AffectsMeasure));

            EventManager.RegisterClassHandler(typeof(RangeSlider), Thumb.DragStartedEvent, new DragStartedEventHandler(DragStarted_Handler));
            EventManager.RegisterClassHandler(typeof(RangeSlider), Thumb.DragDeltaEvent, new DragDeltaEventHandler(DragDelta_Handler));
            EventManager.RegisterClassHandler(typeof(RangeSlider), Thumb.DragCompletedEvent, new DragCompletedEventHandler(DragCompleted_Handler));
            // Registered with handledEventsToo, so the slider takes focus even when a thumb or
            // track has already handled the press.
            EventManager.RegisterClassHandler(typeof(RangeSlider), Mouse.MouseDownEvent, new MouseButtonEventHandler(MouseLeftButtonDown_Handler), true);
            // Points the default style lookup at this type, so a theme style keyed by RangeSlider
            // supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(typeof(RangeSlider)));
        }

        internal static int GetRepeatDelay()
        {
            int delay = SystemParameters.KeyboardDelay;
            if (delay < 0 || delay > 3)
            {
                delay = 0;
            }
            // Maps SystemParameters.KeyboardDelay 0..3 to 250..1000 ms in steps of 250. Anything
            // outside that range counts as 0, which gives 250. Example: 2 gives 750.
            return (delay + 1) * 250;
        }

        internal static int GetRepeatInterval()
        {
            int speed = SystemParameters.KeyboardSpeed;
            if (speed < 0 || speed > 31)
            {
                speed = 31;
            }
            // Maps SystemParameters.KeyboardSpeed 0..31 to an interval from 400 ms down to 33 ms,
            // using integer arithmetic. Anything outside that range counts as 31, which gives 33.
            // Example: 15 gives (16 × 367) / 31 + 33 = 189 + 33 = 222.
            return ((31 - speed) * 367) / 31 + 33;
        }

        /// <summary>
        /// Takes keyboard focus on a left press unless focus is already inside. A press that was
        /// already handled stays handled even if Focus fails.
        /// </summary>
        private static void MouseLeftButtonDown_Handler(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var slider = (RangeSlider)sender;

            if (slider.IsKeyboardFocusWithin)
            {
                return;
            }
            e.Handled = slider.Focus() || e.Handled;
        }

        private static void DragStarted_Handler(object sender, DragStartedEventArgs e)
        {
            (sender as RangeSlider).OnThumbDragStarted(e);
        }

        private static void DragDelta_Handler(object sender, DragDeltaEventArgs e)
        {
            (sender as RangeSlider).OnThumbDragDelta(e);
        }

        private static void DragCompleted_Handler(object sender, DragCompletedEventArgs e)
        {
            (sender as RangeSlider).OnThumbDragCompleted(e);
        }

        #endregion Constructors

        #region Methods

        /// <summary>Called to update control's visual state when its template is applied.</summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Any template part may be missing. The reference is then stored as null, and every
            // use checks for that.
            SetSelectionRangeElement(GetTemplateChild(RangeSlider.SelectionRangeTemplateName) as FrameworkElement);
            SetMinTrack(GetTemplateChild(RangeSlider.MinTrackTemplateName) as Track);
            SetMaxTrack(GetTemplateChild(RangeSlider.MaxTrackTemplateName) as Track);
            _middleTrack = GetTemplateChild(RangeSlider.MiddleTrackTemplateName) as Track;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size arrangeSize = base.ArrangeOverride(finalSize);
            // The selection element depends on the rendered track and thumb sizes, which are only
            // current after arranging.
            UpdateSelectionRange();
            return arrangeSize;
        }

        /// <summary>
        /// Centres the auto tooltip on the thumb, above or to the left for TopLeft and below or to
        /// the right for BottomRight, depending on Orientation. Example: a horizontal TopLeft
        /// slider with a thumb 10 wide and a tooltip 40 wide gives offset (−15, −height). Any other
        /// placement yields no positions.
        /// </summary>
        private CustomPopupPlacement[] GetCustomPopupPlacement(Size popupSize, Size targetSize, Point offset)
        {
            switch (AutoToolTipPlacement)
            {
                case AutoToolTipPlacement.TopLeft:
                    {
                        if (Orientation != Orientation.Horizontal)
                        {
                            return new[] { new CustomPopupPlacement(new Point(-popupSize.Width, ((targetSize.Height - popupSize.Height) * 0.5)), PopupPrimaryAxis.Vertical) };
                        }
                        return new[] { new CustomPopupPlacement(new Point(((targetSize.Width - popupSize.Width) * 0.5), -popupSize.Height), PopupPrimaryAxis.Horizontal) };
                    }
                case AutoToolTipPlacement.BottomRight:
                    {
                        if (Orientation != Orientation.Horizontal)
                        {
                            return new[] { new CustomPopupPlacement(new Point(targetSize.Width, ((targetSize.Height - popupSize.Height) * 0.5)), PopupPrimaryAxis.Vertical) };
                        }
                        return new[] { new CustomPopupPlacement(new Point(((targetSize.Width - popupSize.Width) * 0.5), targetSize.Height), PopupPrimaryAxis.Horizontal) };
                    }
            }
            return new CustomPopupPlacement[0];
        }

        /// <summary>
        /// Keeps SelectionEnd within SelectionStart..Maximum, and the lower limit is checked first.
        /// </summary>
        private static object CoerceSelectionEnd(DependencyObject o, object value)
        {
            var slider = (RangeSlider)o;
            double val = (double)value;
            double selectionStart = slider.SelectionStart;
            double max = slider.Maximum;
            if (val < selectionStart)
            {
                return selectionStart;
            }

            if (val > max)
            {
                return max;
            }
            return value;
        }

        /// <summary>
        /// Keeps SelectionStart within Minimum..Maximum without looking at SelectionEnd.
        /// OnSelectionStartChanged re-coerces SelectionEnd instead.
        /// </summary>
        private static object CoerceSelectionStart(DependencyObject o, object value)
        {
            var slider = (RangeSlider)o;
            double val = (double)value;
            double min = slider.Minimum;
            double max = slider.Maximum;
            if (val < min)
            {
                return min;
            }

            if (val > max)
            {
                return max;
            }
            return value;
        }

        private string GetToolTipText(bool isMaxThumb)
        {
            // NumberFormatInfo.CurrentInfo may be read-only, so a clone is changed instead. The
            // "F" format without a precision uses NumberDecimalDigits. Example:
            // AutoToolTipPrecision 2 and MinValue 3.14159 give "3.14", with the current culture's
            // decimal separator.
            NumberFormatInfo currentInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            currentInfo.NumberDecimalDigits = AutoToolTipPrecision;
            if (!isMaxThumb)
            {
                return MinValue.ToString("F", currentInfo);
            }
            else
            {
                return MaxValue.ToString("F", currentInfo);
            }
        }

        private static void InitializeCommands()
        {
            _increaseLarge = new RoutedCommand("IncreaseLarge", typeof(RangeSlider));
            _decreaseLarge = new RoutedCommand("DecreaseLarge", typeof(RangeSlider));
            _increaseSmall = new RoutedCommand("IncreaseSmall", typeof(RangeSlider));
            _decreaseSmall = new RoutedCommand("DecreaseSmall", typeof(RangeSlider));
            _minimizeValue = new RoutedCommand("MinimizeValue", typeof(RangeSlider));
            _maximizeValue = new RoutedCommand("MaximizeValue", typeof(RangeSlider));
            // Each KeyGesture2 pairs a key with its opposite, and the opposite key fires the
            // command instead when IsReversed holds.
            CommandHelpers.RegisterCommandHandler(typeof(RangeSlider), _increaseLarge, IncreaseLarge_Executed, new KeyGesture2(Key.PageUp, Key.PageDown, false));
            CommandHelpers.RegisterCommandHandler(typeof(RangeSlider), _decreaseLarge, DecreaseLarge_Executed, new KeyGesture2(Key.PageDown, Key.PageUp, false));
            CommandHelpers.RegisterCommandHandler(typeof(RangeSlider), _increaseSmall, IncreaseSmall_Executed, new KeyGesture2(Key.Up, Key.Down, false), new KeyGesture2(Key.Right, Key.Left, true));
            CommandHelpers.RegisterCommandHandler(typeof(RangeSlider), _decreaseSmall, DecreaseSmall_Executed, new KeyGesture2(Key.Down, Key.Up, false), new KeyGesture2(Key.Left, Key.Right, true));
            CommandHelpers.RegisterCommandHandler(typeof(RangeSlider), _minimizeValue, MinimizeValue_Executed, Key.Home);
            CommandHelpers.RegisterCommandHandler(typeof(RangeSlider), _maximizeValue, MaximizeValue_Executed, Key.End);
        }

        private static bool IsValidAutoToolTipPlacement(object value)
        {
            var placement = (AutoToolTipPlacement)value;
            // Rejects integer values outside the named members of the enum.
            return placement == AutoToolTipPlacement.BottomRight || placement == AutoToolTipPlacement.TopLeft || placement == AutoToolTipPlacement.None;
        }

        private static bool IsValidAutoToolTipPrecision(object value)
        {
            // A negative precision makes setting the property throw.
            return (int)value >= 0;
        }

        private static bool IsValidDouble(object value)
        {
            double d = (double)value;
            return !(double.IsNaN(d) || double.IsInfinity(d));
        }

        private static bool IsValidTickPlacement(object value)
        {
            var placement = (TickPlacement)value;
            return placement == TickPlacement.BottomRight || placement == TickPlacement.Both || placement == TickPlacement.None || placement == TickPlacement.TopLeft;
        }

        /// <summary>
        /// Moves one thumb by increment. A positive increment moves the max thumb, so IncreaseLarge
        /// and IncreaseSmall move MaxValue. A negative increment moves the min thumb, so
        /// DecreaseLarge and DecreaseSmall move MinValue. Zero does nothing.
        /// </summary>
        private void IncreaseSelectionRange(double increment)
        {
            if (increment == 0) { return; }

            double thumbValue, finalValue;
            bool isMaxThumb = increment > 0;
            thumbValue = isMaxThumb ? MaxValue : MinValue;
            // The target is clamped to Minimum..Maximum before it is snapped.
            finalValue = CoerceValueToLegalValue(Math.Max(Minimum, Math.Min(Maximum, thumbValue + increment)));

            // With snapping on, a step shorter than half the tick spacing is pulled back onto the
            // tick it started from, and the thumb would never move. Unless the thumb already sits
            // at its own end of the range, it is pushed to the next tick in the direction of
            // travel instead.
            if (finalValue == thumbValue)
            {
                if (!(isMaxThumb && thumbValue == Maximum) && !(!isMaxThumb && thumbValue == Minimum))
                {
                    double t;
                    DoubleCollection ticks = Ticks;
                    if (ticks != null && ticks.Count > 0)
                    {
                        // Keeps the nearest tick beyond the current value in the direction of
                        // travel. The first such tick is taken while finalValue still equals
                        // thumbValue, and later ones only if they are closer, so the order of
                        // Ticks does not matter.
                        for (int i = 0; i < ticks.Count; i++)
                        {
                            t = ticks[i];
                            if ((isMaxThumb && ((t.GreaterThan(thumbValue) && (t.LessThan(finalValue) || finalValue == thumbValue))))
                                || (!isMaxThumb && ((t.LessThan(thumbValue) && (t.GreaterThan(finalValue) || finalValue == thumbValue)))))
                            {
                                finalValue = t;
                            }
                        }
                    }
                    else if (TickFrequency.GreaterThan(0))
                    {
                        // Without Ticks, the current value is rounded to its nearest TickFrequency
                        // step and moved one step on. Example: Minimum 0, TickFrequency 2,
                        // MaxValue 4 and SmallChange 0.5 give 4.5, which snaps back to 4, so step
                        // index 2 becomes 3 and MaxValue becomes 6.
                        double frequencyCount = Math.Round(((thumbValue - Minimum) / TickFrequency));
                        finalValue = Minimum + ((!isMaxThumb ? frequencyCount - 1 : frequencyCount + 1) * TickFrequency);
                    }
                }
            }

            // Nothing moved, so the property is left untouched.
            if (finalValue == thumbValue)
            {
                return;
            }

            if (isMaxThumb)
            {
                MaxValue = finalValue;
            }
            else
            {
                MinValue = finalValue;
            }
        }

        private static void DecreaseLarge_Executed(object target, ExecutedRoutedEventArgs e)
        {
            // Command targets that are not a RangeSlider are ignored.
            RangeSlider r = target as RangeSlider;
            if (r != null)
            {
                r.OnDecreaseLarge();
            }
        }

        /// <summary>Decreases the larges change.</summary>
        protected virtual void OnDecreaseLarge()
        {
            IncreaseSelectionRange(-LargeChange);
        }

        private static void DecreaseSmall_Executed(object target, ExecutedRoutedEventArgs e)
        {
            RangeSlider r = target as RangeSlider;
            if (r != null)
            {
                r.OnDecreaseSmall();
            }
        }

        /// <summary>Decreases the smallest change.</summary>
        protected virtual void OnDecreaseSmall()
        {
            IncreaseSelectionRange(-SmallChange);
        }

        private static void IncreaseLarge_Executed(object target, ExecutedRoutedEventArgs e)
        {
            RangeSlider r = target as RangeSlider;
            if (r != null)
            {
                r.OnIncreaseLarge();
            }
        }

        /// <summary>Increases the larges change.</summary>
        protected virtual void OnIncreaseLarge()
        {
            IncreaseSelectionRange(LargeChange);
        }

        private static void IncreaseSmall_Executed(object target, ExecutedRoutedEventArgs e)
        {
            RangeSlider r = target as RangeSlider;
            if (r != null)
            {
                r.OnIncreaseSmall();
            }
        }

        /// <summary>Increases the smallest change.</summary>
        protected virtual void OnIncreaseSmall()
        {
            IncreaseSelectionRange(SmallChange);
        }

        private static void MaximizeValue_Executed(object target, ExecutedRoutedEventArgs e)
        {
            RangeSlider r = target as RangeSlider;
            if (r != null)
            {
                r.OnMaximizeValue();
            }
        }

        /// <summary>Maximizes the value.</summary>
        protected virtual void OnMaximizeValue()
        {
            // Sets MaxValue straight to Maximum, with no snapping.
            MaxValue = Maximum;
        }

        /// <summary>Called when the <see cref="F:Microsoft.Windows.Controls.DoubleRange.Maximum"/> property changes.</summary>
        /// <param name="oldMaximum">Old value of the <see cref="F:Microsoft.Windows.Controls.DoubleRange.Maximum"/> property.</param>
        /// <param name="newMaximum">New value of the <see cref="F:Microsoft.Windows.Controls.DoubleRange.Maximum"/> property.</param>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            // Start is re-coerced first, so End is then checked against the updated Start as well
            // as the new Maximum.
            CoerceValue(SelectionStartProperty);
            CoerceValue(SelectionEndProperty);
        }

        private static void MinimizeValue_Executed(object target, ExecutedRoutedEventArgs e)
        {
            RangeSlider r = target as RangeSlider;
            if (r != null)
            {
                r.OnMinimizeValue();
            }
        }

        /// <summary>Mimimizes the value.</summary>
        protected virtual void OnMinimizeValue()
        {
            // Sets MinValue straight to Minimum, with no snapping.
            MinValue = Minimum;
        }

        /// <summary>Called when the <see cref="F:Microsoft.Windows.Controls.DoubleRange.Minimum"/> property changes.</summary>
        /// <param name="oldMinimum">Old value of the <see cref="F:Microsoft.Windows.Controls.DoubleRange.Minimum"/> property.</param>
        /// <param name="newMinimum">New value of the <see cref="F:Microsoft.Windows.Controls.DoubleRange.Minimum"/> property.</param>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            // Only SelectionStart depends directly on Minimum. A change to it re-coerces
            // SelectionEnd through OnSelectionStartChanged.
            CoerceValue(SelectionStartProperty);
        }

        /// <summary>Called when the mouse left button is pressed.</summary>
        /// <param name="e">Event data for the <see cref="E:System.Windows.Controls.Control.PreviewMouseLeftButtonDown"/> event.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // With IsMoveToPointEnabled, a press jumps a thumb to the pointer. The min track is
            // tried first. The max track is used only when the min track or its thumb is missing.
            // A press over either thumb is left to that thumb. The press is marked handled even
            // if the point maps to infinity.
            if (IsMoveToPointEnabled && GetMinTrack() != null && GetMinTrack().Thumb != null && !GetMinTrack().Thumb.IsMouseOver && !(GetMaxTrack() != null && GetMaxTrack().Thumb != null && GetMaxTrack().Thumb.IsMouseOver))
            {
                double newValue = GetMinTrack().ValueFromPoint(e.MouseDevice.GetPosition(GetMinTrack()));
                if (!double.IsInfinity(newValue))
                {
                    ValidateAndSetLowerValue(newValue);
                }
                e.Handled = true;
            }
            else if (IsMoveToPointEnabled && GetMaxTrack() != null && GetMaxTrack().Thumb != null && !GetMaxTrack().Thumb.IsMouseOver && !(GetMinTrack() != null && GetMinTrack().Thumb != null && GetMinTrack().Thumb.IsMouseOver))
            {
                double newValue = GetMaxTrack().ValueFromPoint(e.MouseDevice.GetPosition(GetMaxTrack()));
                if (!double.IsInfinity(newValue))
                {
                    ValidateAndSetHigherValue(newValue);
                }
                e.Handled = true;
            }

            base.OnPreviewMouseLeftButtonDown(e);
        }

        private static void OnSelectionXChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((RangeSlider)o).UpdateSelectionRange();
        }

        private static void OnSelectionStartChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RangeSlider slider = ((RangeSlider)o);
            // SelectionEnd is re-coerced before the layout update, so it never lags behind a
            // raised SelectionStart.
            slider.CoerceValue(SelectionEndProperty);
            slider.UpdateSelectionRange();
        }

        /// <summary>Occurs when dragging of a <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> or <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxTrack"/> thumb has completed.</summary>
        /// <param name="e">Event data for the <see cref="E:System.Windows.Controls.Primitives.Thumb.DragCompleted"/> event.</param>
        protected virtual void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Closes the auto tooltip and restores the tooltip saved at drag start. It does
            // nothing while AutoToolTipPlacement is None, as OnThumbDragStarted then saved
            // nothing.
            var thumb = e.OriginalSource as Thumb;
            if (thumb == null || AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }
            if (_autoToolTip != null)
            {
                _autoToolTip.IsOpen = false;
            }
            thumb.ToolTip = _currentToolTip;
        }

        /// <summary>Occurs one or more times as the mouse changes position when the thumb has logical focus and mouse capture.</summary>
        /// <param name="e">Event data for the <see cref="E:System.Windows.Controls.Primitives.Thumb.DragDelta"/> event.</param>
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "RangeSlider.OnThumbDragDelta(DragDeltaEventArgs): Consistent method design.")]
        protected virtual void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            var thumb = e.OriginalSource as Thumb;
            bool isMaxValue = false;
            // We are checking which thumb raised the event and adding its drag delta to the Min and Max thumbs accordingly.
            if (GetMinTrack() != null && thumb == GetMinTrack().Thumb)
            {
                // Drag deltas arrive in pixels. ValueFromDistance turns them into value units,
                // which are added to the current value so the thumb follows the pointer from where
                // it is. An infinite result is dropped and the value is left as it was.
                double newValue = MinValue + GetMinTrack().ValueFromDistance(e.HorizontalChange, e.VerticalChange);
                if (!double.IsInfinity(newValue))
                {
                    ValidateAndSetLowerValue(newValue);
                }
            }
            else if (GetMaxTrack() != null && thumb == GetMaxTrack().Thumb)
            {
                double newValue = MaxValue + GetMaxTrack().ValueFromDistance(e.HorizontalChange, e.VerticalChange);
                if (!double.IsInfinity(newValue))
                {
                    ValidateAndSetHigherValue(newValue);
                }
                isMaxValue = true;
            }
            else if (_middleTrack != null && thumb == _middleTrack.Thumb)
            {
                // The middle thumb moves the band centre, and both ends follow it.
                double newValue = ((MinValue + MaxValue) * 0.5) + _middleTrack.ValueFromDistance(e.HorizontalChange, e.VerticalChange);
                if (!double.IsInfinity(newValue))
                {
                    ValidateAndSetMiddleValue(newValue);
                }
                isMaxValue = true;
            }

            // Values are updated before this check, so dragging still works with the auto tooltip
            // off.
            if (thumb == null || AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }
            if (_autoToolTip == null)
            {
                _autoToolTip = new ToolTip();
            }
            _autoToolTip.Content = GetToolTipText(isMaxValue);
            if (thumb.ToolTip != _autoToolTip)
            {
                thumb.ToolTip = _autoToolTip;
            }
            if (!_autoToolTip.IsOpen)
            {
                _autoToolTip.IsOpen = true;
            }
            PopupExtensions.Reposition((Popup)_autoToolTip.Parent);
        }

        /// <summary>Occurs when dragging of a <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> or <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxTrack"/> thumb begins.</summary>
        /// <param name="e">Event data for the <see cref="E:System.Windows.Controls.Primitives.Thumb.DragStarted"/> event.</param>
        protected virtual void OnThumbDragStarted(DragStartedEventArgs e)
        {
            var thumb = e.OriginalSource as Thumb;
            if (thumb == null || AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }
            // The thumb's own tooltip is kept here and given back in OnThumbDragCompleted.
            _currentToolTip = thumb.ToolTip;
            if (_autoToolTip == null)
            {
                // One auto tooltip serves every thumb. Its custom placement reads
                // AutoToolTipPlacement and Orientation each time it is positioned.
                _autoToolTip = new ToolTip();
                _autoToolTip.Placement = PlacementMode.Custom;
                _autoToolTip.CustomPopupPlacementCallback = GetCustomPopupPlacement;
            }
            thumb.ToolTip = _autoToolTip;
            bool isMaxValue = ((GetMaxTrack() != null) && (thumb == GetMaxTrack().Thumb));
            _autoToolTip.PlacementTarget = thumb;
            _autoToolTip.Content = GetToolTipText(isMaxValue);
            _autoToolTip.IsOpen = true;
            // The cast relies on the opened ToolTip being hosted in a Popup.
            PopupExtensions.Reposition((Popup)_autoToolTip.Parent);
        }

        /// <summary>Called when the minimum value is changed.</summary>
        /// <param name="oldValue">Old value of <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MinValue"/> property.</param>
        /// <param name="newValue">New value of <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MinValue"/> property.</param>
        protected override void OnMinValueChanged(double oldValue, double newValue)
        {
            base.OnMinValueChanged(oldValue, newValue);
            UpdateSelectionRange();
        }

        /// <summary>Called when the maximum value is changed.</summary>
        /// <param name="oldValue">Old value of <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MaxValue"/> property.</param>
        /// <param name="newValue">New value of <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MaxValue"/> property.</param>
        protected override void OnMaxValueChanged(double oldValue, double newValue)
        {
            base.OnMaxValueChanged(oldValue, newValue);
            UpdateSelectionRange();
        }

        /// <summary>
        /// Returns the value unchanged unless IsSnapToTickEnabled is set. When snapping, the value
        /// goes to the nearer of the closest legal positions below and above it. Minimum and
        /// Maximum serve as those positions when no tick lies between. A value at or past the
        /// midpoint goes up.
        /// </summary>
        private double CoerceValueToLegalValue(double value)
        {
            if (IsSnapToTickEnabled)
            {
                double tickValue;
                double lowerTickIndex = Minimum;
                double higherTickIndex = Maximum;
                DoubleCollection ticks = Ticks;
                // Explicit Ticks take precedence over TickFrequency, and a value already close to
                // a tick is kept as is. Example: Ticks {0, 2, 5, 10} on 0..10 and value 3.4 give
                // bounds 2 and 5 with midpoint 3.5, so the result is 2; 3.5 gives 5. A tick
                // outside Minimum..Maximum never becomes a bound, because it must beat Minimum or
                // Maximum to replace them.
                if (ticks != null && ticks.Count > 0)
                {
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        tickValue = ticks[i];
                        if (tickValue.AreClose(value))
                        {
                            return value;
                        }
                        if (tickValue.LessThan(value) && tickValue.GreaterThan(lowerTickIndex))
                        {
                            lowerTickIndex = tickValue;
                        }
                        else if (tickValue.GreaterThan(value) && tickValue.LessThan(higherTickIndex))
                        {
                            higherTickIndex = tickValue;
                        }
                    }
                }
                else if (TickFrequency.GreaterThan(0))
                {
                    // With no Ticks, the lower bound is Minimum plus the nearest whole number of
                    // TickFrequency steps, and Math.Round rounds halves to even. The upper bound
                    // is one step further on, capped at Maximum. Example: Minimum 0, TickFrequency
                    // 2 and value 3.4 give 1.7, which rounds to 2, so the bounds are 4 and 6 and
                    // the result is 4. When TickFrequency is not positive, the bounds stay Minimum
                    // and Maximum and the value goes to the nearer end.
                    lowerTickIndex = Minimum + (Math.Round((value - Minimum) / TickFrequency) * TickFrequency);
                    higherTickIndex = Math.Min(Maximum, lowerTickIndex + TickFrequency);
                }
                value = value.GreaterThanOrClose((lowerTickIndex + higherTickIndex) * 0.5) ? higherTickIndex : lowerTickIndex;
            }
            return value;
        }
        /// <summary>Gets the thumb center position from the specified track.</summary>
        /// <param name="s">The thumb center position.</param>
        /// <returns>The center position of the track's thumb.</returns>
        public static double GetThumbCenter(Track s)
        {
            // Gives the thumb centre in track units. It is half a thumb from the start, plus the
            // value's share of the distance the centre can travel, which is the range less one
            // thumb. Example: Minimum 0, Maximum 10, thumb 2 and Value 5 give 1 + 5 × 8 / 10 = 5;
            // Value 0 gives 1 and Value 10 gives 9.
            double thumbLength = RangeSlider.GetThumbLength(s);
            double trackLength = s.Maximum - s.Minimum;
            return thumbLength / 2 + s.Minimum + (s.Value - s.Minimum) * (trackLength - thumbLength) / trackLength;
        }

        /// <summary>Sets the thumb center position of the track.</summary>
        /// <param name="s">The size of the track's thumb.</param>
        /// <param name="thumbCenter">The position.</param>
        public static void SetThumbCenter(Track s, double thumbCenter)
        {
            // Inverse of GetThumbCenter. A centre within half a thumb of either end pins Value to
            // that end. A thumb as long as the track pins it to Minimum, which also keeps the last
            // division off zero. Example: Minimum 0, Maximum 10, thumb 2 and centre 5 give 10 × (5
            // − 1) / 8 = 5.
            double thumbLength = RangeSlider.GetThumbLength(s);
            double trackLength = s.Maximum - s.Minimum;
            if (thumbCenter >= s.Maximum - thumbLength / 2)
            {
                s.Value = s.Maximum;
                return;
            }
            if (thumbCenter <= s.Minimum + thumbLength / 2)
            {
                s.Value = s.Minimum;
                return;
            }
            if (thumbLength >= trackLength)
            {
                s.Value = s.Minimum;
                return;
            }
            s.Value = s.Minimum + trackLength * (((thumbCenter - s.Minimum) - (thumbLength / 2)) / (trackLength - thumbLength));
        }

        /// <summary>Gets the thumb size from the specified track.</summary>
        /// <param name="s">The track.</param>
        /// <returns></returns>
        public static double GetThumbLength(Track s)
        {
            // Gives the thumb length in track units as range × viewport / (range + viewport).
            // Example: range 10 and ViewportSize 10 give 5; ViewportSize 0 gives 0.
            double trackLength = (s.Maximum - s.Minimum);
            return ((trackLength * s.ViewportSize) / (trackLength + s.ViewportSize));
        }

        /// <summary>Sets the thumb size of the track's thumb.</summary>
        /// <param name="s">The track.</param>
        /// <param name="thumbLength">The thumb size.</param>
        public static void SetThumbLength(Track s, double thumbLength)
        {
            // Inverse of GetThumbLength: viewport = range × length / (range − length). Example:
            // range 10 and length 5 give viewport 10. A negative length gives viewport 0, and a
            // length that reaches the whole range gives double.MaxValue.
            double trackLength = (s.Maximum - s.Minimum);
            if (thumbLength < 0)
            {
                s.ViewportSize = 0;
            }
            else if (thumbLength < trackLength)
            {
                s.ViewportSize = (trackLength * thumbLength) / (trackLength - thumbLength);
            }
            else
            {
                s.ViewportSize = double.MaxValue;
            }
        }

        /// <summary>
        /// Positions the selection element from rendered sizes, which is why ArrangeOverride also
        /// calls it. The element is left alone while SelectionEnd is below SelectionStart.
        /// </summary>
        private void UpdateSelectionRange()
        {
            Size minThumbSize = new Size(0, 0);

            // Update sizes and offsets of the control's children, so that they reflect current property values.
            if (GetMinTrack() != null && !SelectionEnd.LessThan(SelectionStart))
            {
                Size minTrackRenderSize = GetMinTrack().RenderSize;
                minThumbSize = (GetMinTrack().Thumb != null) ? GetMinTrack().Thumb.RenderSize : new Size(0, 0);
                double rangeLength = Maximum - Minimum;

                FrameworkElement selectionRange = GetSelectionRangeElement();
                if (selectionRange != null)
                {
                    if (Orientation == Orientation.Horizontal)
                    {
                        // Pixels per value unit use the track width less one thumb, because thumb
                        // centres travel from half a thumb in to half a thumb from the far end.
                        // The result is 0 when the range is empty or the thumb fills the track,
                        // which avoids dividing by zero. Example: track 210, thumb 10 and range
                        // 0..10 give 20 per unit; SelectionStart 2 and SelectionEnd 5 then give
                        // width 60 at left 5 + 2 × 20 = 45.
                        double oneRangeLengthHorizontal = (rangeLength.AreClose(0) || minTrackRenderSize.Width.AreClose(minThumbSize.Width)) ? 0 : Math.Max(0, (minTrackRenderSize.Width - minThumbSize.Width) / rangeLength);
                        selectionRange.Width = (SelectionEnd - SelectionStart) * oneRangeLengthHorizontal;
                        if (IsDirectionReversed)
                        {
                            Canvas.SetLeft(selectionRange, minThumbSize.Width * 0.5 + Math.Max(Maximum - SelectionEnd, 0) * oneRangeLengthHorizontal);
                        }
                        else
                        {
                            Canvas.SetLeft(selectionRange, minThumbSize.Width * 0.5 + Math.Max(this.SelectionStart - this.Minimum, 0) * oneRangeLengthHorizontal);
                        }
                    }
                    else
                    {
                        double oneRangeLengthVertical = (rangeLength.AreClose(0) || minTrackRenderSize.Height.AreClose(minThumbSize.Height)) ? 0 : Math.Max(0, (minTrackRenderSize.Height - minThumbSize.Height) / rangeLength);
                        selectionRange.Height = (SelectionEnd - SelectionStart) * oneRangeLengthVertical;
                        if (IsDirectionReversed)
                        {
                            Canvas.SetTop(selectionRange, minThumbSize.Height * 0.5 + Math.Max(this.SelectionStart - this.Minimum, 0) * oneRangeLengthVertical);
                        }
                        else
                        {
                            Canvas.SetTop(selectionRange, minThumbSize.Height * 0.5 + Math.Max(Maximum - SelectionEnd, 0) * oneRangeLengthVertical);
                        }
                    }
                }
            }

            // The middle track is set up so its own range is exactly the room the selected band
            // can slide. Its viewport is the band width, its value the band centre, and its ends
            // lie as far from the centre as the thumbs lie from Minimum and Maximum. Example:
            // Minimum 0, Maximum 10, MinValue 2, MaxValue 6 give viewport 4, value 4 and a track
            // range of 2 to 8; moving the centre to 2 brings MinValue to 0.
            if (_middleTrack != null)
            {
                double center = (MaxValue + MinValue) * 0.5;
                _middleTrack.ViewportSize = MaxValue - MinValue;
                _middleTrack.Value = center;
                _middleTrack.Minimum = center - (MinValue - Minimum);
                _middleTrack.Maximum = center + (Maximum - MaxValue);
            }

            if (GetMaxTrack() == null || SelectionEnd.LessThan(SelectionStart))
            {
                return;
            }

            // Same layout, measured from the max track. Both passes write to the one selection
            // element, and this one runs last.
            Size maxTrackRenderSize = GetMaxTrack().RenderSize;
            minThumbSize = (GetMaxTrack().Thumb != null) ? GetMaxTrack().Thumb.RenderSize : new Size(0, 0);
            FrameworkElement maxSelectionRange = GetSelectionRangeElement();
            if (maxSelectionRange == null)
            {
                return;
            }

            double length = Maximum - Minimum;
            if (Orientation == Orientation.Horizontal)
            {
                double oneRangeLengthHorizontal = (length.AreClose(0) || maxTrackRenderSize.Width.AreClose(minThumbSize.Width)) ? 0 : Math.Max(0, (maxTrackRenderSize.Width - minThumbSize.Width) / length);
                maxSelectionRange.Width = (SelectionEnd - SelectionStart) * oneRangeLengthHorizontal;
                if (IsDirectionReversed)
                {
                    Canvas.SetLeft(maxSelectionRange, minThumbSize.Width * 0.5 + Math.Max(Maximum - SelectionEnd, 0) * oneRangeLengthHorizontal);
                }
                else
                {
                    Canvas.SetLeft(maxSelectionRange, (minThumbSize.Width * 0.5) + (Math.Max(this.SelectionStart - this.Minimum, 0) * oneRangeLengthHorizontal));
                }
            }
            else
            {
                double oneRangeLengthVertical = (length.AreClose(0) || maxTrackRenderSize.Height.AreClose(minThumbSize.Height)) ? 0 : Math.Max(0, (maxTrackRenderSize.Height - minThumbSize.Height) / length);
                maxSelectionRange.Height = (SelectionEnd - SelectionStart) * oneRangeLengthVertical;
                if (IsDirectionReversed)
                {
                    Canvas.SetTop(maxSelectionRange, minThumbSize.Height * 0.5 + Math.Max(SelectionStart - Minimum, 0) * oneRangeLengthVertical);
                }
                else
                {
                    Canvas.SetTop(maxSelectionRange, minThumbSize.Height * 0.5 + Math.Max(Maximum - SelectionEnd, 0) * oneRangeLengthVertical);
                }
            }
        }

        private void ValidateAndSetLowerValue(double newLowerValue)
        {
            // Snaps first and compares with the current value before clamping, so a drag that
            // snaps back to the same tick sets nothing. Example: with ticks every 2, dragging
            // MinValue from 4 to 4.6 snaps to 4 and is ignored.
            double coercedValue = CoerceValueToLegalValue(newLowerValue);
            if (coercedValue == MinValue)
            {
                return;
            }

            MinValue = Math.Max(Minimum, Math.Min(Maximum, coercedValue));
        }

        private void ValidateAndSetHigherValue(double newHigherValue)
        {
            double coercedValue = CoerceValueToLegalValue(newHigherValue);
            if (coercedValue == MaxValue)
            {
                return;
            }

            MaxValue = Math.Max(Minimum, Math.Min(Maximum, coercedValue));
        }

        /// <summary>
        /// Moves both ends around a new centre and keeps the current width. Each end is snapped on
        /// its own. If the lower end would fall below Minimum or the upper end past Maximum, that
        /// end is pinned and the other is placed exactly one width away, unsnapped. Example:
        /// Minimum 0, Maximum 10, MinValue 2, MaxValue 6 and a new centre of 1 give a lower end of
        /// −1, so MinValue becomes 0 and MaxValue 4.
        /// </summary>
        private void ValidateAndSetMiddleValue(double value)
        {
            double distance = MaxValue - MinValue;
            double minValue = CoerceValueToLegalValue(value - (distance * 0.5));
            double maxValue = CoerceValueToLegalValue(value + (distance * 0.5));
            if (minValue < Minimum)
            {
                MinValue = Minimum;
                MaxValue = MinValue + distance;
                return;
            }
            if (maxValue > Maximum)
            {
                MaxValue = Maximum;
                MinValue = MaxValue - distance;
                return;
            }

            MinValue = Math.Max(Minimum, Math.Min(Maximum, minValue));
            MaxValue = Math.Max(Minimum, Math.Min(Maximum, maxValue));
        }
        #endregion Methods

        #region Properties
        /// <summary>Gets or sets a value indicating the position of the <see cref="T:System.Windows.Controls.ToolTip"/> that displays the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb while the slider is dragged.</summary>
        /// <returns>A <see cref="T:Microsoft.Windows.Controls.AutoToolTipPlacement"/> constant that indicates whether to display the <see cref="T:System.Windows.Controls.ToolTip"/> and where to display it. The default is <see cref="F:Microsoft.Windows.Controls.AutoToolTipPlacement.None"/>.</returns>
        [BindableAttribute(true)]
        [CategoryAttribute("Behavior")]
        public AutoToolTipPlacement AutoToolTipPlacement
        {
            get
            {
                return (AutoToolTipPlacement)GetValue(AutoToolTipPlacementProperty);
            }
            set
            {
                SetValue(AutoToolTipPlacementProperty, value);
            }
        }

        /// <summary>Gets or sets the number of decimal places to display in the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb.</summary>
        /// <returns>The number of decimal places to display in the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb. The default is 0.</returns>
        [CategoryAttribute("Appearance")]
        [BindableAttribute(true)]
        public int AutoToolTipPrecision
        {
            get
            {
                return (int)GetValue(AutoToolTipPrecisionProperty);
            }
            set
            {
                this.SetValue(AutoToolTipPrecisionProperty, value);
            }
        }

        /// <summary>Gets the command bound to the action that decreases the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MinValue"/> property by the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.LargeChange"/> value.</summary>
        public static RoutedCommand DecreaseLarge
        {
            get
            {
                return RangeSlider._decreaseLarge;
            }
        }

        /// <summary>Gets the command bound to the action that decreases the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MinValue"/> property by the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.SmallChange"/> value.</summary>
        public static RoutedCommand DecreaseSmall
        {
            get
            {
                return RangeSlider._decreaseSmall;
            }
        }

        /// <summary>Gets or sets the amount of time, in milliseconds, that the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb is pressed before it starts repeatedly decreasing or increasing the value.</summary>
        /// <returns>The amount of time, in milliseconds, to wait or the value of the <see cref="P:System.Windows.SystemParameters.KeyboardDelay"/> property if the property has a positive value and does not exceed 3 seconds. The value of the <see cref="P:System.Windows.SystemParameters.KeyboardDelay"/> property is defined as 0 to 3, with lower numbers using shorter wait times. Because these times vary, the value of the <see cref="P:System.Windows.SystemParameters.KeyboardDelay"/> property is multiplied by 250 if the property has a cursory value between 0 and 3. If the <see cref="P:System.Windows.SystemParameters.KeyboardDelay"/> property has a value greater than 3, the Delay time is 250.</returns>
        [CategoryAttribute("Behavior")]
        [BindableAttribute(true)]
        public int Delay
        {
            get
            {
                return (int)GetValue(DelayProperty);
            }
            set
            {
                SetValue(DelayProperty, value);
            }
        }

        /// <summary>Gets the command bound to the action that increases the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MaxValue"/> property by the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.LargeChange"/>.</summary>
        public static RoutedCommand IncreaseLarge
        {
            get
            {
                return RangeSlider._increaseLarge;
            }
        }

        /// <summary>Gets the command bound to the action that increases the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.MaxValue"/> by the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.SmallChange"/> value.</summary>
        public static RoutedCommand IncreaseSmall
        {
            get
            {
                return RangeSlider._increaseSmall;
            }
        }

        /// <summary>Gets or sets the amount of time, in milliseconds, between repeated decrease or increase value actions if one of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/>  thumbs is pressed.</summary>
        /// <returns>The amount of time, in milliseconds, to wait or the value of the <see cref="P:System.Windows.SystemParameters.KeyboardSpeed"/> property if the property has a positive value and does not exceed 31 seconds. The value of the <see cref="P:System.Windows.SystemParameters.KeyboardSpeed"/> property is defined as 0-31, with lower numbers using shorter wait times. Because these times vary, the value of the <see cref="P:System.Windows.SystemParameters.KeyboardSpeed"/> is scaled between 33 and 400 if the property has a cursory value between 0 and 31. If the <see cref="P:System.Windows.SystemParameters.KeyboardSpeed"/> property has a value greater than 31, the Interval time is 33.</returns>
        [CategoryAttribute("Behavior")]
        [BindableAttribute(true)]
        public int Interval
        {
            get
            {
                return (int)GetValue(IntervalProperty);
            }
            set
            {
                SetValue(IntervalProperty, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinValue"/> and <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxValue"/> properties is increased from left to right or right to left when you use the keyboard.</summary>
        /// <returns> true if the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinValue"/> and <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxValue"/> properties increases from right to left or bottom to top on the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> property and from left to right or top to bottom on the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxTrack"/>; otherwise, false. The default is false.</returns>
        [BindableAttribute(true)]
        [CategoryAttribute("Appearance")]
        public bool IsDirectionReversed
        {
            get
            {
                return (bool)GetValue(IsDirectionReversedProperty);
            }
            set
            {
                SetValue(IsDirectionReversedProperty, value);
            }
        }

        /// <summary><para>Gets or sets a value indicating whether a mouse click for the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinValue"/> and <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxValue"/> properties is relative to themselves.</para></summary>
        /// <returns> true if the mouse click-move is relative to the current value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinValue"/> and <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxValue"/> properties; otherwise, false. The default is false.</returns>
        [BindableAttribute(true)]
        [CategoryAttribute("Behavior")]
        public bool IsMoveToPointEnabled
        {
            get
            {
                return (bool)GetValue(IsMoveToPointEnabledProperty);
            }
            set
            {
                SetValue(IsMoveToPointEnabledProperty, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb is visible.</summary>
        /// <returns>true if the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb is visible; otherwise, false. The default is false.</returns>
        [CategoryAttribute("Appearance")]
        [BindableAttribute(true)]
        public bool IsSelectionRangeEnabled
        {
            get
            {
                return (bool)GetValue(IsSelectionRangeEnabledProperty);
            }
            set
            {
                SetValue(IsSelectionRangeEnabledProperty, value);
            }
        }

        /// <summary>Gets or sets a value indicating whether the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb snaps to the value of ticks marks on the control.</summary>
        /// <returns>true if the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb snaps to the value of ticks marks on the control; otherwise, false. The default is false.</returns>
        [CategoryAttribute("Behavior")]
        [BindableAttribute(true)]
        public bool IsSnapToTickEnabled
        {
            get
            {
                return (bool)GetValue(IsSnapToTickEnabledProperty);
            }
            set
            {
                SetValue(IsSnapToTickEnabledProperty, value);
            }
        }

        /// <summary>Gets the command bound to the action that sets the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MaxTrack"/> thumb to the value of the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.Maximum"/> property.</summary>
        public static RoutedCommand MaximizeValue
        {
            get
            {
                return RangeSlider._maximizeValue;
            }
        }

        /// <summary>Gets the command bound to the action that sets the value of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinValue"/> thumb to the value of the <see cref="P:Microsoft.Windows.Controls.DoubleRangeBase.Minimum"/> property.</summary>
        public static RoutedCommand MinimizeValue
        {
            get
            {
                return RangeSlider._minimizeValue;
            }
        }

        /// <summary>Gets or sets a value indicating the horizontal or vertical orientation of the slider.</summary>
        /// <returns>The orientation of the slider. The default is <see cref="F:System.Windows.Controls.Orientation.Horizontal"/>.</returns>
        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        [CategoryAttribute("Appearance")]
        [BindableAttribute(true)]
        public double SelectionEnd
        {
            get
            {
                return (double)GetValue(SelectionEndProperty);
            }
            set
            {
                SetValue(SelectionEndProperty, value);
            }
        }

        internal FrameworkElement GetSelectionRangeElement()
        {
            return _selectionRange;
        }

        internal void SetSelectionRangeElement(FrameworkElement element)
        {
            _selectionRange = element;
        }

        /// <summary>Gets or sets the position of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb.</summary>
        /// <returns>The position of the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> thumb. The default is 0.</returns>
        [CategoryAttribute("Appearance")]
        [BindableAttribute(true)]
        public double SelectionStart
        {
            get
            {
                return (double)GetValue(SelectionStartProperty);
            }
            set
            {
                SetValue(SelectionStartProperty, value);
            }
        }

        /// <summary>Gets or sets the interval between tick marks.</summary>
        /// <returns>The interval between tick marks. The default is 1.</returns>
        [CategoryAttribute("Appearance")]
        [BindableAttribute(true)]
        public double TickFrequency
        {
            get
            {
                return (double)GetValue(TickFrequencyProperty);
            }
            set
            {
                SetValue(TickFrequencyProperty, value);
            }
        }

        /// <summary>Gets or sets a value indicating where to draw tick marks along the track using a <see cref="T:Microsoft.Windows.Controls.TickPlacement"/> constant.</summary>
        /// <returns>A <see cref="T:Microsoft.Windows.Controls.TickPlacement"/> constant indicating where to draw tick marks along the track. The default is <see cref="F:Microsoft.Windows.Controls.TickPlacement.None"/>.</returns>
        [BindableAttribute(true)]
        [CategoryAttribute("Appearance")]
        public TickPlacement TickPlacement
        {
            get
            {
                return (TickPlacement)GetValue(TickPlacementProperty);
            }
            set
            {
                SetValue(TickPlacementProperty, value);
            }
        }

        /// <summary>Gets or sets a collection of objects that specify the logical positions along the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> where ticks are drawn.</summary>
        /// <returns>An ordered collection of <see cref="T:System.Double"/> objects that specify the logical positions along the <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> where ticks are drawn. The logical positions given by these values are used to determine the corresponding relative unit value according to the following formula:  relative unit value = (logical tick position - <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> logical position) / logical length of track  For example, a tick position of 100 with a <see cref="P:Microsoft.Windows.Controls.RangeSlider.MinTrack"/> position of 25 and a logical length of 500 would map to a relative unit value of (100 - 25) / 500 or 0.15.</returns>
        [BindableAttribute(true)]
        [CategoryAttribute("Appearance")]
        public DoubleCollection Ticks
        {
            get
            {
                return (DoubleCollection)GetValue(TicksProperty);
            }
            set
            {
                SetValue(TicksProperty, value);
            }
        }

        /// <summary>Gets the track that contains the minimum thumb.</summary>
        /// <returns>The track that contains the minimum thumb.</returns>
        internal Track GetMinTrack()
        {
            return _minTrack;
        }

        internal void SetMinTrack(Track track)
        {
            _minTrack = track;
        }

        internal Track GetMaxTrack()
        {
            return _maxTrack;
        }

        internal void SetMaxTrack(Track track)
        {
            _maxTrack = track;
        }
        #endregion Properties

        private sealed partial class KeyGesture2 : InputGesture
        {
            private bool _isHorizontal;
            private Key _reverseKey;
            private Key _key;

            public KeyGesture2(Key key, Key reverseKey, bool isHorizontal)
            {
                _key = key;
                _reverseKey = reverseKey;
                _isHorizontal = isHorizontal;
            }

            /// <summary>
            /// Matches only when no modifier key is held. _key matches when IsReversed is false for
            /// the slider, and _reverseKey when it is true.
            /// </summary>
            public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
            {
                KeyEventArgs keyEventArgs = inputEventArgs as KeyEventArgs;
                RangeSlider slider = targetElement as RangeSlider;
                if (keyEventArgs != null && slider != null && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (_key == keyEventArgs.Key)
                    {
                        return !IsReversed(slider);
                    }
                    if (_reverseKey == keyEventArgs.Key)
                    {
                        return IsReversed(slider);
                    }
                }
                return false;
            }
        }
    }
}
