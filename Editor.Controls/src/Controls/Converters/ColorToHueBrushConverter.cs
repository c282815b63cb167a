/*
 * Builds a horizontal gradient brush that shows the hues near a bound WPF Color. Convert turns the
 * color into HSL through ColorSpaceConverter and takes its hue in degrees. It then asks _hslColor
 * for three colors, at that hue minus 30, at the hue itself and at the hue plus 30, each with half
 * saturation and half lightness. Those colors become the left, middle and right stops of the
 * brush. ConvertBack is not supported.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Calretec.Controls.Converters
{
    public class ColorToHueBrushConverter: IValueConverter
    {
        public ColorToHueBrushConverter()
        {
        }

        /// <summary>
        /// Wraps the hue into range before scaling it to a fraction: adding 360 and taking %360
        /// turns -20 into 340 and 380 into 20, which then divide by 360. Saturation is passed
        /// before lightness to HSLColor.
        /// </summary>
        private Color _hslColor(double hue, double lum, double sat)
        {
            var hslColor = new HSLColor((float)((hue + 360.0) % 360.0 / 360.0), (float)sat, (float)lum);
            RGBColor rGB = default(RGBColor);
            ColorSpaceConverter.Convert(hslColor, ref rGB);
            // Adding 0.5 before the byte cast rounds to the nearest value instead of truncating,
            // so a channel of 0.5 gives 127.5 + 0.5 = 128.
            return Color.FromRgb((Byte)(rGB.R * 255.0 + 0.5), (Byte)(rGB.G * 255.0 + 0.5), (Byte)(rGB.B * 255.0 + 0.5));
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or unset gives no brush; any other value must be a boxed Color, or the cast
            // below throws.
            if (value == null || value == DependencyProperty.UnsetValue)
                return null;
            var color = (Color)value;
            var RGB = new RGBColor(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f);
            HSL hSLColor = default(HSL);
            ColorSpaceConverter.Convert(RGB, ref hSLColor);

            // Multiplying H by 360 puts the hue in degrees, the unit that _hslColor and the ±30
            // offsets use.
            var hue = hSLColor.H * 360.0;

            var gradientStops = new GradientStopCollection();

            gradientStops.Add(new GradientStop(_hslColor(hue - 30.0, 0.5, 0.5), 0.0));
            gradientStops.Add(new GradientStop(_hslColor(hue, 0.5, 0.5), 0.5));
            gradientStops.Add(new GradientStop(_hslColor(hue + 30.0, 0.5, 0.5), 1.0));

            // The endpoints (0,0.5) and (1,0.5) run the gradient left to right across the middle
            // of the element.
            return new LinearGradientBrush(gradientStops, new Point(0, 0.5), new Point(1, 0.5));
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
