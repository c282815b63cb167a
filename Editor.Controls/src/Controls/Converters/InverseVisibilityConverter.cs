/*
 * Passes the bound value to ConverterHelper.InverseVisibility in both Convert and ConvertBack. The
 * same inversion therefore applies whichever way the binding runs, and the parameter and target
 * type are not used.
 */
using System;
using System.Globalization;

namespace Calretec.Controls.Converters;

public class InverseVisibilityConverter : ValueConverterBase
{
    public InverseVisibilityConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return ConverterHelper.InverseVisibility(value);
    }

    public override object ConvertBack(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
    {
        return ConverterHelper.InverseVisibility(value);
    }
}
