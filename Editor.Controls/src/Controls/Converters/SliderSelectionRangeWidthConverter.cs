/*
 * Computes the pixel width of a slider's selection highlight as (selectionEnd - selectionStart)
 * times the track length values[4] divided by the range values[1] - values[0]. A negative ratio is
 * forced to 0. Example: range 0 to 10, length 200 and selection 2 to 5 give 3 * 20 = 60, while an
 * end before the start gives a negative width.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// Converter for calculating width for Slider's selection range.
	/// </summary>
	public class SliderSelectionRangeWidthConverter : IMultiValueConverter
	{
		#region IValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			const double minimumValue = 0.0; //hardcode Slider's minimum value to zero

			double minimumValueOffset = (double)values[0];
			double range = (double)values[1] - minimumValueOffset;
			double selectionStart = (double)values[2];
			double selectionEnd = (double)values[3];

			double length = (double)values[4] - minimumValue;
			double multi = Math.Max(0, length / range);

			return (selectionEnd - selectionStart) * multi;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { Binding.DoNothing };
		}

		#endregion
	}
}
