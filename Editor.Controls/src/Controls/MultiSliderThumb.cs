/*
 * Thumb container for MultiSlider: changing Value moves the thumb horizontally, and a mouse press
 * is left for the slider to handle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calretec.Controls;

public class MultiSliderThumb : ListBoxItem
{
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof (Value), typeof (double), typeof (MultiSliderThumb), new PropertyMetadata(0.0, new PropertyChangedCallback(MultiSliderThumb.OnValueChanged)));

    static MultiSliderThumb()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (MultiSliderThumb), new FrameworkPropertyMetadata(typeof (MultiSliderThumb)));
    }

    public MultiSliderThumb()
    {
    }

    /// <summary>
    /// Empty, so ListBoxItem's own press handling, including selection, does not run; the slider
    /// selects the thumb in its own handler.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
    }

    public double Value
    {
        get => (double) this.GetValue(MultiSliderThumb.ValueProperty);
        set => this.SetValue(MultiSliderThumb.ValueProperty, value);
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MultiSliderThumb) d).OnValueChanged((double) e.OldValue, (double) e.NewValue);
    }

    protected virtual void OnValueChanged(double oldValue, double newValue)
    {
        // Every change of Value, including one from the two-way item binding, is written to the
        // RelativeCanvas horizontal offset.
        RelativeCanvas.SetHorizontalOffset(this, newValue);
    }
}
