/*
 * Folds any number of bound values into a single bool for a multi-binding. Each value is read with
 * ConverterHelper.GetBool and combined left to right using CombineMode, which is And unless it is
 * set. The folded result then goes through ConverterHelper.GetConditionalVisibility, so an invert
 * token in the converter parameter flips it. Finally it is turned back into a bool by checking for
 * Visible.
 */
using System;

namespace Calretec.Controls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class CombinedBooleanConverter : IMultiValueConverter
    {
        public CombinedBooleanConverter()
        {
            this.CombineMode = CombineBooleanMode.And;
        }
        
        public CombineBooleanMode CombineMode { get; set; }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The fold starts from the first value, so an empty array throws. With And, [true,
            // false] gives false, and the parameter "Not" turns that into true.
            var result = ConverterHelper.GetBool(values[0]);
            for (var i = 1; i < values.Length; i++)
            {
                var value = ConverterHelper.GetBool(values[i]);
                if (CombineMode == CombineBooleanMode.And)
                {
                    result = result && value;
                }
                else if (CombineMode == CombineBooleanMode.Or)
                {
                    result = result || value;
                }
                else if (CombineMode == CombineBooleanMode.Xor)
                {
                    // Xor across several values is true when an odd number of them are true.
                    result = result ^ value;
                }
            }

            // GetConditionalVisibility only returns Visible or Collapsed, so comparing with
            // Visible gives the folded and possibly inverted bool.
            return ConverterHelper.GetConditionalVisibility(result, parameter) == Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IMultiValueConverter Members
    }
}
