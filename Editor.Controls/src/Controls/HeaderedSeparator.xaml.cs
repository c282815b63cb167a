using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class HeaderedSeparator : Separator
{
    static HeaderedSeparator()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedSeparator), new FrameworkPropertyMetadata(typeof(HeaderedSeparator)));
        // Separators are disabled by default in WPF; overriding to true keeps the header from
        // being drawn greyed out.
        IsEnabledProperty.OverrideMetadata(typeof(HeaderedSeparator), new FrameworkPropertyMetadata(true));
    }

    /// <summary>
    /// Creates a separator with no header.
    /// </summary>
    public HeaderedSeparator()
        : base()
    {
    }

    /// <summary>
    /// Creates a separator.
    /// </summary>
    /// <param name="header">
    /// Text to be used as header of the separator.
    /// </param>
    public HeaderedSeparator(string header)
        : base()
    {
        this.Header = header;
    }

    /// <summary>
    /// Text shown by the separator's template; null means no header.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(HeaderedSeparator), new PropertyMetadata(null));

    public string Header
    {
        get { return (string)GetValue(HeaderProperty); }
        set { SetValue(HeaderProperty, value); }
    }

    /// <summary>
    /// Override to support specific behavior after template was applied.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
    }
}
