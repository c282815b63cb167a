/*
 * Compares a bound double with the converter parameter and shows the element only when the
 * comparison holds. It uses the same reading rules as DoubleToBooleanConverter, but handles only
 * the six plain comparisons and returns Visible or Collapsed instead of a bool. CompareMode
 * defaults to NotEqual, and the parameter defaults to 0.
 */
using System;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    public class DoubleToVisibilityConverter : ValueConverterBase
    {
        public DoubleToVisibilityConverter()
        {
            this.CompareMode = CompareMode.NotEqual;
        }

        #region ValueConverterBase Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // Values that are not a double or nullable double are compared as 0, so with the
            // defaults null gives Collapsed.
            double val = 0;
            if (value is double)
                val = (double)value;
            else if (value is double?)
            {
                double? v = (double?)value;
                val = v.Value;
            }
            double param = 0;
            if (parameter is double)
                param = (double)parameter;
            else if (parameter is double?)
            {
                double? v = (double?)parameter;
                param = v.Value;
            }
            else if (parameter is string pstr)
                param = double.Parse(pstr, CultureInfo.InvariantCulture);

            switch (this.CompareMode)
            {
                case CompareMode.Equal:
                    // Example: with Equal and parameter "2", a value of 2.0 gives Visible and
                    // 2.0000001 gives Collapsed, because the test is exact.
                    result = val == param;
                    break;
                case CompareMode.NotEqual:
                    result = val != param;
                    break;
                case CompareMode.Greater:
                    result = val > param;
                    break;
                case CompareMode.GreaterOrEqual:
                    result = val >= param;
                    break;
                case CompareMode.Less:
                    result = val < param;
                    break;
                case CompareMode.LessOrEqual:
                    result = val <= param;
                    break;
                // Modes with no case here, such as AndEqual and AndNotZero, fall through and give
                // Collapsed.
                default:
                    break;
            }

            // Never returns Hidden, so a false result also frees the element's layout space.
            return result ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #endregion ValueConverterBase Members

        public CompareMode CompareMode { get; set; }
    }
}
