/*
 * Gives a visibility from whether the bound value is a non-empty string. Null and non-string
 * values count as empty, and the parameter is passed on to
 * ConverterHelper.GetConditionalVisibility.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class NonEmptyStringToVisibilityConverter : ValueConverterBase
{
    public NonEmptyStringToVisibilityConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return ConverterHelper.GetConditionalVisibility(!string.IsNullOrEmpty(value as string), parameter, false);
    }
}
