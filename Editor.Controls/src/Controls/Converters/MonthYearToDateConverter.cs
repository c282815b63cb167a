/*
 * Builds a date from two bound integers, month first and year second, as noon UTC on the first day
 * of that month. Both are read through ConverterHelper.GetInt. A month outside 1 to 12, or a year
 * out of range, makes the constructor throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class MonthYearToDateConverter : IMultiValueConverter
{
    public MonthYearToDateConverter()
    {
    }

    public object Convert(object[] values,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var i = ConverterHelper.GetInt(values[0]);
        return new DateTimeOffset(ConverterHelper.GetInt(values[1]), i, 1, 12, 0, 0, 0, TimeSpan.Zero);
    }

    public object[] ConvertBack(object value,
                                Type[] targetTypes,
                                object parameter,
                                CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
