/*
 * Helpers for building the bars in code: Bind attaches a path binding and returns the same
 * element, so calls chain inside one expression, Row lays children side by side, and Button pairs
 * a caption with a command.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace Calretec.WinUI
{
    /// <summary>Builds the small bars that no .xaml holds, binding them to their view model.</summary>
    internal static class BarBuilder
    {
        public static T Bind<T>(this T element, DependencyProperty property, string path) where T : FrameworkElement
        {
            // The binding has no Source, so the path resolves against the element's inherited
            // DataContext, whichever control up the tree sets it.
            element.SetBinding(property, new Binding { Path = new PropertyPath(path) });
            return element;
        }

        public static StackPanel Row(params UIElement[] children)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, Margin = new Thickness(12, 4, 12, 4) };
            foreach (UIElement child in children)
            {
                row.Children.Add(child);
            }
            return row;
        }

        public static Button Button(string text, System.Windows.Input.ICommand command) => new Button { Content = text, Command = command };
    }
}
