/*
 * Turns a bound enum value into the names of its enum type; a null value or a non-enum type
 * throws, and ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters {

    public class EnumToNamesConverter : IValueConverter {

        public EnumToNamesConverter() {
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return Enum.GetNames(value.GetType());
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
