using System;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    public class DoubleDivideConverter : System.Windows.Data.IValueConverter
    {
        public DoubleDivideConverter()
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
            // Non-double values count as 0, and a null double? throws on .Value.
            double val = 0;
            if (value is double)
                val = (double)value;
            else if (value is double?)
                val = ((double?)value).Value;

            // The divisor defaults to 1, and a string parameter parses with the invariant culture,
            // so "2.5" works in every locale.
            double div = 1;
            if (parameter is double)
                div = (double)parameter;
            else if (parameter is double?)
                div = ((double?)parameter).Value;
            else if (parameter is string)
                div = double.Parse((string)parameter, CultureInfo.InvariantCulture);

            // No zero guard here, so a parameter of 0 gives infinity or NaN.
            return val / div;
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
            // ConvertBack multiplies by the divisor, so it undoes Convert: with 2, 5 goes back to 10.
            double val = 0;
            if (value is double)
                val = (double)value;
            else if (value is double?)
                val = ((double?)value).Value;

            double div = 1;
            if (parameter is double)
                div = (double)parameter;
            else if (parameter is double?)
                div = ((double?)parameter).Value;
            else if (parameter is string)
                div = double.Parse((string)parameter, CultureInfo.InvariantCulture);

            // A zero divisor returns the value unchanged instead of multiplying.
            return div != 0 ? val * div : val;
        }

        #endregion Implementation of IValueConverter
    }
}
