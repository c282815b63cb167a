/*
 * Gives the animated size of an expander's content in one axis and leaves the other axis unset. It
 * reads the width, the height, an animation fraction and an ExpandDirection from the
 * multi-binding. Orientation says whether this instance drives the height or the width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    public class ExpanderSlideInOutConverter : IMultiValueConverter
    {
        public ExpanderSlideInOutConverter()
        {
        }
        public Orientation Orientation
        {
            get; set;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // All four values must be boxed with exactly these types, or the unboxing casts throw.
            var width = (double)values[0];
            var height = (double)values[1];
            var percentDownAnimated = (double)values[2];
            var expandHorizontal = (ExpandDirection)values[3];
            if (Orientation == Orientation.Vertical)
            {
                if (expandHorizontal == ExpandDirection.Down || expandHorizontal == ExpandDirection.Up)
                    return height * percentDownAnimated;
                // NaN means Auto for WPF Width and Height, so the axis the expander does not slide
                // in keeps its natural size.
                return double.NaN;
            }
            else
            {
                if (expandHorizontal == ExpandDirection.Down || expandHorizontal == ExpandDirection.Up)
                    return double.NaN;
                // A Left or Right direction scales the width in the same way, e.g. 300 × 0.5 =
                // 150.
                return width * percentDownAnimated;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
