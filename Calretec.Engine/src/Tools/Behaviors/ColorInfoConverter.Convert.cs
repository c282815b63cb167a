using System.Globalization;
using System.Windows.Media;
using Calretec.Engine.Models;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class ColorInfoConverter
    {
        /// <summary>
        /// Gives a brush of the colour a colour-range layer is anchored on (or of a plain colour),
        /// so a list item can show it; anything else gives no brush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ColorRangeFilterInfo info:
                    return new SolidColorBrush(info.Color);
                case Color color:
                    return new SolidColorBrush(color);
                default:
                    return null;
            }
        }
    }
}
