/*
 * Scales bound doubles and ints by a horizontal factor and divides them back in ConvertBack. The
 * constructor reads the screen DPI from SystemParameters through reflection and sets both scale
 * factors to 1.0.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Calretec.Controls.Converters
{
    public class DpiConverter: IValueConverter
    {
        private int _dpiX;
        private int _dpiY;
        private double _scaleX;
        private double _scaleY;

        public DpiConverter()
        {
            // DpiX and Dpi are non-public static properties, so reflection with NonPublic | Static
            // is needed to read them.
            var dpiXProperty = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            var dpiYProperty = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);
            _dpiX = (int)dpiXProperty.GetValue(null, null);
            _dpiY = (int)dpiYProperty.GetValue(null, null);
            _scaleX = 1.0;
            _scaleY = 1.0;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A NaN double becomes 0.0 rather than staying NaN.
            if (value is double doubleValue)
                return double.IsNaN(doubleValue) ? 0.0 : doubleValue * _scaleX;
            if (value is int intValue)
                return (int)Math.Round(intValue * _scaleX);
            // Types other than double and int throw.
            throw new NotImplementedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double doubleValue)
                return doubleValue / _scaleX;
            if (value is int intValue)
                return (int)Math.Round(intValue / _scaleX);
            throw new NotImplementedException();
        }
    }
}
