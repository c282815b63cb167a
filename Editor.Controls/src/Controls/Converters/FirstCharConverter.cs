/*
 * Returns the first character of a bound string as a boxed char. Null, non-string or empty input
 * gives a space, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class FirstCharConverter : IValueConverter
{
    public FirstCharConverter()
    {
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        // A non-string value becomes null here and so takes the space branch.
        var tmp = value as string;
        if (!string.IsNullOrEmpty(tmp))
        {
            return (char)(tmp.Length > 0 ? tmp[0] : 32);
        }
        else
        {
            return ' ';
        }
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
