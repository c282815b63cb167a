/*
 * Places a thumb along a track by scaling a position within a range to the track length. It takes
 * four bound values in order: position, minimum, maximum and track length. It returns 0 when any
 * value is null, when one of the first three is not a double, or when the parameter's type is
 * neither double nor string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class ScrollBarPanningThumbPositionConverter : IMultiValueConverter
{
    public ScrollBarPanningThumbPositionConverter()
    {
    }

    public object Convert(object[] values,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var doubleType = typeof(double);
        if (values == null || values.Length != 4 || values[0] == null || values[1] == null || values[2] == null || values[3] == null || !doubleType.IsAssignableFrom(values[1].GetType()) || !doubleType.IsAssignableFrom(values[2].GetType()) || !doubleType.IsAssignableFrom(values[0].GetType()))
        {
            return 0.0;
        }

        var type = parameter.GetType();
        if (!doubleType.IsAssignableFrom(type) && !typeof(string).IsAssignableFrom(type))
        {
            return 0.0;
        }
        
        double position = (double)values[0];
        var minimum = (double)values[1];
        var maximum = (double)values[2];
        var trackLength = (double)values[3];
        var origin = minimum;
        // Example: position 25 in a range from 0 to 100 on a track 200 long gives 50. A range of
        // zero width gives a non-finite result.
        return (position - origin) / (maximum - minimum) * trackLength;
    }

    public object[] ConvertBack(object value,
                                Type[] targetTypes,
                                object parameter,
                                CultureInfo culture)
    {
        return new object[1] { Binding.DoNothing };
    }
}
