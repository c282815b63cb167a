/*
 * Maps a menu's scroll state to a boolean, using four bound values (visibility, offset, extent and
 * viewport) and a percentage parameter. Input checks run first, then the visibility test, then
 * parsing, so the cheap rejections return before any parsing work.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

/// <summary>
/// True unless the scroll position, as a percentage, is close to the parameter; with no scroll
/// range it is always true.
/// </summary>
public sealed class MenuScrollingToBooleanConverter : IMultiValueConverter
{
    public MenuScrollingToBooleanConverter()
    {
    }

    public object Convert(object[] values,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var doubleType = typeof(double);
        // Exactly four non-null inputs are required, a Visibility followed by three doubles;
        // anything else lets the binding use its fallback value.
        if (parameter == null || values == null || values.Length != 4 || values[0] == null || values[1] == null || values[2] == null || values[3] == null || !typeof(Visibility).IsAssignableFrom(values[0].GetType()) || !doubleType.IsAssignableFrom(values[1].GetType()) || !doubleType.IsAssignableFrom(values[2].GetType()) || !doubleType.IsAssignableFrom(values[3].GetType()))
        {
            return DependencyProperty.UnsetValue;
        }

        var type = parameter.GetType();
        if (!doubleType.IsAssignableFrom(type) && !typeof(string).IsAssignableFrom(type))
        {
            return DependencyProperty.UnsetValue;
        }
        
        // A hidden control returns false before the parameter is parsed, so bad parameter text
        // only throws while the control is visible.
        if ((Visibility)values[0] != Visibility.Visible)
        {
            return false;
        }
        
        // String parameters use the invariant culture and throw FormatException on bad text.
        var percent = !(parameter is string) ? (double)parameter : double.Parse((string)parameter, NumberFormatInfo.InvariantInfo);
        var offset = (double)values[1];
        var extent = (double)values[2];
        // Equal extent and viewport short-circuit the return before the division, and the clamp
        // keeps overscrolled offsets within 0 to 100.
        var viewport = (double)values[3];
        // Example: offset 50 in a range of 100 gives 50%, so a parameter of 50 returns false.
        return extent == viewport || !DoubleHelper.AreClose(Math.Min(100.0, Math.Max(0.0, offset * 100.0 / (extent - viewport))), percent);
    }

    public object[] ConvertBack(object value,
                                Type[] targetTypes,
                                object parameter,
                                CultureInfo culture)
    {
        // Binding.DoNothing leaves the bound sources unchanged.
        return new object[1] { Binding.DoNothing };
    }
}
