/*
 * Turns a bound brush into a fill brush. A solid brush passes through unchanged, and any gradient
 * brush is rebuilt as a linear gradient at angle 0 with the same gradient stops. Null or any other
 * brush gives null. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Calretec.Controls.Converters;

public class LinearGradientBrushConverter : IValueConverter
{
    public LinearGradientBrushConverter()
    {
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        if (value == null)
        {
            return null;
        }

        if (value is SolidColorBrush)
        {
            return value;
        }

        return value is GradientBrush ? new LinearGradientBrush(((GradientBrush)value).GradientStops, 0.0) : null;
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
