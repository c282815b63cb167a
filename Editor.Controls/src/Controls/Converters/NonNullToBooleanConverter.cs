/*
 * Returns a bool for the null test on the bound value. It asks
 * ConverterHelper.GetConditionalVisibility for a visibility and compares it with Visible, so the
 * parameter has the same effect as in the visibility converters.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class NonNullToBooleanConverter : ValueConverterBase
{
    public NonNullToBooleanConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return ConverterHelper.GetConditionalVisibility(value != null, parameter, false) == Visibility.Visible;
    }
}
