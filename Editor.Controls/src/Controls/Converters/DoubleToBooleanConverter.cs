/*
 * Compares a bound double with the converter parameter and returns the outcome as a bool. Both
 * sides default to 0 when their type is not recognised, and CompareMode picks the test. Since
 * CompareMode starts as NotEqual and the parameter starts at 0, an unconfigured converter returns
 * true for any non-zero value.
 */
using System;
using System.Globalization;

namespace Calretec.Controls.Converters
{
    public class DoubleToBooleanConverter : ValueConverterBase
    {
        public DoubleToBooleanConverter()
        {
            this.CompareMode = CompareMode.NotEqual;
        }

        #region ValueConverterBase Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            // A value that is neither a double nor a nullable double, such as an int or null, is
            // compared as 0.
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
                    // These comparisons are exact, so 0.1 + 0.2 does not equal 0.3 here; AndEqual
                    // below uses MathHelper.AreClose instead.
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
                case CompareMode.AndEqual:
                    result = MathHelper.AreClose(val, param);
                    break;
                case CompareMode.AndNotZero:
                    // AndNotZero ignores the parameter and only tests whether the value is close
                    // to zero.
                    result = !MathHelper.AreClose(val, 0.0);
                    break;
                // A CompareMode with no case here leaves result false.
                default:
                    break;
            }

            return result;
        }

        #endregion ValueConverterBase Members

        public CompareMode CompareMode { get; set; }
    }
}
