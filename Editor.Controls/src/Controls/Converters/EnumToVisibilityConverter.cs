/*
 * Shows an element when a bound enum's text equals the parameter's text, ignoring case, and
 * collapses it otherwise. TrueValue and FalseValue start as Visible and Collapsed and can be
 * replaced, for example with Hidden to keep layout space.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters
{
    public class EnumToVisibilityConverter : ValueConverterBase
    {
        public EnumToVisibilityConverter()
        {
            this.TrueValue = Visibility.Visible;
            this.FalseValue = Visibility.Collapsed;
        }

        #region Overrides of ValueConverterBase

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both value and parameter must be non-null, because ToString is called on each of
            // them.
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
