/*
 * Converts between colors or brushes and "0x"-prefixed RGB hex text for data binding, and drops
 * alpha in both directions. Forward, the "#AARRGGBB" text from Color.ToString is cut after three
 * characters, so opaque red "#FFFF0000" becomes "0xFF0000". Backward, a parsed string becomes an
 * opaque Color or a new SolidColorBrush, depending on the target type.
 */
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media.Converters;

namespace Calretec.Controls
{
    public class SolidColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush)
                return "0x" + ((SolidColorBrush)value).Color.ToString().Substring(3);
            else if (value is Color)
                return "0x" + ((Color)value).ToString().Substring(3);
            else if (value == null)
                return null;
            
            throw new System.NotImplementedException();
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Null maps to Transparent for a Color target and to null for a Brush target; any
            // other target type with null reaches the final throw.
            if (value == null && targetType == typeof(Color))
                 return Colors.Transparent;
                
            if (value == null && targetType == typeof(Brush))
                return null;

            if (value is string)
            {
                var converter = new ColorConverter();

                try
                {
                    // A string the converter cannot parse lands in the catch, which returns
                    // an unset value.
                    var color = (Color)converter.ConvertFromInvariantString((string)value);

                    // Drop the alpha channel
                    color = Color.FromRgb(color.R, color.G, color.B);

                    // A parsed color requested as any other type falls out of the try block and
                    // reaches the final throw.
                    if (targetType == typeof(Color))
                        return color;
                    else if (targetType == typeof(Brush))
                        return new SolidColorBrush(color);
                }
                catch (System.Exception)
                {
                    // UnsetValue tells the binding that there is no value to write, so the source
                    // keeps its old value.
                    return System.Windows.DependencyProperty.UnsetValue;
                }
            }
            
            throw new System.NotImplementedException();
        }
    }
}
