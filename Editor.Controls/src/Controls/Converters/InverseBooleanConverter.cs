/*
 * Negates a bound boolean, read through ConverterHelper.GetBool, in both Convert and ConvertBack.
 * On a two-way binding, the source therefore always receives the opposite of what the target
 * shows.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class InverseBooleanConverter : ValueConverterBase
{
    public InverseBooleanConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return !ConverterHelper.GetBool(value);
    }

    public override object ConvertBack(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
    {
        return !ConverterHelper.GetBool(value);
    }
}
