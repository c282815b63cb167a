using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters
{
    /// <summary>
    /// Turns exposure stops into a linear brightness factor of 2 raised to the stop value.
    /// </summary>
    public class ExposureToFactorConverter : ValueConverterBase
    {
        public ExposureToFactorConverter() { }

        #region Overrides of ValueConverterBase

        /// <summary>
        ///     Converts a value. 
        /// </summary>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var e = ConverterHelper.GetDouble(value);
            // +1 gives 2, -1 gives 1 / 2 = 0.5, and 0 gives exactly 1; unparsable input counts as
            // 0 and so gives 1.
            return e == 0.0 ? 1.0 : e > 0 ? Math.Pow(2.0,e) : 1.0 / Math.Pow(2.0, - e);
        }

        #endregion Overrides of ValueConverterBase        
    }
}
