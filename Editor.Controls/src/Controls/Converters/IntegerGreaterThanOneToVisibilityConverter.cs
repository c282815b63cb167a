/*
 * Produces a visibility from whether the bound value, read as an integer through
 * ConverterHelper.GetInt, is above 1. The parameter and a false flag are passed on to
 * ConverterHelper.GetConditionalVisibility along with that test.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class IntegerGreaterThanOneToVisibilityConverter : ValueConverterBase
{
    public IntegerGreaterThanOneToVisibilityConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return ConverterHelper.GetConditionalVisibility(ConverterHelper.GetInt(value) > 1, parameter, false);
    }
}
