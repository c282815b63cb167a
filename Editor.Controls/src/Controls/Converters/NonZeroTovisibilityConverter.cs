/*
 * Gives a visibility by handing the bound value and the parameter to ConverterHelper.IntToVisible.
 * Convert adds no logic of its own.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class NonZeroToVisibilityConverter : ValueConverterBase
{
    public NonZeroToVisibilityConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return ConverterHelper.IntToVisible(value, parameter);
    }
}
