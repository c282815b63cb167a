/*
 * Tells whether a bound enum equals a named member, returning TrueValue on a match and FalseValue
 * otherwise. The match compares the value's and the parameter's ToString text, ignoring case. Both
 * outputs stay null unless they are set.
 */
using System;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    public class EnumToValueConverter : ValueConverterBase
    {

        public EnumToValueConverter() { }

        #region Overrides of ValueConverterBase

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter throws here. A flags combination prints as "A, B", so it
            // only matches a parameter with exactly that text.
            if (!String.Equals(value.ToString(), parameter.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return this.FalseValue;
            }
            return this.TrueValue;
        }

        #endregion Overrides of ValueConverterBase

        /// <summary>
        ///     Gets or sets TrueValue.
        /// </summary>
        public Object TrueValue { get; set; }

        /// <summary>
        ///     Gets or sets FalseValue.
        /// </summary>
        public Object FalseValue { get; set; }
    }
}
