/*
 * A list of adjustment entries: separators, single rows, the group and section controls are used
 * as their own containers, and any other item is wrapped in a new AdjustmentItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

/// <summary>
/// Содержит коллекцию AdjustmentItem.
/// </summary>
public class AdjustmentItemsControl : ItemsControl
{
    static AdjustmentItemsControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AdjustmentItemsControl), new FrameworkPropertyMetadata(typeof(AdjustmentItemsControl)));
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is Separator or AdjustmentItem or AdjustmentItemGroup or UnnamedAdjustmentItemGroup or CheckableAdjustmentItemGroup or AdjustmentItemSection;
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new AdjustmentItem();
    }
}
