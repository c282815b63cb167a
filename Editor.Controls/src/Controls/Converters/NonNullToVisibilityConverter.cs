/*
 * Gives a visibility from whether the bound value is non-null. The parameter is passed on to
 * ConverterHelper.GetConditionalVisibility together with that test.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class NonNullToVisibilityConverter : ValueConverterBase
{
    public NonNullToVisibilityConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return ConverterHelper.GetConditionalVisibility(value != null, parameter, false);
    }
}
