/*
 * Keeps a range from Minimum to Maximum consistent with a selected span from MinValue to MaxValue
 * inside it, all held as WPF dependency properties whose change callbacks clamp the related values
 * by hand. An outside change records the requested value in a Pending field, then calls the Coerce
 * methods. Those methods may write properties again, which re-enters the callbacks, so updateDepth
 * counts the nesting and only the outermost call snapshots old values and sends notifications.
 * Because requests are remembered, a value clamped by a narrow range goes back to what was asked
 * once the range widens. Span values snap to multiples of FrameRate when it is non-zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{

    /// <summary>
    /// Subclasses inherit the range state and can override the four On...Changed hooks.
    /// OnMinValueChanged and OnMaxValueChanged are what raise the events, so an override must call
    /// the base method or the events stop firing.
    /// </summary>
    public abstract class DoubleRangeBase : Control
    {
        /// <summary>
        /// A step size that OnLargeChangePropertyChanged accepts only when it is finite and not
        /// negative.
        /// </summary>
        public double LargeChange
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.LargeChangeProperty);
            }
            set
            {
                base.SetValue(DoubleRangeBase.LargeChangeProperty, value);
            }
        }

        /// <summary>
        /// Subscriptions use a compare-and-swap loop rather than a lock.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> MinValueChanged
        {
            add
            {
                RoutedPropertyChangedEventHandler<double> prior = this.minValueChanged;
                RoutedPropertyChangedEventHandler<double> curr;
                do
                {
                    curr = prior;
                    RoutedPropertyChangedEventHandler<double> updated = (RoutedPropertyChangedEventHandler<double>)Delegate.Combine(curr, value);
                    // CompareExchange stores updated only if the field still holds curr. If
                    // another thread changed the field first, the returned value differs and the
                    // loop rebuilds from that newer list, so a concurrent subscription is not
                    // lost.
                    prior = System.Threading.Interlocked.CompareExchange(ref this.minValueChanged, updated, curr);
                }
                while (prior != curr);
            }
            remove
            {
                RoutedPropertyChangedEventHandler<double> prior = this.minValueChanged;
                RoutedPropertyChangedEventHandler<double> curr;
                do
                {
                    curr = prior;
                    // Delegate.Remove drops the last matching occurrence of value. A handler that
                    // was never added leaves the list unchanged.
                    RoutedPropertyChangedEventHandler<double> updated = (RoutedPropertyChangedEventHandler<double>)Delegate.Remove(curr, value);
                    prior = System.Threading.Interlocked.CompareExchange(ref this.minValueChanged, updated, curr);
                }
                while (prior != curr);
            }
        }

        /// <summary>
        /// Uses the same lock-free pattern as MinValueChanged, applied to maxValueChanged.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> MaxValueChanged
        {
            add
            {
                RoutedPropertyChangedEventHandler<double> prior = this.maxValueChanged;
                RoutedPropertyChangedEventHandler<double> curr;
                do
                {
                    curr = prior;
                    RoutedPropertyChangedEventHandler<double> updated = (RoutedPropertyChangedEventHandler<double>)Delegate.Combine(curr, value);
                    prior = System.Threading.Interlocked.CompareExchange(ref this.maxValueChanged, updated, curr);
                }
                while (prior != curr);
            }
            remove
            {
                RoutedPropertyChangedEventHandler<double> prior = this.maxValueChanged;
                RoutedPropertyChangedEventHandler<double> curr;
                do
                {
                    curr = prior;
                    RoutedPropertyChangedEventHandler<double> updated = (RoutedPropertyChangedEventHandler<double>)Delegate.Remove(curr, value);
                    prior = System.Threading.Interlocked.CompareExchange(ref this.maxValueChanged, updated, curr);
                }
                while (prior != curr);
            }
        }

        /// <summary>
        /// Example: with Minimum 0, asking for Maximum -5 clamps it to 0 while PendingMaximum stays
        /// -5. Lowering Minimum to -10 later runs this method again, -5 &gt;= -10 holds, and
        /// Maximum returns to -5.
        /// </summary>
        private void CoerceMaximum()
        {
            double minimum = this.Minimum;
            double maximum = this.Maximum;
            // A remembered request that differs from the current Maximum is put back once it no
            // longer falls below Minimum.
            if (!DoubleUtil.AreClose(this.PendingMaximum, maximum) && this.PendingMaximum >= minimum)
            {
                base.SetValue(DoubleRangeBase.MaximumProperty, this.PendingMaximum);
            }
            else
            {
                // Otherwise Maximum is only ever raised to Minimum here, never lowered.
                if (!(maximum >= minimum))
                {
                    base.SetValue(DoubleRangeBase.MaximumProperty, minimum);
                }
            }
        }

        /// <summary>
        /// Applies the requested MinValue if it lies within Minimum..Maximum and not above
        /// MaxValue. Otherwise it clamps the current MinValue.
        /// </summary>
        private void CoerceMinValue()
        {
            double minimum = this.Minimum;
            double maximum = this.Maximum;
            double maxValue = this.MaxValue;
            double minValue = this.MinValue;
            if (this.PendingMinValue >= minimum && this.PendingMinValue <= maximum && this.PendingMinValue <= maxValue)
            {
                double newMinValue = this.PendingMinValue;
                if (this.FrameRate != 0.0)
                {
                    // Snaps to the nearest frame. With FrameRate 0.04 and a request of 1.03: 1.03
                    // / 0.04 = 25.75, which rounds to 26, giving 1.04. Math.Round sends exact
                    // halves to the even whole number.
                    newMinValue = Math.Round(newMinValue / this.FrameRate) * this.FrameRate;
                }
                base.SetValue(DoubleRangeBase.MinValueProperty, newMinValue);
            }
            else
            {
                // Each test uses the value read on entry, so when several apply, the later write
                // wins. With Minimum 0, Maximum 10, MaxValue 4 and MinValue 12, both the Maximum
                // and MaxValue tests fire and MinValue ends at 4.
                if (minValue < minimum)
                {
                    base.SetValue(DoubleRangeBase.MinValueProperty, minimum);
                }
                if (minValue > maximum)
                {
                    base.SetValue(DoubleRangeBase.MinValueProperty, maximum);
                }
                if (minValue > maxValue)
                {
                    base.SetValue(DoubleRangeBase.MinValueProperty, maxValue);
                }
            }
        }

        /// <summary>
        /// Mirrors CoerceMinValue. A request is accepted if it lies within Minimum..Maximum and is
        /// not below MinValue; it is snapped to FrameRate the same way.
        /// </summary>
        private void CoerceMaxValue()
        {
            double minimum = this.Minimum;
            double maximum = this.Maximum;
            double minValue = this.MinValue;
            double maxValue = this.MaxValue;
            if (this.PendingMaxValue >= minimum && this.PendingMaxValue <= maximum && this.PendingMaxValue >= minValue)
            {
                double newMaxValue = this.PendingMaxValue;
                if (this.FrameRate != 0.0)
                {
                    newMaxValue = Math.Round(newMaxValue / this.FrameRate) * this.FrameRate;
                }
                base.SetValue(DoubleRangeBase.MaxValueProperty, newMaxValue);
            }
            else
            {
                // The checks run below-Minimum, then below-MinValue, then above-Maximum. The last
                // write that applies wins, so the Maximum cap takes precedence.
                if (maxValue < minimum)
                {
                    base.SetValue(DoubleRangeBase.MaxValueProperty, minimum);
                }
                if (maxValue < minValue)
                {
                    base.SetValue(DoubleRangeBase.MaxValueProperty, minValue);
                }
                if (maxValue > maximum)
                {
                    base.SetValue(DoubleRangeBase.MaxValueProperty, maximum);
                }
            }
        }

        /// <summary>
        /// A step must be finite and zero or greater.
        /// </summary>
        private static bool IsValidChange(object o)
        {
            return DoubleRangeBase.IsValidDoubleValue(o) && (double)o >= 0.0;
        }

        /// <summary>
        /// The unboxing cast expects a boxed double, and the check rejects NaN and both infinities.
        /// </summary>
        private static bool IsValidDoubleValue(object o)
        {
            double value = (double)o;
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        private static void OnLargeChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DoubleRangeBase.IsValidChange(e.NewValue))
            {
                throw new ArgumentException("", DoubleRangeBase.LargeChangeProperty.ToString());
            }
        }

        /// <summary>
        /// This hook is empty here. The callbacks call it only from the outermost change, and only
        /// when the final Maximum is not close to its value before that change.
        /// </summary>
        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
        }

        private static void OnMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DoubleRangeBase.IsValidDoubleValue(e.NewValue))
            {
                throw new ArgumentException("", DoubleRangeBase.MaximumProperty.ToString());
            }
            DoubleRangeBase doubleRangeBase = d as DoubleRangeBase;
            // Only an outside change (depth 0) records the request and snapshots. Nested writes
            // from the coercers re-enter here and must not overwrite them.
            if (doubleRangeBase.updateDepth == 0)
            {
                doubleRangeBase.PendingMaximum = (double)e.NewValue;
                doubleRangeBase.OldMaximum = (double)e.OldValue;
                doubleRangeBase.OldMinValue = doubleRangeBase.MinValue;
            }
            // This is read before coercion: Maximum has already changed at this point, but
            // MaxValue has not, so this is the MaxValue from before the change.
            double oldMaxValue = doubleRangeBase.MaxValue;
            doubleRangeBase.updateDepth++;
            // Order matters. Maximum is settled first, then MaxValue against it, then MinValue
            // against the final MaxValue, because CoerceMinValue reads MaxValue.
            doubleRangeBase.CoerceMaximum();
            doubleRangeBase.CoerceMaxValue();
            doubleRangeBase.CoerceMinValue();
            doubleRangeBase.updateDepth--;
            // Only the outermost call notifies, comparing the snapshots with the final values.
            // Nested writes therefore yield at most one report per property.
            if (doubleRangeBase.updateDepth == 0)
            {
                double maximum = doubleRangeBase.Maximum;
                if (!DoubleUtil.AreClose(doubleRangeBase.OldMaximum, maximum))
                {
                    doubleRangeBase.OnMaximumChanged(doubleRangeBase.OldMaximum, maximum);
                }
                double maxValue = doubleRangeBase.MaxValue;
                if (!DoubleUtil.AreClose(oldMaxValue, maxValue))
                {
                    doubleRangeBase.OnMaxValueChanged(oldMaxValue, maxValue);
                }
                double minValue = doubleRangeBase.MinValue;
                if (!DoubleUtil.AreClose(doubleRangeBase.OldMinValue, minValue))
                {
                    doubleRangeBase.OnMinValueChanged(doubleRangeBase.OldMinValue, minValue);
                }
            }
        }

        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
        }

        /// <summary>
        /// No pending Minimum is stored here; the new Minimum is taken as given. Maximum and the
        /// span are coerced around it, which can also restore values an earlier Minimum had
        /// clamped.
        /// </summary>
        private static void OnMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DoubleRangeBase.IsValidDoubleValue(e.NewValue))
            {
                throw new ArgumentException("", DoubleRangeBase.MinimumProperty.ToString());
            }
            DoubleRangeBase doubleRangeBase = d as DoubleRangeBase;
            if (doubleRangeBase.updateDepth == 0)
            {
                doubleRangeBase.OldMaximum = doubleRangeBase.Maximum;
                doubleRangeBase.OldMinValue = doubleRangeBase.MinValue;
            }
            double oldMaxValue = doubleRangeBase.MaxValue;
            doubleRangeBase.updateDepth++;
            doubleRangeBase.CoerceMaximum();
            doubleRangeBase.CoerceMaxValue();
            doubleRangeBase.CoerceMinValue();
            doubleRangeBase.updateDepth--;
            if (doubleRangeBase.updateDepth == 0)
            {
                // Unlike the others, this hook is called without a closeness check, using this
                // callback's own old and new values.
                doubleRangeBase.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
                double maximum = doubleRangeBase.Maximum;
                if (!DoubleUtil.AreClose(doubleRangeBase.OldMaximum, maximum))
                {
                    doubleRangeBase.OnMaximumChanged(doubleRangeBase.OldMaximum, maximum);
                }
                double maxValue = doubleRangeBase.MaxValue;
                if (!DoubleUtil.AreClose(oldMaxValue, maxValue))
                {
                    doubleRangeBase.OnMaxValueChanged(oldMaxValue, maxValue);
                }
                double minValue = doubleRangeBase.MinValue;
                if (!DoubleUtil.AreClose(doubleRangeBase.OldMinValue, minValue))
                {
                    doubleRangeBase.OnMinValueChanged(doubleRangeBase.OldMinValue, minValue);
                }
            }
        }

        /// <summary>
        /// Applies the same validation as LargeChange.
        /// </summary>
        private static void OnSmallChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DoubleRangeBase.IsValidChange(e.NewValue))
            {
                throw new ArgumentException("", DoubleRangeBase.SmallChangeProperty.ToString());
            }
        }

        /// <summary>
        /// Copying the field to a local before the null test means a handler removed on another
        /// thread cannot leave a null to invoke. Handlers are called directly on this control, not
        /// routed through the element tree.
        /// </summary>
        protected virtual void OnMinValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> handler = this.minValueChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        /// <summary>
        /// Only MinValue is coerced, since no other property's clamp reads it.
        /// </summary>
        private static void OnMinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DoubleRangeBase.IsValidDoubleValue(e.NewValue))
            {
                throw new ArgumentException("", DoubleRangeBase.MinValueProperty.ToString());
            }
            DoubleRangeBase doubleRangeBase = d as DoubleRangeBase;
            if (doubleRangeBase.updateDepth == 0)
            {
                // Remembering the request lets a later widening of Minimum..Maximum or MaxValue
                // restore it through CoerceMinValue.
                doubleRangeBase.PendingMinValue = (double)e.NewValue;
                doubleRangeBase.OldMinValue = (double)e.OldValue;
            }
            doubleRangeBase.updateDepth++;
            doubleRangeBase.CoerceMinValue();
            doubleRangeBase.updateDepth--;
            if (doubleRangeBase.updateDepth == 0)
            {
                double minValue = doubleRangeBase.MinValue;
                if (!DoubleUtil.AreClose(doubleRangeBase.OldMinValue, minValue))
                {
                    doubleRangeBase.OnMinValueChanged(doubleRangeBase.OldMinValue, minValue);
                }
            }
        }

        protected virtual void OnMaxValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> handler = this.maxValueChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        private static void OnMaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!DoubleRangeBase.IsValidDoubleValue(e.NewValue))
            {
                throw new ArgumentException("", DoubleRangeBase.MaxValueProperty.ToString());
            }
            // Mirrors OnMinValuePropertyChanged but coerces only MaxValue.
            DoubleRangeBase doubleRangeBase = d as DoubleRangeBase;
            if (doubleRangeBase.updateDepth == 0)
            {
                doubleRangeBase.PendingMaxValue = (double)e.NewValue;
                // In this method, OldMinValue holds the MaxValue from before the outside change.
                // That snapshot is what is compared with the final MaxValue and passed as the old
                // value.
                doubleRangeBase.OldMinValue = (double)e.OldValue;
            }
            doubleRangeBase.updateDepth++;
            doubleRangeBase.CoerceMaxValue();
            doubleRangeBase.updateDepth--;
            if (doubleRangeBase.updateDepth == 0)
            {
                double maxValue = doubleRangeBase.MaxValue;
                if (!DoubleUtil.AreClose(doubleRangeBase.OldMinValue, maxValue))
                {
                    doubleRangeBase.OnMaxValueChanged(doubleRangeBase.OldMinValue, maxValue);
                }
            }
        }

        public double Maximum
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.MaximumProperty);
            }
            set
            {
                // The request is also recorded here because SetValue with an unchanged value runs
                // no callback. Assigning the currently clamped Maximum still replaces the old
                // request, so it will not be restored later.
                if (this.updateDepth == 0)
                {
                    this.PendingMaximum = value;
                }
                base.SetValue(DoubleRangeBase.MaximumProperty, value);
            }
        }

        /// <summary>
        /// The step that accepted span requests snap to; 0, the default, turns snapping off. This
        /// property has no change callback, so current values are not re-snapped until they are
        /// next coerced.
        /// </summary>
        public double FrameRate
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.FrameRateProperty);
            }
            set
            {
                base.SetValue(DoubleRangeBase.FrameRateProperty, value);
            }
        }

        public double Minimum
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.MinimumProperty);
            }
            set
            {
                if (this.updateDepth == 0)
                {
                    this.PendingMinimum = value;
                }
                base.SetValue(DoubleRangeBase.MinimumProperty, value);
            }
        }

        public double SmallChange
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.SmallChangeProperty);
            }
            set
            {
                base.SetValue(DoubleRangeBase.SmallChangeProperty, value);
            }
        }

        /// <summary>
        /// The lower end of the selected span. The setter records the request for the same reason
        /// as Maximum's setter.
        /// </summary>
        public double MinValue
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.MinValueProperty);
            }
            set
            {
                if (this.updateDepth == 0)
                {
                    this.PendingMinValue = value;
                }
                base.SetValue(DoubleRangeBase.MinValueProperty, value);
            }
        }

        /// <summary>
        /// The upper end of the selected span, kept within Minimum..Maximum and not below MinValue.
        /// </summary>
        public double MaxValue
        {
            get
            {
                return (double)base.GetValue(DoubleRangeBase.MaxValueProperty);
            }
            set
            {
                if (this.updateDepth == 0)
                {
                    this.PendingMaxValue = value;
                }
                base.SetValue(DoubleRangeBase.MaxValueProperty, value);
            }
        }

        /// <summary>
        /// With the defaults, the range runs from 0 to 1 and the span covers all of it.
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(1.0, OnLargeChangePropertyChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(1.0, OnMaximumPropertyChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(0.0, OnMinimumPropertyChanged));

        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(0.1, OnSmallChangePropertyChanged));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(0.0, OnMinValuePropertyChanged));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(1.0, OnMaxValuePropertyChanged));

        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(DoubleRangeBase), new PropertyMetadata(0.0));

        /// <summary>
        /// Maximum at the start of the outermost change, compared with the final Maximum when
        /// notifying.
        /// </summary>
        internal double OldMaximum;

        /// <summary>
        /// MinValue at the start of the outermost change; OnMaxValuePropertyChanged stores the old
        /// MaxValue here instead.
        /// </summary>
        internal double OldMinValue;

        /// <summary>
        /// The number of change callbacks currently running on this instance; 0 means the next
        /// change comes from outside.
        /// </summary>
        internal int updateDepth;

        /// <summary>
        /// The last requested Maximum, which CoerceMaximum restores when Minimum allows.
        /// </summary>
        internal double PendingMaximum;

        internal double PendingMinValue;

        /// <summary>
        /// Starts at MaxValue's registered default. For example, setting Maximum to 5 on a fresh
        /// control leaves MaxValue at 1 instead of pulling it to 0.
        /// </summary>
        internal double PendingMaxValue = 1.0;

        internal double PendingMinimum;

        /// <summary>
        /// Backing lists for the two events, swapped atomically by the accessors above.
        /// </summary>
        private RoutedPropertyChangedEventHandler<double> minValueChanged;

        private RoutedPropertyChangedEventHandler<double> maxValueChanged;
    }
}
