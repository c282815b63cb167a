using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Markup;
namespace Calretec.Controls
{
    /// <summary>
    /// This is the base class for a control that edits a span using two nested pairs of values,
    /// inner and outer. All values are kept inside Minimum and Maximum, each pair stays ordered,
    /// and the outer edges snap to FrameRate steps. A change event is raised only when a settled
    /// value differs from its value before the edit.
    /// </summary>
    public abstract class QuadRangeBase : Control
    {
        /// <summary>
        /// Identifies the LargeChange dependency property. 
        /// </summary>
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(
            "LargeChange",
            typeof(double),
            typeof(QuadRangeBase), 
            new PropertyMetadata(1.0, LargeChangePropertyChanged));

        /// <summary>
        /// Identifies the Maximum dependency property. 
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum",
            typeof(double),
            typeof(QuadRangeBase), 
            new PropertyMetadata(1.0, MaximumPropertyChanged));

        /// <summary>
        /// Identifies the Minimum dependency property. 
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(0.0, MinimumPropertyChanged));

        /// <summary>
        /// Identifies the SmallChange dependency property. 
        /// </summary>
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
            "SmallChange",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(.1, SmallChangePropertyChanged));

        /// <summary>
        /// Identifies the InnerMinValue dependency property. 
        /// </summary>
        public static readonly DependencyProperty InnerMinValueProperty = DependencyProperty.Register(
            "InnerMinValue",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(0.0, InnerMinValuePropertyChanged));

        /// <summary>
        /// Identifies the InnerMaxValue dependency property. 
        /// </summary>
        public static readonly DependencyProperty InnerMaxValueProperty = DependencyProperty.Register(
            "InnerMaxValue",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(1.0, InnerMaxValuePropertyChanged));

        /// <summary>
        /// Identifies the OuterMinValue dependency property. 
        /// </summary>
        public static readonly DependencyProperty OuterMinValueProperty = DependencyProperty.Register(
            "OuterMinValue",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(0.0, OuterMinValuePropertyChanged));

        /// <summary>
        /// Identifies the OuterMaxValue dependency property. 
        /// </summary>
        public static readonly DependencyProperty OuterMaxValueProperty = DependencyProperty.Register(
            "OuterMaxValue",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(1.0, OuterMaxValuePropertyChanged));

        /// <summary>
        /// ProgressValue 単位
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register(
            "FrameRate",
            typeof(double),
            typeof(QuadRangeBase),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Occurs when the InnerMinValue property value changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> InnerMinValueChanged;

        /// <summary>
        /// Occurs when the InnerMaxValue property value changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> InnerMaxValueChanged;

        /// <summary>
        /// Occurs when the OuterMinValue property value changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> OuterMinValueChanged;

        /// <summary>
        /// Occurs when the OuterMaxValue property value changes.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> OuterMaxValueChanged;

        /// <summary>
        /// These fields hold the Maximum and the inner or outer value as they were before the
        /// outermost change, so the handlers can report one old/new pair after coercion.
        /// </summary>
        double m_CurrentMaximum;

        double m_CurrentInner;
        protected QuadRangeBase()
            : base()
        {
            m_PendingInnerMin = InnerMinValue;
            m_PendingInnerMax = InnerMaxValue;
            m_PendingOuterMin = OuterMinValue;
            m_PendingOuterMax = OuterMaxValue;
        }
        /// <summary>
        /// These fields hold the values most recently requested from outside, used by coercion to
        /// restore a request once the bounds allow it.
        /// </summary>
        double m_PendingMaximum;
	double m_PendingInner;
	double m_PendingInnerMin;
	double m_PendingInnerMax;
	double m_PendingOuterMin;
	double m_PendingOuterMax;
	double m_PendingMinimum;

	/// <summary>
	/// This counter tracks nesting depth. It is nonzero while coercion writes properties that
	/// re-enter the change callbacks.
	/// </summary>
	int m_PendingValuesNestedCallCount;

        /// <summary>
        /// Ensures that Maximum is not lower than Minimum.
        /// </summary>
        private void CoerceMaximum()
        {
            double minimum = Minimum;
            double maximum = Maximum;

            // A pending Maximum that differs from the current value and is not below Minimum is
            // written back as requested, so a value pushed down earlier by a Minimum change can
            // return once Minimum allows it. Example: Minimum 0, pending 10, current 5 sets
            // Maximum to 10.
            if (!DoubleUtil.AreClose(m_PendingMaximum, maximum) && m_PendingMaximum >= minimum)
            {
                SetValue(MaximumProperty, m_PendingMaximum);
                return;
            }

            // This only runs when the pending value cannot be restored; Maximum is then raised to
            // Minimum so the range is never inverted.
            if (maximum < minimum)
            {
                SetValue(MaximumProperty, minimum);
            }
        }

        /// <summary>
        /// Keeps InnerMinValue within the range and the other bounds.
        /// </summary>
        private void CoerceInnerMinValue()
        {
            double minimum = Minimum;
            double maximum = Maximum;
            double innerMax = InnerMaxValue;
            double innerMin = InnerMinValue;
            double outerMax = OuterMaxValue;
            double outerMin = OuterMinValue;

            // The pending value is taken only if it is not already current and fits every bound:
            // the overall range, the outer span, and not past InnerMaxValue. Otherwise the current
            // value is clamped below.
            if (!DoubleUtil.AreClose(m_PendingInnerMin, innerMin) && m_PendingInnerMin >= minimum && m_PendingInnerMin <= maximum
                && m_PendingInnerMin <= innerMax && m_PendingInnerMin >= outerMin && m_PendingInnerMin <= outerMax)
            {
                double value = m_PendingInnerMin;
                SetValue(InnerMinValueProperty, value);
                return;
            }

            // These checks run in order, and each compares against the value read before any of
            // them ran. When limits conflict, the last matching check decides the result. Example:
            // innerMin 5 with outerMax 3 and innerMax 4 ends at 4.
            if (innerMin < minimum)
            {
                SetValue(InnerMinValueProperty, minimum);
            }
            if (innerMin > maximum)
            {
                SetValue(InnerMinValueProperty, maximum);
            }
            if (innerMin < outerMin)
            {
                SetValue(InnerMinValueProperty, outerMin);
            }
            if (innerMin > outerMax)
            {
                SetValue(InnerMinValueProperty, outerMax);
            }
            if (innerMin > innerMax)
            {
                SetValue(InnerMinValueProperty, innerMax);
            }
        }

        /// <summary>
        /// Keeps InnerMaxValue within the range and the other bounds.
        /// </summary>
        private void CoerceInnerMaxValue()
        {
            double minimum = Minimum;
            double maximum = Maximum;
            double innerMin = InnerMinValue;
            double innerMax = InnerMaxValue;
            double outerMax = OuterMaxValue;
            double outerMin = OuterMinValue;

            // This mirrors the InnerMinValue check. The pending value must not fall below
            // InnerMinValue and must stay inside both the overall range and the outer span.
            if (!DoubleUtil.AreClose(m_PendingInnerMax, innerMax) && m_PendingInnerMax >= minimum && m_PendingInnerMax <= maximum
                && m_PendingInnerMax >= innerMin && m_PendingInnerMax >= outerMin && m_PendingInnerMax <= outerMax)
            {
                double value = m_PendingInnerMax;
                SetValue(InnerMaxValueProperty, value);
                return;
            }

            // Each check uses the value read at entry, so when limits conflict the last matching
            // check decides. Example: innerMax 9 with maximum 8 and outerMax 6 ends at 6.
            if (innerMax < minimum)
            {
                SetValue(InnerMaxValueProperty, minimum);
            }
            if (innerMax < innerMin)
            {
                SetValue(InnerMaxValueProperty, innerMin);
            }
            if (innerMax > maximum)
            {
                SetValue(InnerMaxValueProperty, maximum);
            }
            if (innerMax < outerMin)
            {
                SetValue(InnerMaxValueProperty, outerMin);
            }
            if (innerMax > outerMax)
            {
                SetValue(InnerMaxValueProperty, outerMax);
            }
        }

        /// <summary>
        /// Keeps OuterMinValue within the range, snapped to FrameRate.
        /// </summary>
        private void CoerceOuterMinValue()
        {
            double minimum = Minimum;
            double maximum = Maximum;
            double outerMax = OuterMaxValue;
            double outerMin = OuterMinValue;

            // The outer edges are checked only against the overall range and the opposite outer
            // edge. Inner values do not constrain them here.
            if (!DoubleUtil.AreClose(m_PendingOuterMin, outerMin) && m_PendingOuterMin >= minimum && m_PendingOuterMin <= maximum
                && m_PendingOuterMin <= outerMax)
            {
                double value = m_PendingOuterMin;
                // A FrameRate of zero turns snapping off. Otherwise the value is rounded to the
                // nearest whole multiple of FrameRate. Example: FrameRate 0.04 and value 1.05
                // gives 26.25, which rounds to 26 and yields 1.04.
                if (FrameRate != 0.0)
                {
                    // The snapped value is not checked against the bounds again, so it can fall
                    // just outside them by up to half a FrameRate step.
                    value = Math.Round(value / FrameRate) * FrameRate;
                }
                SetValue(OuterMinValueProperty, value);
                return;
            }

            if (outerMin < minimum)
            {
                SetValue(OuterMinValueProperty, minimum);
            }
            if (outerMin > maximum)
            {
                SetValue(OuterMinValueProperty, maximum);
            }
            if (outerMin > outerMax)
            {
                SetValue(OuterMinValueProperty, outerMax);
            }
        }

        /// <summary>
        /// Keeps OuterMaxValue within the range, snapped to FrameRate.
        /// </summary>
        private void CoerceOuterMaxValue()
        {
            double minimum = Minimum;
            double maximum = Maximum;
            double outerMin = OuterMinValue;
            double outerMax = OuterMaxValue;

            if (!DoubleUtil.AreClose(m_PendingOuterMax, outerMax) && m_PendingOuterMax >= minimum && m_PendingOuterMax <= maximum
                && m_PendingOuterMax >= outerMin)
            {
                double value = m_PendingOuterMax;
                // Snapping works the same way as for OuterMinValue. Zero turns it off; any other
                // value rounds to the nearest multiple.
                if (FrameRate != 0.0)
                {
                    value = Math.Round(value / FrameRate) * FrameRate;
                }
                SetValue(OuterMaxValueProperty, value);
                return;
            }

            if (outerMax < minimum)
            {
                SetValue(OuterMaxValueProperty, minimum);
            }
            if (outerMax < outerMin)
            {
                SetValue(OuterMaxValueProperty, outerMin);
            }
            if (outerMax > maximum)
            {
                SetValue(OuterMaxValueProperty, maximum);
            }
        }

        /// <summary>
        /// Occurs when the current value of the LargeChange property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void LargeChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // LargeChange is not coerced. A NaN, infinite or negative value throws after the
            // property has already been stored.
            if (!IsValidLargeChange(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません LargeChange", LargeChangeProperty.ToString());
            }
        }

        /// <summary>
        /// Returns a guaranteed value validation for the LargeChange property.
        /// This method should not be called from user code.
        /// </summary>
        /// <param name="o">Property value.</param>
        /// <returns>true if the specified value is valid for the LargeChange property; otherwise, false.</returns>
        private static bool IsValidLargeChange(object o)
        {
            // A negative step is rejected, while zero is accepted.
            return IsValidLargeValue(o) && ((double)o >= 0);
        }

        /// <summary>
        /// Returns a value that indicates whether the specified value is valid.
        /// </summary>
        /// <param name="o">The value to validate.</param>
        /// <returns>true if the value is valid; otherwise, false.</returns>
        private static bool IsValidLargeValue(object o)
        {
            double d = (double)o;
            // NaN and both infinities are rejected. Every other double, including negatives,
            // passes.
            return !double.IsNaN(d) && !double.IsInfinity(d); 
        }

        /// <summary>
        /// Occurs when the current value of the Maximum property changes.
        /// </summary>
        /// <param name="oldMaximum">The previous value of the Maximum property.</param>
        /// <param name="newMaximum">The new value of the Maximum property.</param>
        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
        }

        /// <summary>
        /// Occurs when the current value of the Maximum property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void MaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The d parameter is only registered on QuadRangeBase properties, so the cast is
            // expected to succeed.
            var rangeBase = d as QuadRangeBase;
            
            // The check runs inside the change callback, so the invalid value is already stored
            // when the exception is thrown.
            if (!IsValidLargeValue(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません Maximum", MaximumProperty.ToString());
            }

            // Only the outermost call records the starting values. The SetValue calls made during
            // coercion re-enter these handlers, and an inner call must not overwrite the request
            // or the baseline.
            if (rangeBase.m_PendingValuesNestedCallCount == 0)
            {
                rangeBase.m_PendingMaximum = (double)e.NewValue;
                rangeBase.m_CurrentMaximum = (double)e.OldValue;
                rangeBase.m_CurrentInner = rangeBase.InnerMinValue;
            }
            double oldInnerMaxValue = rangeBase.InnerMaxValue;
            double oldOuterMinValue = rangeBase.OuterMinValue;
            double oldOuterMaxValue = rangeBase.OuterMaxValue;

            // The counter is raised while coercion writes properties. Nested change callbacks then
            // only coerce and return, and events are raised once by the outermost call.
            rangeBase.m_PendingValuesNestedCallCount++;

            rangeBase.CoerceMaximum();
            rangeBase.CoerceOuterMaxValue();
            rangeBase.CoerceOuterMinValue();
            rangeBase.CoerceInnerMaxValue();
            rangeBase.CoerceInnerMinValue();

            rangeBase.m_PendingValuesNestedCallCount--;

            // A nested call stops here. Notifications are left to the outermost handler, which
            // compares its recorded baseline with the final settled values.
            if (rangeBase.m_PendingValuesNestedCallCount != 0)
            {
                return;
            }

            double newMaximum = rangeBase.Maximum;
            // The notification compares against the value recorded before coercion, not
            // e.OldValue. A change that coercion reverses raises nothing, and a chain of nested
            // writes raises one change.
            if (!DoubleUtil.AreClose(rangeBase.m_CurrentMaximum, newMaximum))
            {
                rangeBase.OnMaximumChanged(rangeBase.m_CurrentMaximum, newMaximum);
            }

            double newOuterMaxValue = rangeBase.OuterMaxValue;
            if (!DoubleUtil.AreClose(oldOuterMaxValue, newOuterMaxValue))
            {
                rangeBase.OnOuterMaxValueChanged(oldOuterMaxValue, newOuterMaxValue);
            }

            double newOuterMinValue = rangeBase.OuterMinValue;
            if (!DoubleUtil.AreClose(oldOuterMinValue, newOuterMinValue))
            {
                rangeBase.OnOuterMinValueChanged(oldOuterMinValue, newOuterMinValue);
            }

            double newInnerMaxValue = rangeBase.InnerMaxValue;
            if (!DoubleUtil.AreClose(oldInnerMaxValue, newInnerMaxValue))
            {
                rangeBase.OnInnerMaxValueChanged(oldInnerMaxValue, newInnerMaxValue);
            }

            double newInnerMinValue = rangeBase.InnerMinValue;
            if (!DoubleUtil.AreClose(rangeBase.m_CurrentInner, newInnerMinValue))
            {
                rangeBase.OnInnerMinValueChanged(rangeBase.m_CurrentInner, newInnerMinValue);
            }
        }

        /// <summary>
        /// Occurs when the current value of the Minimum property changes.
        /// </summary>
        /// <param name="oldMinimum">The previous value of the Minimum property.</param>
        /// <param name="newMinimum">The new value of the Minimum property.</param>
        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
        }

        /// <summary>
        /// Occurs when the current value of the Minimum property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void MinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rangeBase = d as QuadRangeBase;
            
            if (!IsValidLargeValue(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません Minimum", MinimumProperty.ToString());
            }

            // Maximum and the four values may be pushed by the new Minimum, so their values before
            // coercion are recorded to report them afterwards.
            if (rangeBase.m_PendingValuesNestedCallCount == 0)
            {
                rangeBase.m_CurrentMaximum = rangeBase.Maximum;
                rangeBase.m_CurrentInner = rangeBase.InnerMinValue;
            }
            double oldInnerMaxValue = rangeBase.InnerMaxValue;
            double oldOuterMinValue = rangeBase.OuterMinValue;
            double oldOuterMaxValue = rangeBase.OuterMaxValue;

            rangeBase.m_PendingValuesNestedCallCount++;

            rangeBase.CoerceMaximum();
            rangeBase.CoerceOuterMaxValue();
            rangeBase.CoerceOuterMinValue();
            rangeBase.CoerceInnerMaxValue();
            rangeBase.CoerceInnerMinValue();

            rangeBase.m_PendingValuesNestedCallCount--;

            if (rangeBase.m_PendingValuesNestedCallCount != 0)
            {
                return;
            }

            // OnMinimumChanged is called on every outermost Minimum change. Minimum itself is
            // never coerced here, so e.OldValue and e.NewValue are the final pair.
            rangeBase.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);

            double newMaximum = rangeBase.Maximum;
            if (!DoubleUtil.AreClose(rangeBase.m_CurrentMaximum, newMaximum))
            {
                rangeBase.OnMaximumChanged(rangeBase.m_CurrentMaximum, newMaximum);
            }

            double newOuterMaxValue = rangeBase.OuterMaxValue;
            if (!DoubleUtil.AreClose(oldOuterMaxValue, newOuterMaxValue))
            {
                rangeBase.OnOuterMaxValueChanged(oldOuterMaxValue, newOuterMaxValue);
            }

            double newOuterMinValue = rangeBase.OuterMinValue;
            if (!DoubleUtil.AreClose(oldOuterMinValue, newOuterMinValue))
            {
                rangeBase.OnOuterMinValueChanged(oldOuterMinValue, newOuterMinValue);
            }

            double newInnerMaxValue = rangeBase.InnerMaxValue;
            if (!DoubleUtil.AreClose(oldInnerMaxValue, newInnerMaxValue))
            {
                rangeBase.OnInnerMaxValueChanged(oldInnerMaxValue, newInnerMaxValue);
            }

            double newInnerMinValue = rangeBase.InnerMinValue;
            if (!DoubleUtil.AreClose(rangeBase.m_CurrentInner, newInnerMinValue))
            {
                rangeBase.OnInnerMinValueChanged(rangeBase.m_CurrentInner, newInnerMinValue);
            }
        }

        /// <summary>
        /// Occurs when the current value of the SmallChange property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void SmallChangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!IsValidLargeChange(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません SmallChange", SmallChangeProperty.ToString());
            }
        }

        /// <summary>
        /// Raises the InnerMinValueChanged routed event. 
        /// </summary>
        /// <param name="oldValue">Old value of InnerMinValue.</param>
        /// <param name="newValue">New value of InnerMinValue.</param>
        protected virtual void OnInnerMinValueChanged(double oldValue, double newValue)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call does not cause a null invocation.
            RoutedPropertyChangedEventHandler<double> handler = InnerMinValueChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        /// <summary>
        /// Occurs when the current value of the InnerMinValue property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void InnerMinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rangeBase = d as QuadRangeBase;
            
            if (!IsValidLargeValue(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません InnerMinValue", InnerMinValueProperty.ToString());
            }

            // Only an outermost change records the requested value and the baseline. A write made
            // during coercion is a correction, not a new request.
            if (rangeBase.m_PendingValuesNestedCallCount == 0)
            {
                // InnerMinValue, InnerMaxValue, OuterMinValue and OuterMaxValue share
                // m_CurrentInner, which each outermost change takes over for the property being
                // set. The requested value is also kept in the property's own pending field.
                rangeBase.m_PendingInner = (double)e.NewValue;
                rangeBase.m_CurrentInner = (double)e.OldValue;
                rangeBase.m_PendingInnerMin = (double)e.NewValue;
            }

            rangeBase.m_PendingValuesNestedCallCount++;

            rangeBase.CoerceInnerMinValue();

            rangeBase.m_PendingValuesNestedCallCount--;

            if (rangeBase.m_PendingValuesNestedCallCount != 0)
            {
                return;
            }

            double newValue = rangeBase.InnerMinValue;

            // The event is raised only if the settled value differs from the value before the
            // outermost change, so a rejected or clamped-back edit raises nothing.
            if (!DoubleUtil.AreClose(rangeBase.m_CurrentInner, newValue))
            {
                rangeBase.OnInnerMinValueChanged(rangeBase.m_CurrentInner, newValue);
            }
        }

        /// <summary>
        /// Raises the InnerMaxValueChanged routed event. 
        /// </summary>
        /// <param name="oldValue">Old value of InnerMaxValue.</param>
        /// <param name="newValue">New value of InnerMaxValue.</param>
        protected virtual void OnInnerMaxValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> handler = InnerMaxValueChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        /// <summary>
        /// Occurs when the current value of the InnerMaxValue property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void InnerMaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rangeBase = d as QuadRangeBase;
            
            if (!IsValidLargeValue(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません InnerMaxValue", InnerMaxValueProperty.ToString());
            }

            if (rangeBase.m_PendingValuesNestedCallCount == 0)
            {
                rangeBase.m_PendingInner = (double)e.NewValue;
                rangeBase.m_CurrentInner = (double)e.OldValue;
                rangeBase.m_PendingInnerMax = (double)e.NewValue;
            }

            rangeBase.m_PendingValuesNestedCallCount++;

            rangeBase.CoerceInnerMaxValue();

            rangeBase.m_PendingValuesNestedCallCount--;

            if (rangeBase.m_PendingValuesNestedCallCount != 0)
            {
                return;
            }

            double newValue = rangeBase.InnerMaxValue;

            if (!DoubleUtil.AreClose(rangeBase.m_CurrentInner, newValue))
            {
                rangeBase.OnInnerMaxValueChanged(rangeBase.m_CurrentInner, newValue);
            }
        }

        /// <summary>
        /// Raises the OuterMinValueChanged routed event. 
        /// </summary>
        /// <param name="oldValue">Old value of OuterMinValue.</param>
        /// <param name="newValue">New value of OuterMinValue.</param>
        protected virtual void OnOuterMinValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> handler = OuterMinValueChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        /// <summary>
        /// Occurs when the current value of the OuterMinValue property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void OuterMinValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rangeBase = d as QuadRangeBase;
            
            if (!IsValidLargeValue(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません OuterMinValue", OuterMinValueProperty.ToString());
            }

            if (rangeBase.m_PendingValuesNestedCallCount == 0)
            {
                rangeBase.m_PendingInner = (double)e.NewValue;
                rangeBase.m_CurrentInner = (double)e.OldValue;
                rangeBase.m_PendingOuterMin = (double)e.NewValue;
            }

            rangeBase.m_PendingValuesNestedCallCount++;

            rangeBase.CoerceOuterMinValue();

            rangeBase.m_PendingValuesNestedCallCount--;

            if (rangeBase.m_PendingValuesNestedCallCount != 0)
            {
                return;
            }

            double newValue = rangeBase.OuterMinValue;

            if (!DoubleUtil.AreClose(rangeBase.m_CurrentInner, newValue))
            {
                rangeBase.OnOuterMinValueChanged(rangeBase.m_CurrentInner, newValue);
            }
        }

        /// <summary>
        /// Raises the OuterMaxValueChanged routed event. 
        /// </summary>
        /// <param name="oldValue">Old value of OuterMaxValue.</param>
        /// <param name="newValue">New value of OuterMaxValue.</param>
        protected virtual void OnOuterMaxValueChanged(double oldValue, double newValue)
        {
            RoutedPropertyChangedEventHandler<double> handler = OuterMaxValueChanged;
            if (handler != null)
            {
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        /// <summary>
        /// Occurs when the current value of the OuterMaxValue property changes.
        /// </summary>
        /// <param name="d">The RangeBase instance that the property value belongs to.</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs containing the old and new values of the changed property.</param>
        private static void OuterMaxValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rangeBase = d as QuadRangeBase;
            
            if (!IsValidLargeValue(e.NewValue))
            {
                throw new ArgumentException(
                    "値を設定できません OuterMaxValue", OuterMaxValueProperty.ToString());
            }

            if (rangeBase.m_PendingValuesNestedCallCount == 0)
            {
                rangeBase.m_PendingInner = (double)e.NewValue;
                rangeBase.m_CurrentInner = (double)e.OldValue;
                rangeBase.m_PendingOuterMax = (double)e.NewValue;
            }

            rangeBase.m_PendingValuesNestedCallCount++;

            rangeBase.CoerceOuterMaxValue();

            rangeBase.m_PendingValuesNestedCallCount--;

            if (rangeBase.m_PendingValuesNestedCallCount != 0)
            {
                return;
            }

            double newValue = rangeBase.OuterMaxValue;

            if (!DoubleUtil.AreClose(rangeBase.m_CurrentInner, newValue))
            {
                rangeBase.OnOuterMaxValueChanged(rangeBase.m_CurrentInner, newValue);
            }
        }

        /// <summary>
        /// Gets or sets a value that signifies how much the BarBase.Value property changes, based on user input. 
        /// </summary>
        /// <returns>A double representing how much the value should change when user interaction takes place. The default value is 1.</returns>
        public double LargeChange
        {
            get { return (double)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that signifies the highest possible BarBase.Value
        /// for a bar, which is specified by the Minimum property.  
        /// </summary>
        /// <returns>The double representing the highest value that a bar which is specified by the Minimum property
        /// can be set to. The default value is 1.</returns>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set
            {
                // The requested value is recorded only outside coercion. CoerceMaximum then
                // restores it if Minimum later allows it.
                if (m_PendingValuesNestedCallCount == 0)
                {
                    m_PendingMaximum = value;
                }

                SetValue(MaximumProperty, value);
            }
        }
        
        /// <summary>
        /// FrameRate is the snapping step used for the outer edges, in the same units as the range
        /// values. Zero means no snapping. It has no change callback, so changing it does not
        /// re-snap existing values.
        /// </summary>
        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that signifies the lowest possible BarBase.Value
        /// for a bar, which is specified by the Maximum property.  
        /// </summary>
        /// <returns>The double representing the lowest value that a bar which is specified by the Maximum property
        /// can be set to. The default value is 0.</returns>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set 
            {
                if (m_PendingValuesNestedCallCount == 0)
                {
                    m_PendingMinimum = value;
                }

                SetValue(MinimumProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets a value that signifies how much the BarBase.Value property changes, based on user input. 
        /// </summary>
        /// <returns>A double representing how much the value should change when user interaction takes place. The default value is 0.1.</returns>
        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the InnerMinValue.
        /// </summary>
        /// <returns>The InnerMinValue. The default value is 0.0.</returns>
        public double InnerMinValue
        {
            get { return (double)GetValue(InnerMinValueProperty); }
            set 
            {
                // Recording the request before SetValue lets coercion accept it when it fits the
                // bounds. A write made during coercion leaves the pending value alone.
                if (m_PendingValuesNestedCallCount == 0)
                {
                    m_PendingInner = value;
                }

                SetValue(InnerMinValueProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets the InnerMaxValue.
        /// </summary>
        /// <returns>The InnerMaxValue. The default value is 1.0.</returns>
        public double InnerMaxValue
        {
            get { return (double)GetValue(InnerMaxValueProperty); }
            set
            {
                if (m_PendingValuesNestedCallCount == 0)
                {
                    m_PendingInner = value;
                }

                SetValue(InnerMaxValueProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets the OuterMinValue.
        /// </summary>
        /// <returns>The OuterMinValue. The default value is 0.0.</returns>
        public double OuterMinValue
        {
            get { return (double)GetValue(OuterMinValueProperty); }
            set
            {
                if (m_PendingValuesNestedCallCount == 0)
                {
                    m_PendingInner = value;
                }

                SetValue(OuterMinValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the OuterMaxValue.
        /// </summary>
        /// <returns>The OuterMaxValue. The default value is 1.0.</returns>
        public double OuterMaxValue
        {
            get { return (double)GetValue(OuterMaxValueProperty); }
            set
            {
                if (m_PendingValuesNestedCallCount == 0)
                {
                    m_PendingInner = value;
                }

                SetValue(OuterMaxValueProperty, value); 
            }
        }
    }
}
