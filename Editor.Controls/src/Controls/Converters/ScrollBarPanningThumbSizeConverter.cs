/*
 * Maps the position of values[0] within the span from values[1] to values[2] onto the length
 * values[3], and returns (values[0] - values[1]) / (values[2] - values[1]) * values[3] as a
 * double. Missing, null or non-double inputs give 0.0 instead of an exception, and so does a
 * parameter that is neither a double nor a string.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

    /// <summary>
    /// Converter for calculating panning thumb size when scroll bar has few hidden area
    /// </summary>
    /// <remarks>
    /// Parameters
    /// - has-scroll - current scrollbar's visibility
    /// - base-width - the size of dependency property maximum
    /// - value - current value
    /// - maximum - maximum value
    /// </remarks>
    public class ScrollBarPanningThumbSizeConverter : IMultiValueConverter
    {
        public ScrollBarPanningThumbSizeConverter()
        {
        }

        #region IValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Type doubleType = typeof(double);
            // values[3] is only null-checked here, so its cast to double further down throws if it
            // holds another type.
            if((null == values) || (4 != values.Length) 
                || (null == values[0]) || (null == values[1]) || (null == values[2]) ||(null == values[3])
                || !doubleType.IsAssignableFrom(values[1].GetType())
                || !doubleType.IsAssignableFrom(values[2].GetType())
                || !doubleType.IsAssignableFrom(values[0].GetType()))

                return 0.0;

            var parameterType = parameter.GetType();
            if(!doubleType.IsAssignableFrom(parameterType)
                && !typeof(string).IsAssignableFrom(parameterType))
                return 0.0;

            if (values[0] is Visibility && (Visibility)values[0] != Visibility.Visible)
            {
                return 0.0;
            }

            double base_width = (double)values[0];
            double minimum = (double)values[1];
            double maximum = (double)values[2];
            double baseLength = (double)values[3];


            double startOffset = minimum;

            // Example: values 30, 10, 50 and 200 give (30 - 10) / (50 - 10) * 200 = 100. Equal
            // values[1] and values[2] divide by zero and yield infinity or NaN.
            return ((base_width - startOffset) / (maximum - minimum)) * baseLength;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }

        #endregion
    }
}
