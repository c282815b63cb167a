/*
 * Returns the larger of the bound double and the parameter, which may be a double or text parsed
 * with the invariant culture. Anything else on either side, including null, counts as 0, so a
 * negative value with no parameter yields 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class MaxValueConverter : IValueConverter
{
    public MaxValueConverter()
    {
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var f1 = 0.0;
        if (value is double)
        {
            f1 = (double)value;
        }
        else if (value is double?)
        {
            f1 = ((double?)value).Value;
        }

        var f2 = 0.0;
        if (parameter is double)
        {
            f2 = (double)parameter;
        }
        else if (parameter is double?)
        {
            f2 = ((double?)parameter).Value;
        }
        else if (parameter is string)
        {
            // The parameter is parsed with the invariant culture and throws on bad text.
            f2 = double.Parse((string)parameter, CultureInfo.InvariantCulture);
        }
        // Example: value 3.5 with parameter "10" gives 10.0, and value -2 with no parameter gives
        // 0.0.
        return Math.Max(f1, f2);
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
