/*
 * Combines several bound values into one bool that is true when at least one of them is a boxed
 * true. Null, non-bool and false entries are skipped. The parameter, read through
 * ConverterHelper.GetInvert, can negate the result, which turns it into a "none is true" test.
 * ConvertBack returns an empty array.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

[ValueConversion(typeof(bool[]), typeof(bool))]
public class IsAnyTrueConverter : IMultiValueConverter
{
    public IsAnyTrueConverter()
    {
    }

    public virtual object Convert(object[] values,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
    {
        // A null or empty values array gives false before any inversion.
        var result = false;
        if (values != null && values.Length > 0)
        {
            for (var i = 0; i < values.Length; i++)
            {
                var o = values[i];
                if (o is bool && (bool)o)
                {
                    result = true;
                    break;
                }
            }
        }
        return ConverterHelper.GetInvert(parameter) ? !result : result;
    }

    public virtual object[] ConvertBack(object value,
                                        Type[] targetType,
                                        object parameter,
                                        CultureInfo culture)
    {
        return new object[0];
    }
}
