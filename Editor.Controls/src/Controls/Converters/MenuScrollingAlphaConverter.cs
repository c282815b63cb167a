/*
 * Computes an opacity between 0 and 1 from a scroll position. It takes four bound values in order:
 * a Visibility, then the offset, extent and viewport as doubles. The parameter gives the fade
 * length as a double or as invariant text. A parameter below 1 is a fraction of the scrollable
 * range; otherwise it is a length in the offset's own units. A negative parameter measures from
 * the far end instead.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public sealed class MenuScrollingAlphaConverter : IMultiValueConverter
{
    public MenuScrollingAlphaConverter()
    {
    }

    public object Convert(object[] values,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var doubleType = typeof(double);
        if (parameter == null || values == null || values.Length != 4 || values[0] == null || values[1] == null || values[2] == null || values[3] == null || !typeof(Visibility).IsAssignableFrom(values[0].GetType()) || !doubleType.IsAssignableFrom(values[1].GetType()) || !doubleType.IsAssignableFrom(values[2].GetType()) || !doubleType.IsAssignableFrom(values[3].GetType()))
        {
            return DependencyProperty.UnsetValue;
        }

        var type = parameter.GetType();
        if (!doubleType.IsAssignableFrom(type) && !typeof(string).IsAssignableFrom(type))
        {
            return DependencyProperty.UnsetValue;
        }
        
        // A hidden or collapsed element gets 0, and so does content that fits its viewport with
        // nothing to scroll.
        if ((Visibility)values[0] != Visibility.Visible)
        {
            return 0.0;
        }
        
        var f = !(parameter is string) ? (double)parameter : double.Parse((string)parameter, NumberFormatInfo.InvariantInfo);
        bool reverse = false;
        if (f < 0.0)
        {
            reverse = true;
            f = -f;
        }
       
        bool isFraction = f < 1.0;
        double x = (double)values[1];
        double extent = (double)values[2];
        double viewport = (double)values[3];
        if (extent == viewport)
        {
            return 0.0;
        }
        double d;
        if (isFraction)
        {
            // Example with parameter 0.2: offset 10 in a scroll range of 100 gives d = 0.1, so the
            // alpha is 0.5. From d = 0.2 on, the alpha stays 1.
            d = Math.Min(1.0, Math.Max(0.0, x / (extent - viewport)));
            if (reverse)
            {
                return d >= 1.0 - f ? (1.0 - d) / f : 1.0;
            }
            else
            {
                return d <= f ? d / f : 1.0;
            }
        }
        if (reverse)
        {
            // Reversing turns the offset into the distance from the far end, so the fade applies
            // near the end of the range.
            x = extent - viewport - x;
        }
        return x <= f ? x / f : 1.0;
    }

    public object[] ConvertBack(object value,
                                Type[] targetTypes,
                                object parameter,
                                CultureInfo culture)
    {
        return new object[1] {
            Binding.DoNothing
        };
    }
}
