/*
 * A group of adjustment rows with two flags: IsExpanded, which starts true, and CanExpand, which
 * starts false; this class stores them but changes no behaviour from them. Separators and
 * AdjustmentItem instances are displayed as they are, while any other item gets a new
 * AdjustmentItem as its container.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class AdjustmentItemGroup : HeaderedItemsControl
{
    public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
        nameof(IsExpanded),
        typeof(bool),
        typeof(AdjustmentItemGroup),
        new PropertyMetadata(true, OnIsExpandedPropertyChanged));
    
    public static readonly DependencyProperty CanExpandProperty = DependencyProperty.Register(
        nameof(CanExpand),
        typeof(bool),
        typeof(AdjustmentItemGroup),
        new PropertyMetadata(default(bool)));
    
    static AdjustmentItemGroup()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AdjustmentItemGroup), new FrameworkPropertyMetadata(typeof(AdjustmentItemGroup)));
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        // Items of these two types are their own containers, so no AdjustmentItem wrapper is
        // generated for them.
        return item is Separator or AdjustmentItem;
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new AdjustmentItem();
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    private static void OnIsExpandedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((AdjustmentItemGroup)d).OnIsExpandedChanged((bool)e.OldValue, (bool)e.NewValue);
    }
    
    /// <summary>
    /// Called after every IsExpanded change, with the old and new values; the base version does
    /// nothing.
    /// </summary>
    protected virtual void OnIsExpandedChanged(bool oldValue, bool newValue)
    {
        
    }

    public bool CanExpand
    {
        get => (bool)GetValue(CanExpandProperty);
        set => SetValue(CanExpandProperty, value);
    }
}
