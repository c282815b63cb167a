/*
 * Returns the smallest of several bound numbers. The type of the first entry decides whether all
 * entries are read as doubles or as ints. A later entry of a different type fails its cast, and a
 * first entry of any other type throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class MinConverter : IMultiValueConverter
{
    public MinConverter()
    {
    }

    public object Convert(object[] values,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        // The array must hold at least one entry, since the first one is read without a length
        // check.
        if (values[0] is double)
        {
            var min = (double)values[0];
            for (var i = 1; i < values.Length; i++)
            {
                min = Math.Min(min, (double)values[i]);
            }
            return min;
        }
        else if (values[0] is int)
        {
            var min = (int)values[0];
            for (var i = 1; i < values.Length; i++)
            {
                min = Math.Min(min, (int)values[i]);
            }
            return min;
        }
        else
        {
            throw new NotImplementedException();
        }
    }

    public object[] ConvertBack(object value,
                                Type[] targetTypes,
                                object parameter,
                                CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
