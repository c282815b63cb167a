/*
 * Converts a hue, given as a boxed double, to a Color through ColorHelper.HSVToColor, using the
 * fixed saturation S and value V. Both start at 1.0. ConvertBack goes the other way and keeps only
 * the hue of the color.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Calretec.Internal;

namespace Calretec.Controls.Converters;

public class HueToColorConverter : IValueConverter
{
    private double s;
    private double v;

    public HueToColorConverter()
    {
        S = V = 1.0;
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        // A null hue shows as transparent, and ConvertBack turns transparent back into null, so
        // "no hue" survives a round trip.
        if (value == null)
        {
            return Colors.Transparent;
        }
        
        var h = (double)value;
        return ColorHelper.HSVToColor(h, S, V);
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        var c = (Color)value;
        return c == Colors.Transparent ? null : ColorHelper.ColorToHSV(c).H;
    }

    public double S
    {
        get
        {
            return this.s;
        }
        set
        {
            this.s = value;
        }
    }

    public double V
    {
        get
        {
            return this.v;
        }
        set
        {
            this.v = value;
        }
    }
}
