using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters
{
    /// <summary>
    /// Maps between a Thickness and a single double. Convert reads the Left side, and ConvertBack
    /// builds a Thickness with all four sides set to that number.
    /// </summary>
    public class DoubleToThicknessConverter : ValueConverterBase
    {
        public DoubleToThicknessConverter()
        {

        }

        #region ValueConverterBase Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The source must be a boxed Thickness, or the cast throws; the other three sides are
            // ignored.
            return ((Thickness)value).Left;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: 4.0 becomes a Thickness of 4 on the left, top, right and bottom.
            return new Thickness((double)value);
        }

        #endregion ValueConverterBase Members
    }
}
