using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Calretec.Controls
{
    [TemplatePart(Name = "PART_Track", Type = typeof(DoubleTrack))]
    public partial class DoubleSlider : DoubleRangeBase
    {
        #region constructor

        /// <summary>
        /// Registers the ticks property, overrides the range defaults and hooks thumb drag and
        /// mouse-down events once for every DoubleSlider instance.
        /// </summary>
        static DoubleSlider()
        {
            // The default Ticks value is one shared instance for all sliders, so it is frozen to
            // keep any one slider from changing the empty default of the others.
            DoubleCollection ticks = new DoubleCollection();
            ticks.Freeze();
            TicksProperty = DependencyProperty.Register("Ticks", typeof(DoubleCollection), typeof(DoubleSlider),
                new FrameworkPropertyMetadata(ticks));

            // Range and thumb values affect measure, so a change here lays out the track and
            // thumbs again.
            MinimumProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MaximumProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata((double)1, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MinValueProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            MaxValueProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

            EventManager.RegisterClassHandler(typeof(DoubleSlider), Thumb.DragStartedEvent, new DragStartedEventHandler(OnStaticThumbDragStarted));
            EventManager.RegisterClassHandler(typeof(DoubleSlider), Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnStaticThumbDragDelta));
            EventManager.RegisterClassHandler(typeof(DoubleSlider), Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnStaticThumbDragCompleted));
            // The final true argument means this handler still runs when a child such as a thumb
            // has already handled the mouse-down, so a click anywhere on the slider can take
            // focus.
            EventManager.RegisterClassHandler(typeof(DoubleSlider), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnStaticMouseDown), true);

            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata(typeof(DoubleSlider)));
        }

        #endregion

        #region static

        /// <summary>
        /// Turns the system keyboard delay setting (0 to 3) into milliseconds; for example, 2 gives
        /// (2 + 1) * 250 = 750 ms. Any value outside 0 to 3 falls back to 250 ms.
        /// </summary>
        internal static int GetDefaultDelay()
        {
            int delay = SystemParameters.KeyboardDelay;
            switch (delay)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    return (delay + 1) * 250;
                default:
                    delay = 0;
                    return (delay + 1) * 250;
            }
        }

        /// <summary>
        /// Turns the system keyboard speed (0 to 31) into a repeat interval from 400 ms down to 33
        /// ms; for example, 0 gives 31 * 367 / 31 + 33 = 400 and 31 gives 33. Out-of-range settings
        /// are treated as 31, the fastest.
        /// </summary>
        internal static int GetDefaultInterval()
        {
            int speed = SystemParameters.KeyboardSpeed;
            if (speed < 0 || speed > 31)
            {
                speed = 31;
            }
            return (31 - speed) * 367 / 31 + 33;
        }


        private static void OnStaticMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DoubleSlider slider = (DoubleSlider)sender;
                if (!slider.IsKeyboardFocusWithin)
                {
                    // Marks the event handled only when focus really moved, and keeps it handled
                    // if it already was.
                    e.Handled = slider.Focus() || e.Handled;
                }
            }
        }
        #endregion

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size result = base.ArrangeOverride(finalSize);
            this.UpdateAutoToolTipPlacement();
            return result;
        }

        /// <summary>
        /// Centers the tooltip horizontally over the thumb, either above it (TopLeft) or below it
        /// (BottomRight); any other placement returns no positions.
        /// </summary>
        private CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize,
            Point offset)
        {
            switch (this.AutoToolTipPlacement)
            {
                case AutoToolTipPlacement.TopLeft:
                    return new[]
                        {
                            new CustomPopupPlacement(
                                new Point((targetSize.Width - popupSize.Width) * 0.5, -popupSize.Height),
                                PopupPrimaryAxis.Horizontal)
                        };
                case AutoToolTipPlacement.BottomRight:
                    return new[]
                        {
                            new CustomPopupPlacement(
                                new Point((targetSize.Width - popupSize.Width) * 0.5, targetSize.Height),
                                PopupPrimaryAxis.Horizontal)
                        };
                default:
                    return new CustomPopupPlacement[0];
            }
        }

        /// <summary>
        /// Formats the thumb's value using the current culture, with AutoToolTipPrecision decimal
        /// places; for example, precision 2 shows 3.14159 as "3.14". The center thumb and unknown
        /// thumbs give an empty string.
        /// </summary>
        private string FormatValue(int thumb)
        {
            // CurrentInfo is read-only, so a clone is needed before NumberDecimalDigits can be
            // set.
            var format = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            format.NumberDecimalDigits = AutoToolTipPrecision;

            switch (thumb)
            {
                case LowerBound:
                    return this.MinValue.ToString("f", format);
                case UpperBound:
                    return this.MaxValue.ToString("f", format);
                default:
                    return string.Empty;
            }
        }

        private static bool IsValidAutoToolTipPlacement(object o)
        {
            AutoToolTipPlacement a = (AutoToolTipPlacement)o;
            switch (a)
            {
                case AutoToolTipPlacement.None:
                case AutoToolTipPlacement.TopLeft:
                case AutoToolTipPlacement.BottomRight:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Rejects negative precision, because a negative decimal digit count is not valid in
        /// NumberFormatInfo.
        /// </summary>
        private static bool IsValidAutoToolTipPrecision(object o)
        {
            return (int)o >= 0;
        }

        /// <summary>
        /// Infinity and NaN would break the snapping arithmetic in AdjustValueToTick. Zero and
        /// negative values are allowed and simply turn frequency snapping off.
        /// </summary>
        private static bool IsValidTickFrequency(object o)
        {
            double d = (double)o;
            return !double.IsInfinity(d) && !double.IsNaN(d);
        }

        private static bool IsValidTickPlacement(object o)
        {
            TickPlacement t = (TickPlacement)o;

            switch (t)
            {
                case TickPlacement.Both:
                case TickPlacement.TopLeft:
                case TickPlacement.BottomRight:
                case TickPlacement.None:
                    return true;
                default:
                    return false;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Track stays null when the template has no PART_Track, and every drag handler then
            // returns early.
            DoubleTrack key = this.GetTemplateChild(PART_Track) as DoubleTrack;
            this.Track = key;

            if (this._tooltip != null)
            {
                // A tooltip made before the template was applied is moved to the new lower thumb.
                this._tooltip.PlacementTarget = Track?.MinValueThumb;
            }
        }


        /// <summary>
        /// Left empty on purpose, so the base class does not react to range changes; the thumb
        /// values are not re-clamped here.
        /// </summary>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
        }


        protected virtual void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            var thumb = e.OriginalSource as Thumb;

            if (thumb != null && AutoToolTipPlacement != AutoToolTipPlacement.None)
            {
                if (this._tooltip != null)
                {
                    this._tooltip.IsOpen = false;
                }
                // Puts back the thumb's own tooltip, which was saved when the drag started.
                thumb.ToolTip = this._tooltipStoredToolTip;
            }

            this.IsDragging = false;
        }

        private static void OnStaticThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            (sender as DoubleSlider)?.OnThumbDragCompleted(e);
        }

        private double GetThumbValue(int thumb)
        {
            switch (thumb)
            {
                case LowerBound:
                    return MinValue;
                case UpperBound:
                    return MaxValue;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Snaps the value first and does nothing if it matches the current thumb value, so no
        /// change notification is raised. Otherwise the value is clamped to Minimum through
        /// Maximum. The two thumbs are not ordered against each other here.
        /// </summary>
        private void SetThumbValue(int thumb, double value)
        {
            double adjustedValue = AdjustValueToTick(value);
            if (adjustedValue == GetThumbValue(thumb))
            {
                return;
            }

            double clampedAdjustedValue = Math.Max(Minimum, Math.Min(Maximum, adjustedValue));
            switch (thumb)
            {
                case UpperBound:
                    MaxValue = clampedAdjustedValue;
                    break;
                case LowerBound:
                    MinValue = clampedAdjustedValue;
                    break;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the lower and upper thumbs move here; dragging the range thumb or a foreign thumb
        /// is ignored.
        /// </summary>
        protected virtual void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            var thumb = e.OriginalSource as Thumb;
            // GetThumbType is called before the Track null check, but it handles a null Track by
            // itself and returns -1.
            int thumbType = GetThumbType(thumb);
            if (Track == null || !ReferenceEquals(thumb, Track.MinValueThumb) && !ReferenceEquals(thumb, Track.MaxValueThumb))
            {
                return;
            }

            // Turns the pixel movement into a change in value along the track.
            double delta = Track.ValueFromDistance(e.HorizontalChange, e.VerticalChange);

            double value = GetThumbValue(thumbType) + delta;
            // An infinite result, for example from a zero-length track, is dropped so the thumb
            // value never becomes infinite.
            if (!double.IsInfinity(value))
            {
                this.SetThumbValue(thumbType, value);
            }

            if (this.AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }

            if (this._tooltip == null)
            {
                this._tooltip = new ToolTip();
            }

            this._tooltip.Content = this.FormatValue(thumbType);
            // The tooltip can still be missing here if the drag started while AutoToolTipPlacement
            // was None and was switched on during the drag.
            if (!ReferenceEquals(thumb!.ToolTip!, this._tooltip))
            {
                thumb.ToolTip = this._tooltip;
            }

            if (!this._tooltip.IsOpen)
            {
                this._tooltip.IsOpen = true;
            }

            // The popup keeps its old position unless told to place itself again after the content
            // or the thumb moves.
            var popup = (Popup?)this._tooltip.Parent;
            popup?.Reposition();
        }

        private static void OnStaticThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            (sender as DoubleSlider)?.OnThumbDragDelta(e);
        }

        /// <summary>
        /// Returns LowerBound, Center or UpperBound for the given thumb, or -1 when there is no
        /// Track or the thumb is not one of the track's thumbs.
        /// </summary>
        private int GetThumbType(Thumb thumb)
        {
            if (this.Track == null)
            {
                return -1;
            }

            if (Track.MinValueThumb == thumb)
            {
                return LowerBound;
            }

            if (Track.RangeThumb == thumb)
            {
                return Center;
            }

            if (Track.MaxValueThumb == thumb)
            {
                return UpperBound;
            }

            return -1;
        }

        protected virtual void OnThumbDragStarted(DragStartedEventArgs e)
        {
            this.IsDragging = true;

            var thumb = e.OriginalSource as Thumb;
            if (thumb == null || this.AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }

            // Saves the thumb's own tooltip so that OnThumbDragCompleted can put it back.
            this._tooltipStoredToolTip = thumb.ToolTip;

            if (this._tooltip == null)
            {
                // Created only once and then reused. Its PlacementTarget is moved to the thumb
                // being dragged each time a drag starts.
                this._tooltip = new ToolTip
                {
                    Placement = PlacementMode.Custom,
                    PlacementTarget = thumb,
                    CustomPopupPlacementCallback = this.CustomPopupPlacementCallback
                };
            }

            this._tooltip.PlacementTarget = thumb;
            thumb.ToolTip = this._tooltip;

            this._tooltip.Content = this.FormatValue(this.GetThumbType(thumb));
            this._tooltip.IsOpen = true;

            var popup = (Popup?)this._tooltip.Parent;
            popup?.Reposition();
        }

        private static void OnStaticThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            (sender as DoubleSlider)?.OnThumbDragStarted(e);
        }

        protected override void OnMinValueChanged(double oldValue, double newValue)
        {
            base.OnMinValueChanged(oldValue, newValue);
            this.UpdateAutoToolTipPlacement();
        }

        protected override void OnMaxValueChanged(double oldValue, double newValue)
        {
            base.OnMaxValueChanged(oldValue, newValue);
            this.UpdateAutoToolTipPlacement();
        }

        /// <summary>
        /// When snapping is on, returns the nearest tick, or the value itself if it already lies on
        /// a tick. With explicit Ticks, the bracketing ticks are found, with Minimum and Maximum as
        /// the outer limits. Otherwise TickFrequency steps from Minimum are used. Ties go to the
        /// upper side.
        /// </summary>
        private double AdjustValueToTick(double value)
        {
            if (this.IsSnapToTickEnabled)
            {
                double adjustedValue = value;
                double minimum = this.Minimum;
                double maximum = this.Maximum;
                DoubleCollection ticks = this.Ticks;
                if (ticks != null && ticks.Count > 0)
                {
                    for (int index = 0; index < ticks.Count; ++index)
                    {
                        double tick = ticks[index];
                        // A value that already lies on a tick is returned as it is, so exact tick
                        // values never move.
                        if (MathEx.AreClose(tick, value))
                        {
                            return value;
                        }

                        if (MathEx.GreaterThan(tick, value) && MathEx.LessThan(tick, maximum))
                        {
                            maximum = tick;
                        }
                        else if (MathEx.LessThan(tick, value) && MathEx.GreaterThan(tick, minimum))
                        {
                            minimum = tick;
                        }
                    }
                }
                else
                {
                    // With frequency 0 or less there are no ticks, so minimum and maximum stay at
                    // the range ends and the value snaps to whichever end is nearer.
                    if (MathEx.GreaterThan(TickFrequency, 0))
                    {
                        // Example: Minimum 0, frequency 10, value 23 gives Round(2.3) * 10 = 20 as
                        // the lower candidate and Min(Maximum, 30) as the upper. Because of
                        // rounding, the lower candidate can be above the value.
                        minimum = Minimum + Math.Round((value - Minimum) / TickFrequency) * TickFrequency;
                        maximum = Math.Min(Maximum, minimum + TickFrequency);
                    }
                }
                adjustedValue = MathEx.GreaterThanOrClose(value, (minimum + maximum) * 0.5) ? maximum : minimum;
                return adjustedValue;
            }
            return value;
        }



        /// <summary>
        /// Works in value units: it maps Value onto a range narrowed by the thumb length so the
        /// thumb never runs past either end. A zero-width range divides by zero.
        /// </summary>
        public static double GetThumbCenter(Track s)
        {
            double length = GetThumbLength(s);
            double width = s.Maximum - s.Minimum;
            return length / 2 + s.Minimum + ((s.Value - s.Minimum) * (width - length) / width);
        }

        /// <summary>
        /// The inverse of GetThumbCenter. Centers within half a thumb length of either end snap to
        /// that end, and a thumb at least as long as the range pins the value at Minimum.
        /// </summary>
        public static void SetThumbCenter(Track s, double thumbCenter)
        {
            double length = GetThumbLength(s);
            double width = s.Maximum - s.Minimum;
            if (thumbCenter >= s.Maximum - length / 2)
            {
                s.Value = s.Maximum;
            }
            else if (thumbCenter <= s.Minimum + length / 2)
            {
                s.Value = s.Minimum;
            }
            else if (length >= width)
            {
                s.Value = s.Minimum;
            }
            else
            {
                s.Value = s.Minimum + (s.Maximum - s.Minimum) * ((thumbCenter - s.Minimum - length / 2) / (width - length));
            }
        }

        /// <summary>
        /// The thumb length in value units, width * viewport / (width + viewport); for example,
        /// width 100 and viewport 25 give 2500 / 125 = 20.
        /// </summary>
        public static double GetThumbLength(Track s)
        {
            double width = s.Maximum - s.Minimum;
            return width * s.ViewportSize / (width + s.ViewportSize);
        }

        /// <summary>
        /// The inverse of GetThumbLength: length 20 on width 100 gives 100 * 20 / 80 = 25. A length
        /// that fills the whole range gives an unbounded viewport.
        /// </summary>
        public static void SetThumbLength(Track s, double thumbLength)
        {
            double width = s.Maximum - s.Minimum;
            if (thumbLength < 0)
            {
                s.ViewportSize = 0;
            }
            else if (thumbLength < width)
            {
                s.ViewportSize = width * thumbLength / (width - thumbLength);
            }
            else
            {
                s.ViewportSize = double.MaxValue;
            }
        }

        private void UpdateAutoToolTipPlacement()
        {
        }

        /// <summary>
        /// Snaps and clamps the same way as SetThumbValue, for the lower thumb only.
        /// </summary>
        private void UpdateMinValue(double value)
        {
            double newValue = AdjustValueToTick(value);
            if (newValue == this.MinValue)
            {
                return;
            }

            this.MinValue = Math.Max(Minimum, Math.Min(Maximum, newValue));
        }

        private void UpdateMaxValue(double value)
        {
            double newValue = AdjustValueToTick(value);
            if (newValue == this.MaxValue)
            {
                return;
            }

            this.MaxValue = Math.Max(Minimum, Math.Min(Maximum, newValue));
        }

        #region Public API

        /// <summary>
        /// Gets or sets an AutoToolTipPlacement indicating where the AutoToolTip should
        /// pop up in relation to the slider.
        /// </summary>
        /// <value>An AutoToolTipPlacement. The default is AutoToolTipPlacement.None.</value>
        [Bindable(true), Category("Behavior")]
        public AutoToolTipPlacement AutoToolTipPlacement
        {
            get { return (AutoToolTipPlacement)GetValue(AutoToolTipPlacementProperty); }
            set { SetValue(AutoToolTipPlacementProperty, value); }
        }

        /// <summary>
        /// Gets or sets a precision of displayed value in AutoToolTips.
        /// </summary>
        /// <value>The default is 0.</value>
        [Bindable(true), Category("Appearance")]
        public int AutoToolTipPrecision
        {
            get { return (int)GetValue(AutoToolTipPrecisionProperty); }
            set { SetValue(AutoToolTipPrecisionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the length of time, in milliseconds, that the slider
        /// waits while the track is pressed down before the value begins
        /// increasing or decreasing at the rate specified by the Interval
        /// property.
        /// </summary>
        /// <value>
        /// The length, in milliseconds, of the delay before the value begins
        /// increasing or decreasing. The default is derived from the system
        /// keyboard delay.
        /// </value>
        [Bindable(true), Category("Behavior")]
        public int Delay
        {
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the amount of time, in milliseconds, between
        /// repetitions of the thumb's repeat action.
        /// </summary>
        /// <value>
        /// The length, in milliseconds, between repetitions of the thumb's
        /// repeat action. The default is derived from the system keyboard speed.
        /// </value>
        [Bindable(true), Category("Behavior")]
        public int Interval
        {
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the range goes from
        /// Minimum to Maximum or from Maximum to Minimum.
        /// </summary>
        /// <value>
        /// True if the value goes from Maximum to Minimum; false if the value
        /// goes from Minimum to Maximum. The default is false.
        /// </value>
        [Bindable(true), Category("Appearance")]
        public bool IsDirectionReversed
        {
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the thumb moves to a point
        /// after the track is clicked.
        /// </summary>
        /// <value>
        /// True if the thumb should move to a point when the track is clicked;
        /// false if it should move by page sizes. The default is false.
        /// </value>
        [Bindable(true), Category("Behavior")]
        public bool IsMoveToPointEnabled
        {
            get { return (bool)GetValue(IsMoveToPointEnabledProperty); }
            set { SetValue(IsMoveToPointEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the selection range is
        /// enabled.
        /// </summary>
        /// <value>True if the selection range is enabled; false if the
        /// selection range is disabled. The default is false.</value>
        [Bindable(true), Category("Appearance")]
        public bool IsSelectionRangeEnabled
        {
            get { return (bool)GetValue(IsSelectionRangeEnabledProperty); }
            set { SetValue(IsSelectionRangeEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the thumb automatically
        /// moves to the closest tick mark.
        /// </summary>
        /// <value>
        /// True if the thumb should move to the closest defined tick mark;
        /// false if the thumb should move directly to the value at the
        /// designated point. The default is false.
        /// </value>
        [Bindable(true), Category("Behavior")]
        public bool IsSnapToTickEnabled
        {
            get { return (bool)GetValue(IsSnapToTickEnabledProperty); }
            set { SetValue(IsSnapToTickEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value of the interval between tick marks.
        /// </summary>
        /// <value>
        /// The interval between tick marks. The default is 1.
        /// </value>
        [Bindable(true), Category("Appearance")]
        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether tick marks are displayed
        /// in relation to the Track.
        /// </summary>
        /// <value>
        /// The placement of the Slider tick marks. The default is
        /// TickPlacement.None.
        /// </value>
        [Bindable(true), Category("Appearance")]
        public TickPlacement TickPlacement
        {
            get { return (TickPlacement)GetValue(TickPlacementProperty); }
            set { SetValue(TickPlacementProperty, value); }
        }

        /// <summary>
        /// Gets or sets a DoubleCollection that contains relative values that
        /// indicate where to draw tick marks.
        /// </summary>
        /// <value>
        /// A collection that contains relative values that indicate where to
        /// draw tick marks. The default is a collection that contains no
        /// values.
        /// </value>
        [Bindable(true), Category("Appearance")]
        public DoubleCollection Ticks
        {
            get { return (DoubleCollection)GetValue(TicksProperty); }
            set { SetValue(TicksProperty, value); }
        }

        /// <summary>
        /// Set from the template part, or from outside through SetTrack.
        /// </summary>
        internal DoubleTrack Track { get; private set; }

        #endregion
    }
}
