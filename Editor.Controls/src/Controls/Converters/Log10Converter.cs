/*
 * Maps a bound number to its base-10 logarithm, and back by raising 10 to the value, so 1000 gives
 * 3 and 3 gives 1000. Input is read through ConverterHelper.GetDouble. Zero gives negative
 * infinity and negative input gives NaN.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class Log10Converter : IValueConverter
{
    public Log10Converter()
    {
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        return Math.Log10(ConverterHelper.GetDouble(value));
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        return Math.Pow(10, ConverterHelper.GetDouble(value));
    }
}
