/*
 * A Spinner with a Header string and a HeaderTemplate, using its own default style key and showing
 * the slider by default. When Header changes and the control's tooltip is a ToolTip object, the
 * new header text is passed to StyleService.SetHeader for that tooltip.
 */
using System.Windows;
using System.Windows.Controls;


namespace Calretec.Controls;

public class HeaderedSpinner : Spinner
{
    static HeaderedSpinner()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedSpinner), new FrameworkPropertyMetadata(typeof(HeaderedSpinner)));
        // Overrides only this type's default, so a HeaderedSpinner shows the slider unless
        // HasSlider is set to false.
        HasSliderProperty.OverrideMetadata(typeof(HeaderedSpinner), new PropertyMetadata(true));
    }

    public HeaderedSpinner()
        : base()
    {
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }

    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string),
            typeof(HeaderedSpinner), new PropertyMetadata(null, OnHeaderChanged));

    public string Header
    {
        get { return (string)GetValue(HeaderProperty); }
        set { SetValue(HeaderProperty, value); }
    }

    private static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as HeaderedSpinner).OnHeaderChanged((string)e.OldValue, (string)e.NewValue);
    }

    protected virtual void OnHeaderChanged(string oldValue, string newValue)
    {
        // A tooltip given as a plain string or other content is not a ToolTip, so it is left
        // unchanged. A ToolTip assigned after Header was set gets the text only on the next Header
        // change.
        if (ToolTipService.GetToolTip(this) is ToolTip toolTip)
            StyleService.SetHeader(toolTip, newValue);
    }

    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(nameof(HeaderTemplate), typeof(DataTemplate),
            typeof(HeaderedSpinner), new PropertyMetadata(null, OnHeaderTemplateChanged));


    public DataTemplate HeaderTemplate
    {
        get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
        set { SetValue(HeaderTemplateProperty, value); }
    }

    private static void OnHeaderTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as HeaderedSpinner).OnHeaderTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
    }

    protected virtual void OnHeaderTemplateChanged(DataTemplate oldValue, DataTemplate newValue)
    {
    }
}
