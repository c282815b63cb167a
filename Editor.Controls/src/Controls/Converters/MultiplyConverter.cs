/*
 * Multiplies every bound value that is a boxed double and skips all other entries, so nulls, ints
 * and other types leave the product unchanged. With no double entries the result is 1.0, and
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class MultiplyConverter : IMultiValueConverter
{
    public MultiplyConverter()
    {
    }

    public object Convert(object[] values,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var d = 1.0;
        for (var index = 0; index < values.Length; ++index)
        {
            if (values[index] is double)
            {
                d *= (double)values[index];
            }
        }
        return d;
    }

    public object[] ConvertBack(object value,
                                Type[] targetTypes,
                                object parameter,
                                CultureInfo culture)
    {
        throw new Exception("ConvertBack is not supported.");
    }
}
