/*
 * Returns 1 minus a bound double in both directions, so 0.25 becomes 0.75 and back again, and
 * applying it twice returns the original. The value must be a boxed double because it is cast
 * directly.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class OneMinusValueConverter : ValueConverterBase
{
    public OneMinusValueConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return 1.0 - (double)value;
    }

    public override object ConvertBack(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
    {
        return 1.0 - (double)value;
    }
}
