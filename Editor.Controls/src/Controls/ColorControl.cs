/*
 * A templated control holding a nullable Color, null by default. Every change to Value, whether
 * from code or from a binding, passes through a static callback to a virtual OnValueChanged. That
 * hook raises ValueChanged with the old and new colors, so derived classes that override it can
 * call the base method to keep the event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calretec.Controls
{
    public class ColorControl : Control
    {
        public event RoutedPropertyChangedEventHandler<Color?> ValueChanged;

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(Color?), typeof(ColorControl), new FrameworkPropertyMetadata(null, ValuesChanged));

        static ColorControl()
        {
            // Makes the theme look up the style keyed by ColorControl, which supplies the
            // control's visual template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorControl), new FrameworkPropertyMetadata(typeof(ColorControl)));
        }
        public ColorControl()
        {
        }

        public Color? Value
        {
            get { return (Color?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void ValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorControl).OnValueChanged((Color?)e.OldValue, (Color?)e.NewValue);
        }

        protected virtual void OnValueChanged(Color? oldValue, Color? newValue)
        {
            // The event fires only when the dependency property system reports an actual change,
            // so setting the same color again raises nothing.
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<Color?>(oldValue, newValue));
        }
    }
}
