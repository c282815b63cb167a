/*
 * Provides a WPF slider over the range Minimum to Maximum that edits four values (outer min, inner
 * min, inner max, outer max) by dragging thumbs in a templated QuadTrack. Thumb drag events from
 * the template bubble up to class handlers, which forward them to virtual instance methods. Those
 * methods map the dragged thumb to a value index, add the value change reported by the track, snap
 * the result through Round and clamp it before storing it. While a drag is in progress, an
 * optional shared ToolTip shows the formatted value beside the thumb. The track is found in
 * OnApplyTemplate, and until then drags are ignored. Static helpers convert between Track geometry
 * and value or viewport size.
 */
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
    [TemplatePart(Name = "PART_Track", Type = typeof(QuadTrack))]
    public partial class QuadSlider : QuadRangeBase
    {
        /// <summary>
        /// Backing stores for the public CLR wrappers declared near the end of the class, all
        /// assigned once in the static constructor.
        /// </summary>
        public static readonly DependencyProperty AutoToolTipPlacementProperty;
        public static readonly DependencyProperty AutoToolTipPrecisionProperty;
        public static readonly DependencyProperty DelayProperty;
        public static readonly DependencyProperty IntervalProperty;
        public static readonly DependencyProperty IsDirectionReversedProperty;
        public static readonly DependencyProperty IsMoveToPointEnabledProperty;
        public static readonly DependencyProperty IsSelectionRangeEnabledProperty;
        public static readonly DependencyProperty IsSnapToTickEnabledProperty;
        public static readonly DependencyProperty OrientationProperty;
        public static readonly DependencyProperty TickFrequencyProperty;
        public static readonly DependencyProperty TickPlacementProperty;
        /// <summary>
        /// One ToolTip per slider, created lazily on the first drag that needs it and reused for
        /// every thumb afterwards.
        /// </summary>
        private ToolTip s_autoToolTip;
        /// <summary>
        /// Holds the dragged thumb's own ToolTip between drag start and drag completion, so it can
        /// be put back when the drag ends.
        /// </summary>
        private object s_autotooldefaulttooltip;
        /// <summary>
        /// The PART_Track element of the applied template, or null before a template is applied or
        /// when the template lacks it.
        /// </summary>
        private QuadTrack s_track;
        public static readonly DependencyProperty TicksProperty;

        static QuadSlider()
        {
            // The validate callbacks reject out-of-range enum values and negative precision before
            // they are stored, so the rest of the class never sees them.
            AutoToolTipPlacementProperty = DependencyProperty.Register("AutoToolTipPlacement", typeof(AutoToolTipPlacement), typeof(QuadSlider), new FrameworkPropertyMetadata(AutoToolTipPlacement.None), new ValidateValueCallback(IsValidAutoToolTipPlacement));
            AutoToolTipPrecisionProperty = DependencyProperty.Register("AutoToolTipPrecision", typeof(int), typeof(QuadSlider), new FrameworkPropertyMetadata(0), new ValidateValueCallback(IsValidAutoToolTipPrecision));
            // Delay and Interval reuse RepeatButton's properties, with defaults derived from the
            // user's keyboard repeat settings when the type is first initialised.
            DelayProperty = RepeatButton.DelayProperty.AddOwner(typeof(QuadSlider), new FrameworkPropertyMetadata(GetDefaultRepeatDelay()));
            IntervalProperty = RepeatButton.IntervalProperty.AddOwner(typeof(QuadSlider), new FrameworkPropertyMetadata(GetDefaultRepeatInterval()));
            IsDirectionReversedProperty = DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(QuadSlider), new FrameworkPropertyMetadata(false));
            IsMoveToPointEnabledProperty = DependencyProperty.Register("IsMoveToPointEnabled", typeof(bool), typeof(QuadSlider), new FrameworkPropertyMetadata(false));
            IsSelectionRangeEnabledProperty = DependencyProperty.Register("IsSelectionRangeEnabled", typeof(bool), typeof(QuadSlider), new FrameworkPropertyMetadata(false));
            IsSnapToTickEnabledProperty = DependencyProperty.Register("IsSnapToTickEnabled", typeof(bool), typeof(QuadSlider), new FrameworkPropertyMetadata(false));
            OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(QuadSlider), new FrameworkPropertyMetadata(Orientation.Horizontal));
            // TickFrequency must be finite, but zero and negative values are accepted. They turn
            // off frequency-based snapping, because Round and IncreaseSmall only use it when it is
            // greater than zero.
            TickFrequencyProperty = DependencyProperty.Register("TickFrequency", typeof(double), typeof(QuadSlider), new FrameworkPropertyMetadata(1.0), new ValidateValueCallback(IsValidTickFrequency));
            TickPlacementProperty = DependencyProperty.Register("TickPlacement", typeof(TickPlacement), typeof(QuadSlider), new FrameworkPropertyMetadata(TickPlacement.None), new ValidateValueCallback(IsValidTickPlacement));
            // Freezing makes this single default collection read-only, so every slider can share
            // it as its default Ticks value without being able to change it.
            DoubleCollection ticks = new();
            ticks.Freeze();
            TicksProperty = DependencyProperty.Register("Ticks", typeof(DoubleCollection), typeof(QuadSlider), new FrameworkPropertyMetadata(ticks));

            // The defaults give a range of 0 to 1 with the four values rising 0.2, 0.4, 0.6, 0.8.
            // AffectsMeasure makes any change to these values trigger a new layout pass.
            QuadRangeBase.MinimumProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            QuadRangeBase.MaximumProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsMeasure));
            QuadRangeBase.OuterMinValueProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(0.2, FrameworkPropertyMetadataOptions.AffectsMeasure));
            QuadRangeBase.InnerMinValueProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(0.4, FrameworkPropertyMetadataOptions.AffectsMeasure));
            QuadRangeBase.InnerMaxValueProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(0.6, FrameworkPropertyMetadataOptions.AffectsMeasure));
            QuadRangeBase.OuterMaxValueProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(0.8, FrameworkPropertyMetadataOptions.AffectsMeasure));

            // These drag events come from the Thumb elements inside the template and bubble up to
            // the slider. The static handlers only cast the sender and call the virtual instance
            // methods.
            EventManager.RegisterClassHandler(typeof(QuadSlider), Thumb.DragStartedEvent, new DragStartedEventHandler(OnThumbDragStarted));
            EventManager.RegisterClassHandler(typeof(QuadSlider), Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumbDragDelta));
            EventManager.RegisterClassHandler(typeof(QuadSlider), Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
            // The final true registers the handler for handled events too, so a click still moves
            // focus to the slider even if an inner element has already marked it handled.
            EventManager.RegisterClassHandler(typeof(QuadSlider), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            // Points the default style lookup at this type so that a theme style keyed on
            // QuadSlider provides the template and its PART_Track.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuadSlider), new FrameworkPropertyMetadata(typeof(QuadSlider)));
        }

        public QuadSlider()
        {
        }

        internal static int GetDefaultRepeatDelay()
        {
            // KeyboardDelay is expected to be 0 to 3. The unsigned cast turns negative values into
            // large ones, so one comparison catches both ends and resets them to 0.
            int keyboardDelay = SystemParameters.KeyboardDelay;
            if (3 < (uint)keyboardDelay)
            {
                keyboardDelay = 0;
            }
            // Each step adds 250 ms. For example, a delay setting of 1 gives (1 + 1) * 250 = 500
            // ms, and a reset value of 0 gives 250 ms.
            return (keyboardDelay + 1) * 250;
        }

        internal static int GetDefaultRepeatInterval()
        {
            int keyboardSpeed = SystemParameters.KeyboardSpeed;
            // KeyboardSpeed is expected to be 0 to 31. Anything outside that range is treated as
            // 31, the fastest setting.
            if (keyboardSpeed < 0 || keyboardSpeed > 31)
            {
                keyboardSpeed = 31;
            }
            // Maps speed linearly from 400 ms at 0 down to 33 ms at 31 using integer arithmetic.
            // For example, speed 20 gives 11 * 367 / 31 = 130, plus 33, which is 163 ms.
            return (31 - keyboardSpeed) * (400 - 33) / 31 + 33;
        }

        private static void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button takes focus. Other buttons pass through untouched.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            QuadSlider qslider = (QuadSlider)sender;
            if (qslider.IsKeyboardFocusWithin)
            {
                return;
            }
            // Marks the event handled only when Focus succeeds, and never clears a Handled flag
            // that was already true.
            e.Handled = qslider.Focus() || e.Handled;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Keeps the base arrangement result and refreshes the track layout after it.
            Size size = base.ArrangeOverride(finalSize);
            UpdateTrackLayout();
            return size;
        }

        private CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // Places the popup relative to the thumb it targets. TopLeft centres it above a
            // horizontal thumb or to the left of a vertical one, and BottomRight centres it below
            // or to the right. Any other placement returns an empty array, which gives the popup
            // no custom position.
            switch (AutoToolTipPlacement)
            {
                case AutoToolTipPlacement.TopLeft:
                    if (Orientation != Orientation.Horizontal)
                    {
                        return new CustomPopupPlacement[]
                        {
                            new CustomPopupPlacement(new Point(-popupSize.Width,(targetSize.Height-popupSize.Height) * 0.5),PopupPrimaryAxis.Vertical)
                        };
                    }
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(new Point((targetSize.Width-popupSize.Width) * 0.5,-popupSize.Height),PopupPrimaryAxis.Horizontal)
                    };
                case AutoToolTipPlacement.BottomRight:
                    if (Orientation != Orientation.Horizontal)
                    {
                        return new CustomPopupPlacement[]
                        {
                            new CustomPopupPlacement(new Point(targetSize.Width,(targetSize.Height-popupSize.Height) * 0.5),PopupPrimaryAxis.Vertical)
                        };
                    }
                    return new CustomPopupPlacement[]
                    {
                        new CustomPopupPlacement(new Point((targetSize.Width-popupSize.Width) * 0.5,targetSize.Height),PopupPrimaryAxis.Horizontal)
                    };
                default:
                    return new CustomPopupPlacement[0];
            }
        }

        private string FormatAutoToolTipContent(int thumbIndex)
        {
            // The current culture's NumberFormatInfo is read-only, so a clone is needed before
            // NumberDecimalDigits can be changed.
            NumberFormatInfo numberFormatInfo = (NumberFormatInfo)NumberFormatInfo.CurrentInfo.Clone();
            numberFormatInfo.NumberDecimalDigits = AutoToolTipPrecision;
            // Only even indices, the four value thumbs, have text. With precision 2, a value of
            // 0.4 formats as "0.40" using the current culture's separators. Odd indices and -1
            // give an empty string.
            switch (thumbIndex)
            {
                case 0:
                    return OuterMinValue.ToString("N", numberFormatInfo);

                case 2:
                    return InnerMinValue.ToString("N", numberFormatInfo);

                case 4:
                    return InnerMaxValue.ToString("N", numberFormatInfo);

                case 6:
                    return OuterMaxValue.ToString("N", numberFormatInfo);

                default:
                    return string.Empty;
            }
        }

        private static bool IsValidAutoToolTipPlacement(object value)
        {
            AutoToolTipPlacement autoToolTipPlacement = (AutoToolTipPlacement)value;
            // Values 0 and 1 pass directly. Anything larger, including negatives made large by the
            // unsigned cast, passes only if it equals BottomRight.
            if ((uint)autoToolTipPlacement > 1u)
            {
                return autoToolTipPlacement == AutoToolTipPlacement.BottomRight;
            }
            return true;
        }

        private static bool IsValidAutoToolTipPrecision(object value)
        {
            // Precision is used as NumberDecimalDigits, so it must not be negative.
            return (int)value >= 0;
        }

        private static bool IsValidTickFrequency(object value)
        {
            double frequency = (double)value;
            return !double.IsNaN(frequency) && !double.IsInfinity(frequency);
        }

        private static bool IsValidTickPlacement(object value)
        {
            TickPlacement tickPlacement = (TickPlacement)value;
            // Same pattern as the placement check: values 0 to 2 pass, and otherwise only Both is
            // accepted.
            if ((uint)tickPlacement > 2u)
            {
                return tickPlacement == TickPlacement.Both;
            }
            return true;
        }

        /// <summary>
        /// Steps one value by sign, which is both the direction and the size of the step.
        /// Increasing moves the inner or outer max, and decreasing moves the inner or outer min.
        /// </summary>
        private void IncreaseSmall(double sign, bool isInnerThumb)
        {
            if (sign == 0)
            {
                return;
            }
            double newValue;
            bool increasing = sign > 0;
            double value = increasing ? (isInnerThumb ? InnerMaxValue : OuterMaxValue) : (isInnerThumb ? InnerMinValue : OuterMinValue);
            // Clamps to the range first, then lets Round snap the result. With snapping on, a step
            // smaller than the tick spacing can snap straight back to the starting value.
            newValue = Round(Math.Max(Minimum, Math.Min(Maximum, value + sign)));
            // This block runs only when the step produced no change and the value is not already
            // at the limit in the direction of travel. It then jumps to the next tick instead.
            if (newValue == value && (!increasing || value != Maximum) && (increasing || value != Minimum))
            {
                DoubleCollection ticks = Ticks;
                double tick;
                if (ticks is not null && ticks.Count > 0)
                {
                    // Going up, the first tick above value is taken while newValue still equals
                    // value. After that, a tick replaces it only if it is closer, so the loop ends
                    // on the smallest tick above value. Going down works the same way with the
                    // largest tick below.
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        tick = ticks[i];
                        if (increasing && MathHelpers.AreReallyGreaterThan(tick, value) && (MathHelpers.AreReallyLessThan(tick, newValue) || newValue == value) || !increasing && MathHelpers.AreReallyLessThan(tick, value) && (MathHelpers.AreReallyGreaterThan(tick, newValue) || newValue == value))
                        {
                            newValue = tick;
                        }
                    }
                }
                else if (MathHelpers.AreReallyGreaterThan(TickFrequency, 0.0))
                {
                    // Finds the grid index nearest to value and moves one step. With Minimum 0,
                    // frequency 0.1 and value 0.4, left is 4, so increasing gives 0.5 and
                    // decreasing gives 0.3.
                    double left = Math.Round((value - Minimum) / TickFrequency);
                    newValue = Minimum + (increasing ? left + 1.0 : left - 1.0) * TickFrequency;
                }
            }
            // Skips the property write when nothing changed, so no change callback runs.
            if (newValue == value)
            {
                return;
            }
            if (increasing)
            {
                if (isInnerThumb)
                {
                    InnerMaxValue = newValue;
                    return;
                }
                else
                {
                    OuterMaxValue = newValue;
                    return;
                }
            }
            else
            {
                if (isInnerThumb)
                {
                    InnerMinValue = newValue;
                    return;
                }
                else
                {
                    OuterMinValue = newValue;
                    return;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part is optional. If the template lacks it or it has another type, the track
            // stays null and drag deltas are ignored.
            SetTrack(GetTemplateChild("PART_Track") as QuadTrack);

            if (s_autoToolTip is null)
            {
                return;
            }
            // A template reapplied after a drag leaves the existing tooltip pointing at an old
            // thumb, so it is retargeted to the new first thumb.
            s_autoToolTip.PlacementTarget = GetTrack()?.Thumb1;
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected virtual void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // Drags from non-thumb sources are ignored. When the auto tooltip is off, the thumb's
            // own tooltip was never swapped out, so there is nothing to restore.
            Thumb thumb = e.OriginalSource as Thumb;
            if (thumb is null || AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }

            if (s_autoToolTip is not null)
            {
                s_autoToolTip.IsOpen = false;
            }
            // Puts back the tooltip saved in OnThumbDragStarted.
            thumb.ToolTip = s_autotooldefaulttooltip;
        }

        private static void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            (sender as QuadSlider)?.OnThumbDragCompleted(e);
        }

        private double GetDragValue(int thumbIndex)
        {
            // Index numbering follows GetThumbIndex. Only the value thumbs (even indices) have a
            // value, and any other index throws.
            switch (thumbIndex)
            {
                case 0:
                    return OuterMinValue;

                case 2:
                    return InnerMinValue;

                case 4:
                    return InnerMaxValue;

                case 6:
                    return OuterMaxValue;

                default:
                    throw new IndexOutOfRangeException();
            }
        }

        private void SetDragValue(int thumbIndex, double value)
        {
            // Snaps first and compares the snapped value with the current one before clamping, so
            // a drag that snaps to the same tick writes nothing.
            double rounded = Round(value);
            if (rounded == GetDragValue(thumbIndex))
            {
                return;
            }
            // With Minimum 0 and Maximum 1, an unsnapped drag to 1.2 differs from the current
            // value and is stored as 1.
            double clamped = Math.Max(Minimum, Math.Min(Maximum, rounded));
            switch (thumbIndex)
            {
                case 0:
                    OuterMinValue = clamped;
                    return;

                case 2:
                    InnerMinValue = clamped;
                    return;

                case 4:
                    InnerMaxValue = clamped;
                    return;

                case 6:
                    OuterMaxValue = clamped;
                    return;

                default:
                    throw new IndexOutOfRangeException();
            }
        }

        protected virtual void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            if (e.OriginalSource is not Thumb thumb)
            {
                return;
            }
            // The thumb check below limits drags to Thumb1, Thumb3, Thumb5 and Thumb7, which are
            // indices 0, 2, 4 and 6. This keeps GetDragValue and SetDragValue from throwing.
            int thumbIndex = GetThumbIndex(thumb);
            QuadTrack track = GetTrack();
            if (track is null || thumb != track.Thumb1 && thumb != track.Thumb3 && thumb != track.Thumb5 && thumb != track.Thumb7)
            {
                return;
            }
            // The track converts the pixel change into a change in value, which is added to the
            // thumb's current value. An infinite result is dropped rather than stored.
            double newValue = GetDragValue(thumbIndex) + track.ValueFromDistance(e.HorizontalChange, e.VerticalChange);
            if (!double.IsInfinity(newValue))
            {
                SetDragValue(thumbIndex, newValue);
            }

            if (AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }
            if (s_autoToolTip is null)
            {
                // Normally the tooltip already exists from OnThumbDragStarted. This covers a drag
                // where it does not exist yet.
                s_autoToolTip = new ToolTip();
            }
            s_autoToolTip.Content = FormatAutoToolTipContent(thumbIndex);
            if (thumb.ToolTip != s_autoToolTip)
            {
                thumb.ToolTip = s_autoToolTip;
            }
            if (!s_autoToolTip.IsOpen)
            {
                s_autoToolTip.IsOpen = true;
            }
            ((Popup)s_autoToolTip.Parent).Reposition();
        }

        private static void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            (sender as QuadSlider)?.OnThumbDragDelta(e);
        }

        private int GetThumbIndex(Thumb thumb)
        {
            // Returns the thumb's position 0 to 6 in the track. The even positions are the four
            // value thumbs. The result is -1 when there is no track or the thumb is not one of the
            // seven.
            QuadTrack track = GetTrack();

            if (track is not null)
            {
                if (track.Thumb1 == thumb) return 0;
                if (track.Thumb2 == thumb) return 1;
                if (track.Thumb3 == thumb) return 2;
                if (track.Thumb4 == thumb) return 3;
                if (track.Thumb5 == thumb) return 4;
                if (track.Thumb6 == thumb) return 5;
                if (track.Thumb7 == thumb) return 6;
            }

            return -1;
        }

        protected virtual void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // With auto tooltips off, the thumb keeps its own tooltip during the drag.
            if (e.OriginalSource is not Thumb thumb || AutoToolTipPlacement == AutoToolTipPlacement.None)
            {
                return;
            }

            // Saved so that OnThumbDragCompleted can restore it.
            s_autotooldefaulttooltip = thumb.ToolTip;
            if (s_autoToolTip is null)
            {
                // Created once with custom placement, so CustomPopupPlacementCallback decides
                // where it appears relative to the thumb.
                s_autoToolTip = new ToolTip
                {
                    Placement = PlacementMode.Custom,
                    PlacementTarget = thumb,
                    CustomPopupPlacementCallback = new CustomPopupPlacementCallback(CustomPopupPlacementCallback)
                };
            }
            // The shared tooltip is moved to whichever thumb is being dragged, so the popup
            // placement and the value shown both follow that thumb.
            s_autoToolTip.PlacementTarget = thumb;
            thumb.ToolTip = s_autoToolTip;
            s_autoToolTip.Content = FormatAutoToolTipContent(GetThumbIndex(thumb));
            s_autoToolTip.IsOpen = true;
            ((Popup)s_autoToolTip.Parent).Reposition();
        }

        private static void OnThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            (sender as QuadSlider)?.OnThumbDragStarted(e);
        }

        protected override void OnInnerMinValueChanged(double oldValue, double newValue)
        {
            // Each of the four value-change overrides calls the base first and then refreshes the
            // track layout.
            base.OnInnerMinValueChanged(oldValue, newValue);
            UpdateTrackLayout();
        }

        protected override void OnInnerMaxValueChanged(double oldValue, double newValue)
        {
            base.OnInnerMaxValueChanged(oldValue, newValue);
            UpdateTrackLayout();
        }

        protected override void OnOuterMinValueChanged(double oldValue, double newValue)
        {
            base.OnOuterMinValueChanged(oldValue, newValue);
            UpdateTrackLayout();
        }

        protected override void OnOuterMaxValueChanged(double oldValue, double newValue)
        {
            base.OnOuterMaxValueChanged(oldValue, newValue);
            UpdateTrackLayout();
        }

        private double Round(double value)
        {
            // With snapping off, the value is returned unchanged. Explicit Ticks take priority
            // over TickFrequency.
            if (IsSnapToTickEnabled)
            {
                double tick;
                double previous = Minimum;
                double next = Maximum;
                DoubleCollection ticks = Ticks;
                if (ticks is not null && ticks.Count > 0)
                {
                    for (int i = 0; i < ticks.Count; i++)
                    {
                        tick = ticks[i];
                        if (MathHelpers.AreReallyEqual(tick, value))
                        {
                            return value;
                        }
                        // These track the nearest tick below value and the nearest tick above value,
                        // starting from Minimum and Maximum. An exact match returns value unchanged.
                        if (MathHelpers.AreReallyLessThan(tick, value) && MathHelpers.AreReallyGreaterThan(tick, previous))
                        {
                            previous = tick;
                        }
                        else if (MathHelpers.AreReallyGreaterThan(tick, value) && MathHelpers.AreReallyLessThan(tick, next))
                        {
                            next = tick;
                        }
                    }
                }
                else if (MathHelpers.AreReallyGreaterThan(TickFrequency, 0.0))
                {
                    // previous is the nearest grid point to value, and next is one frequency above it,
                    // capped at Maximum. For example, Minimum 0, frequency 0.1 and value 0.34 give
                    // 0.3 and 0.4.
                    previous = Minimum + Math.Round((value - Minimum) / TickFrequency) * TickFrequency;
                    next = Math.Min(Maximum, previous + TickFrequency);
                }
                // The result is next when value sits at or above the midpoint between the two
                // neighbours; otherwise it is previous.
                value = MathHelpers.AreReallyGreaterThan(value, (previous + next) * 0.5) || MathHelpers.AreRoughlyEqual(value, (previous + next) * 0.5) ? next : previous;
            }
            return value;
        }

        public static double GetThumbCenter(Track s)
        {
            // Maps Value into the span Minimum + thumbLength/2 to Maximum - thumbLength/2. With
            // range 0 to 10, ViewportSize 10 and Value 4, thumbLength is 5 and the centre is 2.5 +
            // 4 * 5 / 10 = 4.5.
            double thumbLength = GetThumbLength(s);
            double maximum = s.Maximum - s.Minimum;
            return thumbLength / 2 + s.Minimum + (s.Value - s.Minimum) * (maximum - thumbLength) / maximum;
        }

        public static void SetThumbCenter(Track s, double thumbCenter)
        {
            double thumbLength = GetThumbLength(s);
            double maximum = s.Maximum - s.Minimum;
            // This is the inverse of GetThumbCenter. A centre within half a thumb of either end
            // snaps to that end, and a thumb as long as the whole range always gives Minimum.
            if (thumbCenter >= s.Maximum - thumbLength / 2)
            {
                s.Value = s.Maximum;
                return;
            }
            if (thumbCenter <= s.Minimum + (thumbLength / 2))
            {
                s.Value = s.Minimum;
                return;
            }
            if (thumbLength >= maximum)
            {
                s.Value = s.Minimum;
                return;
            }
            // Continuing the same example, a centre of 4.5 gives 0 + 10 * ((4.5 - 2.5) / 5) = 4.
            s.Value = s.Minimum + maximum * ((thumbCenter - s.Minimum - thumbLength / 2) / (maximum - thumbLength));
        }

        /// <summary>
        /// Thumb length
        /// </summary>
        public static double GetThumbLength(Track s)
        {
            // The thumb takes the viewport's share of range plus viewport. With range 10 and
            // ViewportSize 10, the result is 10 * 10 / 20 = 5.
            double range = s.Maximum - s.Minimum;
            return range * s.ViewportSize / (range + s.ViewportSize);
        }

        /// <summary>
        /// Thumb length
        /// </summary>
        public static void SetThumbLength(Track s, double thumbLength)
        {
            // This inverts GetThumbLength, so a length of 5 over range 10 gives ViewportSize 10 *
            // 5 / 5 = 10. A negative length gives 0. A length at or above the range gives
            // double.MaxValue, which makes the thumb fill the range.
            double range = s.Maximum - s.Minimum;
            if (thumbLength < 0)
            {
                s.ViewportSize = 0;
                return;
            }
            if (thumbLength < range)
            {
                s.ViewportSize = range * thumbLength / (range - thumbLength);
                return;
            }
            s.ViewportSize = double.MaxValue;
        }

        private void UpdateTrackLayout()
        {
        }

        private void SetInnerLowValue(double val)
        {
            // Follows the same pattern as SetDragValue: snap, skip the write if unchanged, clamp,
            // then store.
            double rounded = Round(val);
            if (rounded == InnerMinValue)
            {
                return;
            }
            InnerMinValue = Math.Max(Minimum, Math.Min(Maximum, rounded));
        }

        private void SetInnerHighValue(double val)
        {
            // Same pattern as SetInnerLowValue, applied to InnerMaxValue.
            double rounded = Round(val);
            if (rounded == InnerMaxValue)
            {
                return;
            }
            InnerMaxValue = Math.Max(Minimum, Math.Min(Maximum, rounded));
        }

        private void SetOuterLowValue(double val)
        {
            // Same pattern as SetInnerLowValue, applied to OuterMinValue.
            double rounded = Round(val);
            if (rounded == OuterMinValue)
            {
                return;
            }
            OuterMinValue = Math.Max(Minimum, Math.Min(Maximum, rounded));
        }

        private void SetOuterHighValue(double val)
        {
            // Same pattern as SetInnerLowValue, applied to OuterMaxValue.
            double rounded = Round(val);
            if (rounded == OuterMaxValue)
            {
                return;
            }
            OuterMaxValue = Math.Max(Minimum, Math.Min(Maximum, rounded));
        }

        [Bindable(true), Category("Behavior")]
        public AutoToolTipPlacement AutoToolTipPlacement
        {
            // None turns the drag tooltip off. The other values choose its side in
            // CustomPopupPlacementCallback.
            get { return (AutoToolTipPlacement)GetValue(AutoToolTipPlacementProperty); }
            set { SetValue(AutoToolTipPlacementProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public int AutoToolTipPrecision
        {
            // Number of decimal digits shown in the drag tooltip. Validation rejects negative
            // values.
            get { return (int)GetValue(AutoToolTipPrecisionProperty); }
            set { SetValue(AutoToolTipPrecisionProperty, value); }
        }

        [Bindable(true), Category("Behavior")]
        public int Delay
        {
            // Defaults to a value derived from the system keyboard delay when the type is
            // initialised.
            get { return (int)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        [Bindable(true), Category("Behavior")]
        public int Interval
        {
            // Defaults to a value derived from the system keyboard repeat speed when the type is
            // initialised.
            get { return (int)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public bool IsDirectionReversed
        {
            get { return (bool)GetValue(IsDirectionReversedProperty); }
            set { SetValue(IsDirectionReversedProperty, value); }
        }

        [Bindable(true), Category("Behavior")]
        public bool IsMoveToPointEnabled
        {
            get { return (bool)GetValue(IsMoveToPointEnabledProperty); }
            set { SetValue(IsMoveToPointEnabledProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public bool IsSelectionRangeEnabled
        {
            get { return (bool)GetValue(IsSelectionRangeEnabledProperty); }
            set { SetValue(IsSelectionRangeEnabledProperty, value); }
        }

        [Bindable(true), Category("Behavior")]
        public bool IsSnapToTickEnabled
        {
            // When true, every value written through Round is moved to the nearest tick, or to the
            // nearest TickFrequency grid point when Ticks is empty.
            get { return (bool)GetValue(IsSnapToTickEnabledProperty); }
            set { SetValue(IsSnapToTickEnabledProperty, value); }
        }

        public Orientation Orientation
        {
            // Also picks the axis used when placing the drag tooltip.
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public TickPlacement TickPlacement
        {
            get { return (TickPlacement)GetValue(TickPlacementProperty); }
            set { SetValue(TickPlacementProperty, value); }
        }

        [Bindable(true), Category("Appearance")]
        public DoubleCollection Ticks
        {
            // When not empty, this overrides TickFrequency for snapping. The default is the frozen
            // empty collection shared by every slider.
            get { return (DoubleCollection)GetValue(TicksProperty); }
            set { SetValue(TicksProperty, value); }
        }

        internal QuadTrack GetTrack()
        {
            // Returns the track found by OnApplyTemplate, or null.
            return s_track;
        }

        internal void SetTrack(QuadTrack value)
        {
            s_track = value;
        }

        private sealed partial class KeyGesture : InputGesture
        {
            private bool _isHorizontal;
            private Key _reverseKey;
            private Key _key;

            /// <summary>
            /// Keeps the key to match in normal direction and the key to match when the slider is
            /// reversed.
            /// </summary>
            public KeyGesture(Key key, Key reverseKey, bool isHorizontal)
            {
                _key = key;
                _reverseKey = reverseKey;
                _isHorizontal = isHorizontal;
            }

            public override bool Matches(object sender, InputEventArgs e)
            {
                // The gesture matches only when no modifier key is held. _key matches when
                // IsReversed is false, and _reverseKey matches when it is true.
                if (e is KeyEventArgs keyEventArgs && sender is QuadSlider slider && Keyboard.Modifiers == ModifierKeys.None)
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
                // Anything other than key input from a QuadSlider, input with a modifier held, or
                // an unrelated key does not match.
                return false;
            }
        }
    }
}
