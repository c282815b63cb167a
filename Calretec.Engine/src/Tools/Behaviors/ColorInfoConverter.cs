/*
 * Supplies the back-conversion half of a WPF value converter. It always throws, so bindings
 * through it work in one direction only.
 */
using Calretec.Engine.Models;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class ColorInfoConverter : IValueConverter
    {

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
