/*
 * Builds a horizontal gradient brush that runs through the lightness range of a bound WPF Color's
 * hue. Convert turns the color into HSL through ColorSpaceConverter and keeps only its hue in
 * degrees. It then asks _hslColor for that hue at lightness 0, 0.5 and 1, all at half saturation.
 * Those colors become the left, middle and right stops, so the input's own saturation and
 * lightness do not change the brush. ConvertBack is not supported.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Calretec.Controls.Converters
{
    public class ColorToLuminanceBrushConverter : IValueConverter
    {
        public ColorToLuminanceBrushConverter()
        {
        }

        /// <summary>
        /// Wraps the hue with +360 and %360 before dividing by 360, so any offset lands in 0..1.
        /// Saturation is passed before lightness to HSLColor.
        /// </summary>
        private Color _hslColor(double hue, double lum, double sat)
        {
            var hslColor = new HSLColor((float)((hue + 360.0) % 360.0 / 360.0), (float)sat, (float)lum);
            RGBColor rGB = default(RGBColor);
            ColorSpaceConverter.Convert(hslColor, ref rGB);
            // Adding 0.5 before the byte cast rounds to the nearest value: 0.5 × 255 = 127.5,
            // which becomes 128.
            return Color.FromRgb((Byte)(rGB.R * 255.0 + 0.5), (Byte)(rGB.G * 255.0 + 0.5), (Byte)(rGB.B * 255.0 + 0.5));
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or unset gives no brush; anything else must be a boxed Color, or the cast
            // throws.
            if (value == null || value == DependencyProperty.UnsetValue)
                return null;
            var color = (Color)value;
            var RGB = new RGBColor(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f);
            HSL hSLColor = default(HSL);
            ColorSpaceConverter.Convert(RGB, ref hSLColor);

            var hue = hSLColor.H * 360.0;

            var gradientStops = new GradientStopCollection();

            // Only the lightness changes across the stops: 0 at the left edge, 0.5 in the middle,
            // 1 at the right.
            gradientStops.Add(new GradientStop(_hslColor(hue, 0.0, 0.5), 0.0));
            gradientStops.Add(new GradientStop(_hslColor(hue, 0.5, 0.5), 0.5));
            gradientStops.Add(new GradientStop(_hslColor(hue, 1.0, 0.5), 1.0));

            // The gradient runs left to right along the vertical middle of the element's bounds.
            return new LinearGradientBrush(gradientStops, new Point(0, 0.5), new Point(1, 0.5));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
