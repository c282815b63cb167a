/*
 * Holds one RichTextBox reference, default null, in the SourceElement dependency property so XAML
 * can set or bind it; nothing here uses the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls;

public class RichText : DependencyObject
{
    public static readonly DependencyProperty SourceElementProperty = DependencyProperty.Register(
        nameof(SourceElement),
        typeof(RichTextBox), typeof(RichText), new PropertyMetadata(null));

    public RichTextBox SourceElement {
        get => (RichTextBox)GetValue(SourceElementProperty);
        set => SetValue(SourceElementProperty, value);
    }
}
