/*
 * Shared parsing rules for the converters: reading bool, int and double from boxed values or
 * strings, and turning a bool into Visibility with an optional invert. String parameters are split
 * on commas and checked token by token. GetBool looks for a "True" token, while GetInvert accepts
 * any of several invert words. CombinedBooleanConverter and CombinedBooleanToVisibilityConverter
 * rely on GetBool and GetConditionalVisibility.
 */
using System;

namespace Calretec.Controls.Converters
{
    using System.Windows;

    public static class ConverterHelper
    {
        /// <summary>
        /// Comma is the only separator; empty tokens are dropped, but spaces around tokens are
        /// kept.
        /// </summary>
        static char[] ParameterSplitter = new char[] { ',' };

        /// <summary>
        /// Reads a bool, a nullable bool (null counts as false), or a string that has a token equal
        /// to "True" in any case. Any other type, including null, gives false.
        /// </summary>
        public static bool GetBool(object parameter)
        {
            if (parameter is bool)
            {
                return (bool)parameter;
            }
            else if (parameter is bool?)
            {
                bool? value = (bool?)parameter;
                return value.HasValue && value.Value;
            }
            else
            {
                // Example: "x,true" gives true, but "x, true" gives false, because the token "
                // true" keeps its leading space.
                return GetStringParameter(parameter, bool.TrueString);
            }
        }

        /// <summary>
        /// Reads an int or nullable int directly; a string is parsed with the current culture, and
        /// other types give 0.
        /// </summary>
        public static int GetInt(object parameter)
        {
            int result = 0;
            if (parameter is int)
            {
                return (int)parameter;
            }
            else if (parameter is int?)
            {
                int? value = (int?)parameter;
                return value.HasValue ? value.Value : 0;
            }
            else if (parameter is string)
            {
                // When TryParse fails it sets result to 0, so text that cannot be parsed reads as
                // 0.
                int.TryParse((string)parameter, out result);
            }

            return result;
        }

        /// <summary>
        /// Same rules as GetInt for double. Strings are parsed with the current culture's number
        /// format, so whether "1.5" or "1,5" is accepted depends on that culture.
        /// </summary>
        public static double GetDouble(object parameter)
        {
            double result = 0;
            if (parameter is double)
            {
                return (double)parameter;
            }
            else if (parameter is double?)
            {
                double? value = (double?)parameter;
                return value.HasValue ? value.Value : 0;
            }
            else if (parameter is string)
            {
                double.TryParse((string)parameter, out result);
            }

            return result;
        }

        /// <summary>
        /// Only Visible maps to Collapsed; Hidden, Collapsed and non-Visibility values all give
        /// Visible.
        /// </summary>
        public static Visibility InverseVisibility(object value)
        {
            if (value is Visibility && (Visibility)value == Visibility.Visible)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        /// <summary>
        /// A non-zero int or nullable int counts as true, and any other type counts as false,
        /// before the parameter may invert it.
        /// </summary>
        public static Visibility IntToVisible(object value, object parameter)
        {
            bool result = false;
            if (value is int)
            {
                result = (int)value != 0;
            }
            else if (value is int?)
            {
                int? number = (int?)value;
                result = number.HasValue && number.Value != 0;
            }

            return GetConditionalVisibility(result, parameter);
        }

        public static bool IsVisible(object parameter)
        {
            return parameter is Visibility && (Visibility)parameter == Visibility.Visible;
        }

        /// <summary>
        /// Inverts when the parameter is true, or when it is a string with one of the tokens "!",
        /// "Invert", "Not", "True" or "Yes" in any case, e.g. "Foo,not". Anything else gives false.
        /// </summary>
        public static bool GetInvert(object parameter)
        {
            if (parameter is bool)
            {
                return (bool)parameter;
            }
            else if (parameter is bool?)
            {
                bool? value = (bool?)parameter;
                return value.HasValue && value.Value;
            }
            else if(parameter is string param)
            {
                if (!string.IsNullOrEmpty(param))
                {
                    var parameters = param.Split(ParameterSplitter, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var par in parameters)
                    {
                        if (par.Equals("!", StringComparison.OrdinalIgnoreCase) ||
                            par.Equals("Invert", StringComparison.OrdinalIgnoreCase) ||
                            par.Equals("Not", StringComparison.OrdinalIgnoreCase) ||
                            par.Equals("True", StringComparison.OrdinalIgnoreCase) ||
                            par.Equals("Yes", StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Callers pass ignoreInvert to skip looking at the parameter. The result is only ever
        /// Visible or Collapsed.
        /// </summary>
        public static Visibility GetConditionalVisibility(bool visible, object parameter, bool ignoreInvert = false)
        {
            if (!ignoreInvert && GetInvert(parameter))
            {
                visible = !visible;
            }
            if (visible)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Needs a whole-token match ignoring case: with value "True", "TRUE,x" matches but "Truex"
        /// does not.
        /// </summary>
        static bool GetStringParameter(object parameter, string value)
        {
            if (parameter is string param)
            {
                if (!string.IsNullOrEmpty(param))
                {
                    var parameters = param.Split(ParameterSplitter, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var par in parameters)
                    {
                        if (par.Equals(value, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
