/*
 * Items control whose items are used directly as containers when they are a Separator,
 * AdjustmentItem or AdjustmentItemSection, while any other item is wrapped in a new
 * AdjustmentItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class UnnamedAdjustmentItemGroup : ItemsControl
    {
        static UnnamedAdjustmentItemGroup()
        {
            // Points the default style key at this type so that a theme style keyed by this type
            // is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UnnamedAdjustmentItemGroup), new FrameworkPropertyMetadata(typeof(UnnamedAdjustmentItemGroup)));
        }
        public UnnamedAdjustmentItemGroup()
        {
        }
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Separator || item is AdjustmentItem || item is AdjustmentItemSection;
        }
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AdjustmentItem();
        }
    }
}
