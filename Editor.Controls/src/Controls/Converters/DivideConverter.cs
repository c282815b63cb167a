/*
 * Divides the first bound value by the second for a multi-binding, and can return the quotient as
 * a star GridLength.
 */
using System;

namespace Calretec.Controls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class DivideConverter : IMultiValueConverter
    {
        public bool IsGridLengthStar
        {
            get; set;
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be boxed doubles, or the unboxing cast throws. A zero divisor
            // follows IEEE rules and gives infinity or NaN.
            var value = ((double)values[0]) / ((double)values[1]);
            if (IsGridLengthStar)
            {
                // Example: 3 divided by 4 gives a 0.75* star length, which shares space in
                // proportion to the other star rows or columns.
                return new GridLength(value, GridUnitType.Star);
            }
            return value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion IMultiValueConverter Members
    }
}
