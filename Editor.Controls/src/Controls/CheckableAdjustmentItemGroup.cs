/*
 * A headered items control that wraps each item in an AdjustmentItem container, unless the item
 * already is a Separator or an AdjustmentItem. It carries a checkable state, IsChecked, which
 * defaults to true. Every change goes through a static callback into a virtual hook that does
 * nothing here, so a derived class can react by overriding it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class CheckableAdjustmentItemGroup : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(CheckableAdjustmentItemGroup), new PropertyMetadata(true, IsCheckedChanged));
        static CheckableAdjustmentItemGroup()
        {
            // Points the default style key at this type, so the theme style for
            // CheckableAdjustmentItemGroup is applied rather than the HeaderedItemsControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckableAdjustmentItemGroup), new FrameworkPropertyMetadata(typeof(CheckableAdjustmentItemGroup)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Separators and ready-made AdjustmentItems are placed as they are; any other item
            // gets an AdjustmentItem from GetContainerForItemOverride.
            return item is Separator || item is AdjustmentItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AdjustmentItem();
        }


        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// The dependency property callback is static, so it casts the sender back to the group and
        /// passes the old and new values to the instance hook.
        /// </summary>
        private static void IsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CheckableAdjustmentItemGroup).OnIsCheckedChanged((bool)e.OldValue, (bool)e.NewValue);
        }
        protected virtual void OnIsCheckedChanged(bool oldValue, bool newValue)
        {
        }
    }
}
