/*
 * Turns a count or a collection into a bool that says whether anything is there.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    public class CountToBooleanConverter : ValueConverterBase
    {
        public CountToBooleanConverter() { }

        #region Overrides of ValueConverterBase

        /// <summary>
        /// An int counts as true when it is above 0. Any IEnumerable is true if it yields at least
        /// one item, and strings are enumerable too, so "" is false and "a" is true. Any other
        /// value, including null, gives false.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                return ((int)value) > 0;
            }
            else if (value is IEnumerable enumerable)
            {
                // Reads only the first element, so a large or lazy sequence is not walked to the
                // end.
                var enumerator = enumerable.GetEnumerator();
                try
                {
                    if (enumerator.MoveNext())
                    {
                        var result = enumerator.Current;
                        return true;
                    }
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            return false;
        }

        #endregion Overrides of ValueConverterBase
    }
}
