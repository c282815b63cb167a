/*
 * Keeps an int Value inside Minimum..Maximum through WPF coercion. Changing Minimum re-coerces
 * Maximum and then Value, and changing Maximum re-coerces Value. Each effective change of Value
 * runs the virtual OnValueChanged, which raises the routed ValueChanged. Derived controls react to
 * range changes by overriding the three protected hooks, which run after coercion.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls.Primitives
{
    /// <summary>
    /// An int value kept between Minimum and Maximum, the int twin of RangeBase: Maximum is coerced
    /// to at least Minimum and Value into the range; ValueChanged is raised on every change.
    /// </summary>
    public abstract class IntRangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(IntRangeBase), new FrameworkPropertyMetadata(0, OnMinimumChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(IntRangeBase), new FrameworkPropertyMetadata(100, OnMaximumChanged, CoerceMaximum));

        /// <summary>
        /// Value binds two-way by default and is kept in the navigation journal.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(IntRangeBase), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, OnValueChanged, ConstrainToRange));

        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(nameof(SmallChange), typeof(int), typeof(IntRangeBase), new FrameworkPropertyMetadata(1));

        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(nameof(LargeChange), typeof(int), typeof(IntRangeBase), new FrameworkPropertyMetadata(10));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(IntRangeBase));

        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int SmallChange
        {
            get { return (int)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        public int LargeChange
        {
            get { return (int)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        protected virtual void OnMinimumChanged(int oldMinimum, int newMinimum)
        {
        }

        protected virtual void OnMaximumChanged(int oldMaximum, int newMaximum)
        {
        }

        /// <summary>
        /// An override that skips the base call stops ValueChanged from being raised.
        /// </summary>
        protected virtual void OnValueChanged(int oldValue, int newValue)
        {
            RaiseEvent(new RoutedPropertyChangedEventArgs<int>(oldValue, newValue, ValueChangedEvent));
        }

        /// <summary>
        /// Maximum is coerced first so Value is then clamped against the updated Maximum.
        /// CoerceValue starts again from the value last set, so a Maximum of 100 pushed up to 150
        /// by Minimum 150 returns to 100 when Minimum drops back to 0.
        /// </summary>
        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntRangeBase range = (IntRangeBase)d;
            range.CoerceValue(MaximumProperty);
            range.CoerceValue(ValueProperty);
            range.OnMinimumChanged((int)e.OldValue, (int)e.NewValue);
        }

        private static object CoerceMaximum(DependencyObject d, object value)
        {
            int minimum = ((IntRangeBase)d).Minimum;
            // Maximum never falls below Minimum: with Minimum 10, a Maximum of 5 reads back as 10.
            return (int)value < minimum ? minimum : value;
        }

        private static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IntRangeBase range = (IntRangeBase)d;
            range.CoerceValue(ValueProperty);
            range.OnMaximumChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Minimum is checked first. Since Maximum is never below Minimum, the two checks can't
        /// conflict. Example: with range 10..20, 25 becomes 20 and 5 becomes 10.
        /// </summary>
        private static object ConstrainToRange(DependencyObject d, object value)
        {
            IntRangeBase range = (IntRangeBase)d;
            int v = (int)value;
            if (v < range.Minimum)
                return range.Minimum;
            if (v > range.Maximum)
                return range.Maximum;
            return value;
        }

        /// <summary>
        /// WPF calls this only when the effective value changes. Setting 25 on a Value already
        /// coerced to 20 raises no event.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IntRangeBase)d).OnValueChanged((int)e.OldValue, (int)e.NewValue);
        }
    }
}
