/*
 * Two XAML binding converters. One turns a bool into Visibility, and the parameter "Invert", in
 * any case, turns the result round. The other turns a number or a bool into a uniform Thickness.
 * Each converts back too: Visibility to a bool through the same inversion, and Thickness to its
 * left width.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace Calretec.WinUI;

/// <summary>true → Visible, false → Collapsed (the parameter "Invert" turns it round).</summary>
public sealed class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // Anything that is not a bool, null included, counts as false, so null gives Collapsed, or
        // Visible with "Invert".
        bool visible = value is bool b && b;
        if ("Invert".Equals(parameter as string, StringComparison.OrdinalIgnoreCase))
        {
            visible = !visible;
        }
        return visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        bool visible = value is Visibility v && v == Visibility.Visible;
        return "Invert".Equals(parameter as string, StringComparison.OrdinalIgnoreCase) ? !visible : visible;
    }
}

/// <summary>
/// A number (or true, as 1) → a uniform Thickness of that width; the parameter, when a number,
/// is the width for true.
/// </summary>
public sealed class BoolToThicknessConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // A true bool takes the parameter's width, parsed with the invariant culture, else 1; for
        // example, true with "2.5" gives 2.5 on all four sides. False and any unlisted type, such
        // as long or decimal, give 0.
        double width = value switch
        {
            bool b => b ? ParameterWidth(parameter) : 0,
            double d => d,
            float f => f,
            int i => i,
            _ => 0,
        };
        return new Thickness(width);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        // Only Left is read back; any other value gives 0.
        return value is Thickness t ? t.Left : 0d;
    }

    private static double ParameterWidth(object parameter)
    {
        return double.TryParse(parameter as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double w) ? w : 1;
    }
}
