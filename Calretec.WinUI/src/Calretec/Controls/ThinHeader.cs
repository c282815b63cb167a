/*
 * A content control whose template, parsed from an inline XAML string at construction, puts a
 * caption-styled title line with a right-aligned close button over the content. The button's
 * visibility is read from ThinHeader_Button_CloseVisible only when the template is applied, and
 * its clicks are re-raised as CloseClicked with the header as sender.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace Calretec.WinUI.Controls;

/// <summary>A section of the info panel: a thin title line (with an optional close button) over its content.</summary>
public sealed class ThinHeader : ContentControl
{
    public static readonly DependencyProperty ThinHeader_TitleProperty =
        DependencyProperty.Register(nameof(ThinHeader_Title), typeof(string), typeof(ThinHeader), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Has no change callback, so setting it after the template is applied does not show or hide
    /// the button.
    /// </summary>
    public static readonly DependencyProperty ThinHeader_Button_CloseVisibleProperty =
        DependencyProperty.Register(nameof(ThinHeader_Button_CloseVisible), typeof(bool), typeof(ThinHeader), new PropertyMetadata(false));

    private const string TemplateXaml =
        "<ControlTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" TargetType=\"ContentControl\">" +
        "<Grid Padding=\"{TemplateBinding Padding}\"><Grid.RowDefinitions><RowDefinition Height=\"Auto\"/><RowDefinition Height=\"*\"/></Grid.RowDefinitions>" +
        "<Grid><TextBlock Style=\"{StaticResource CaptionTextBlockStyle}\" Opacity=\"0.7\" Text=\"{Binding ThinHeader_Title, RelativeSource={RelativeSource TemplatedParent}}\"/>" +
        "<Button x:Name=\"CloseButton\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" HorizontalAlignment=\"Right\" Padding=\"4\" Content=\"&#xE711;\" FontFamily=\"Segoe Fluent Icons\"/></Grid>" +
        "<ContentPresenter Grid.Row=\"1\" Content=\"{TemplateBinding Content}\"/></Grid></ControlTemplate>";

    public ThinHeader()
    {
        // XamlReader.Load parses the markup here, so an error in it throws from the constructor.
        Template = (ControlTemplate)XamlReader.Load(TemplateXaml);
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
    }

    public string ThinHeader_Title
    {
        get => (string)GetValue(ThinHeader_TitleProperty);
        set => SetValue(ThinHeader_TitleProperty, value);
    }

    public bool ThinHeader_Button_CloseVisible
    {
        get => (bool)GetValue(ThinHeader_Button_CloseVisibleProperty);
        set => SetValue(ThinHeader_Button_CloseVisibleProperty, value);
    }

    /// <summary>Raised by the close button of the title line.</summary>
    public event RoutedEventHandler CloseClicked;

    protected override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // A template without an element named CloseButton is accepted, and the header then has no
        // close button.
        if (GetTemplateChild("CloseButton") is Button close)
        {
            close.Visibility = ThinHeader_Button_CloseVisible ? Visibility.Visible : Visibility.Collapsed;
            // Re-raised with this header as sender, not the button.
            close.Click += (s, e) => CloseClicked?.Invoke(this, e);
        }
    }
}
