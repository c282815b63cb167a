/*
 * Returns true when the bound value and the parameter differ, comparing their ToString forms
 * without regard to case, so an enum value can be matched against a name written in markup.
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class InverseEnumToBooleanConverter : IValueConverter
{
    public InverseEnumToBooleanConverter()
    {
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        // Two nulls count as equal and give false. Exactly one null counts as a difference and
        // gives true.
        if (value == null && parameter == null)
            return false;
        else if (value == null || parameter == null)
            return true;

        return !string.Equals(value.ToString(), parameter.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
