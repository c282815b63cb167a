/*
 * A headed list of adjustment rows with an extra HeaderRight slot and optional Help. It uses the
 * same container rule as the group control, so separators and AdjustmentItem instances are shown
 * directly and other items are wrapped in an AdjustmentItem. Help becomes a ToolTip on the
 * PART_Content presenter, and the header text is passed to it through StyleService.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class AdjustmentItemSection : HeaderedItemsControl
{
    public static readonly DependencyProperty HeaderRightProperty = DependencyProperty.Register(
        nameof(HeaderRight),
        typeof(object),
        typeof(AdjustmentItemSection),
        new PropertyMetadata(null));
    public static readonly DependencyProperty HelpProperty = DependencyProperty.Register(
        nameof(Help),
        typeof(object),
        typeof(AdjustmentItemSection),
        new PropertyMetadata(null, OnHelpPropertyChanged));

    /// <summary>
    /// Filled in OnApplyTemplate; without a ContentPresenter named PART_Content in the template, no
    /// tooltip is ever attached.
    /// </summary>
    private ContentPresenter? _contentPresenter;
    
    static AdjustmentItemSection()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AdjustmentItemSection), new FrameworkPropertyMetadata(typeof(AdjustmentItemSection)));
    }

    public object? HeaderRight
    {
        get => GetValue(HeaderRightProperty);
        set => SetValue(HeaderRightProperty, value);
    }
    
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is Separator or AdjustmentItem;
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new AdjustmentItem();
    }
    
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        
        _contentPresenter = GetTemplateChild("PART_Content") as ContentPresenter;
        
        // If Help was set before the template was applied, the tooltip is created here, because
        // the change callback found no part then.
        if (_contentPresenter is null || Help is null)
            return;
        
        var tooltip = new ToolTip { Content = Help };
        StyleService.SetHeader(tooltip, Header as string);
        ToolTipService.SetToolTip(_contentPresenter, tooltip);
    }

    public object? Help
    {
        get => GetValue(HelpProperty);
        set => SetValue(HelpProperty, value);
    }
    
    private static void OnHelpPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((AdjustmentItemSection)d).OnHelpChanged(e.OldValue, e.NewValue);
    }
    
    protected virtual void OnHelpChanged(object? oldValue, object? newValue)
    {
        // Each change after the template is applied swaps in a new ToolTip; only a string header
        // is carried over, and other header types give null.
        if (_contentPresenter is null)
            return;
        
        var tooltip = new ToolTip { Content = newValue };
        StyleService.SetHeader(tooltip, Header as string);
        ToolTipService.SetToolTip(_contentPresenter, tooltip);
    }

    protected override void OnHeaderChanged(object oldHeader, object newHeader)
    {
        if (ToolTipService.GetToolTip(this) is ToolTip tooltip)
            StyleService.SetHeader(tooltip, newHeader as string);

        base.OnHeaderChanged(oldHeader, newHeader);
    }
}
