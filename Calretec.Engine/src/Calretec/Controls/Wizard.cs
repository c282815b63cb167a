using System.Windows;
using System.Windows.Controls;
using Calretec.Engine.Properties;

namespace Calretec.Controls
{
    /// <summary>
    /// The frame of a step-by-step tutorial: its pages fill the panel and a bar at the bottom
    /// offers Cancel and Done, which raise Cancel and Finish.
    /// </summary>
    public class Wizard : DockPanel
    {
        public Wizard()
        {
            var cancel = new Button { Content = StringTable.Cancel, Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2) };
            var done = new Button { Content = StringTable.Done, Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2) };
            cancel.Click += (sender, e) => Cancel?.Invoke(this, e);
            done.Click += (sender, e) => Finish?.Invoke(this, e);

            var bar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            bar.Children.Add(cancel);
            bar.Children.Add(done);
            SetDock(bar, Dock.Bottom);
            Children.Add(bar);
        }

        public event RoutedEventHandler Cancel;

        public event RoutedEventHandler Finish;
    }
}
