/*
 * Shows the twelve month names of the current culture and keeps the selected index and Value one
 * apart in both directions. Picking an item writes Value, and setting Value moves the selection
 * and raises ValueChanged.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    /// <summary>
    /// A combo box of the month names of the current culture; Value is the month, 1 to 12.
    /// </summary>
    public class MonthComboBox : ComboBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(MonthComboBox), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<int>), typeof(MonthComboBox));

        public MonthComboBox()
        {
            // MonthNames has thirteen entries, the last one for thirteen-month calendars, so only
            // the first twelve are listed.
            foreach (string name in CultureInfo.CurrentCulture.DateTimeFormat.MonthNames.Take(12))
                this.Items.Add(name);
            this.SelectedIndex = 0;
        }

        public event RoutedPropertyChangedEventHandler<int> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // An index of -1 means nothing is selected; Value then keeps its last month.
            if (this.SelectedIndex >= 0)
                this.Value = this.SelectedIndex + 1;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthComboBox box = (MonthComboBox)d;
            int value = (int)e.NewValue;
            // Values outside 1..12 leave the selection as it is, but ValueChanged is still raised.
            // Writing back the index the box already has raises no second selection change, so the
            // two handlers don't loop.
            if (value >= 1 && value <= 12)
                box.SelectedIndex = value - 1;
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<int>((int)e.OldValue, value, ValueChangedEvent));
        }
    }
}
