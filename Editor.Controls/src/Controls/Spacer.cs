/*
 * A control with no behavior of its own; its only setting is an Orientation that defaults to
 * Vertical, and its look comes from the style keyed by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calretec.Controls
{
    public class Spacer : Control
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation), typeof(Orientation), typeof(Spacer), new PropertyMetadata(Orientation.Vertical));
        
        static Spacer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Spacer), new FrameworkPropertyMetadata(typeof(Spacer)));
        }
        
        public Spacer()
        {
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
