using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters
{
    /// <summary>
    /// Scales a double or every side of a Thickness by the parameter; other value types pass
    /// through unchanged.
    /// </summary>
    public class DoubleMultiplyConverter : System.Windows.Data.IValueConverter
    {
        public DoubleMultiplyConverter()
        {
        }

        #region Implementation of IValueConverter

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A string parameter parses with the invariant culture, so "0.5" means one half in
            // every locale.
            double multiplier = 1;
            if (parameter is double)
                multiplier = (double)parameter;
            else if (parameter is double?)
                multiplier = ((double?)parameter).Value;
            else if (parameter is string)
                multiplier = double.Parse((string)parameter, CultureInfo.InvariantCulture);

            // A multiplier of 1 returns the original object unchanged.
            if (multiplier == 1)
                return value;

            if (value is double)
                return (double)value * multiplier;
            else if (value is double?)
                return ((double?)value).Value * multiplier;
            else if (value is Thickness thickness)
                return new Thickness(thickness.Left * multiplier, thickness.Top * multiplier, thickness.Right * multiplier, thickness.Bottom * multiplier);
            else
                return value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double multiplier = 1;
            if (parameter is double)
                multiplier = (double)parameter;
            else if (parameter is double?)
                multiplier = ((double?)parameter).Value;
            else if (parameter is string)
                multiplier = double.Parse((string)parameter, CultureInfo.InvariantCulture);

            // A zero multiplier is skipped because inverting it would divide by zero, so the value
            // comes back unchanged.
            if (multiplier == 1 || multiplier == 0)
                return value;

            // Multiplying by the reciprocal undoes Convert, so a multiplier of 4 sends 10 back to
            // 2.5.
            double divider = 1 / multiplier;

            if (value is double)
                return (double)value * divider;
            else if (value is double?)
                return ((double?)value).Value * divider;
            else if (value is Thickness thickness)
                return new Thickness(thickness.Left * divider, thickness.Top * divider, thickness.Right * divider, thickness.Bottom * divider);
            else
                return value;
        }

        #endregion Implementation of IValueConverter
    }
}
