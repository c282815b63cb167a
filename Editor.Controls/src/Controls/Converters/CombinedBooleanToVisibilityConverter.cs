/*
 * Folds several bound values into a Visibility for a multi-binding. Each value is read with
 * ConverterHelper.GetBool and combined left to right by CombineMode, which defaults to And. The
 * result goes to ConverterHelper.GetConditionalVisibility, so the converter parameter can invert
 * it. The output is always Visible or Collapsed, never Hidden.
 */
using System;

namespace Calretec.Controls.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class CombinedBooleanToVisibilityConverter : IMultiValueConverter
    {
        public CombinedBooleanToVisibilityConverter()
        {
            this.CombineMode = CombineBooleanMode.And;
        }
        
        public CombineBooleanMode CombineMode { get; set; }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The first value seeds the fold, so an empty values array throws.
            var result = ConverterHelper.GetBool(values[0]);
            var r = values.Length > 1 && ConverterHelper.GetBool(values[1]);
            if(r == true)
                Console.WriteLine("AGIT");
            for (var i = 1; i < values.Length; i++)
            {
                var value = ConverterHelper.GetBool(values[i]);
                // A CombineMode that matches none of these three branches leaves result equal to
                // the first value.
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
                    result = result ^ value;
                }
            }

            // Example: with Or, [false, true] gives true, which shows as Visible; the parameter
            // "Invert" makes it Collapsed.
            return ConverterHelper.GetConditionalVisibility(result, parameter);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IMultiValueConverter Members
    }
}
