/*
 * A labeled adjustment row that stores Help, RightContent and a ContentLayout that defaults to
 * StarAuto. When Help is set, a ToolTip holding it is attached to the template part PART_Content.
 * Help can be set before or after the template is applied, so both OnApplyTemplate and the Help
 * change callback build that tooltip.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class AdjustmentItem : HeaderedContentControl
{
    public static readonly DependencyProperty HelpProperty = DependencyProperty.Register(
        nameof(Help),
        typeof(object),
        typeof(AdjustmentItem),
        new PropertyMetadata(null, OnHelpPropertyChanged));
    
    public static readonly DependencyProperty RightContentProperty = DependencyProperty.Register(
        nameof(RightContent),
        typeof(object),
        typeof(AdjustmentItem),
        new PropertyMetadata(null));
    
    public static readonly DependencyProperty ContentLayoutProperty = DependencyProperty.Register(
        nameof(ContentLayout),
        typeof(AdjustmentItemLayout),
        typeof(AdjustmentItem),
        new PropertyMetadata(AdjustmentItemLayout.StarAuto));
    
    /// <summary>
    /// Null until OnApplyTemplate runs, and still null if the template has no ContentPresenter
    /// named PART_Content.
    /// </summary>
    private ContentPresenter? _contentPresenter;
    
    static AdjustmentItem()
    {
        // Makes the control use the default style keyed to its own type rather than the
        // HeaderedContentControl style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(AdjustmentItem), new FrameworkPropertyMetadata(typeof(AdjustmentItem)));
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        
        _contentPresenter = GetTemplateChild("PART_Content") as ContentPresenter;
        
        // With no part there is nothing to attach to, and with no Help no tooltip is created at
        // this point.
        if (_contentPresenter is null || Help is null)
            return;
        
        var tooltip = new ToolTip { Content = Help };
        // Only a string header reaches the tooltip; any other header, such as a TextBlock, is
        // passed on as null.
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
        ((AdjustmentItem)d).OnHelpChanged(e.OldValue, e.NewValue);
    }
    
    protected virtual void OnHelpChanged(object? oldValue, object? newValue)
    {
        // Before the template exists this returns, and OnApplyTemplate attaches the tooltip later;
        // after that, each change replaces the tooltip with a new one, even when newValue is null.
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

    public object? RightContent
    {
        get => GetValue(RightContentProperty);
        set => SetValue(RightContentProperty, value);
    }
    
    public AdjustmentItemLayout ContentLayout
    {
        get => (AdjustmentItemLayout)GetValue(ContentLayoutProperty);
        set => SetValue(ContentLayoutProperty, value);
    }
}
