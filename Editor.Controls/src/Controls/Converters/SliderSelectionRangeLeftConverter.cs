/*
 * Computes the left offset of a slider's selection highlight. It scales selectionStart minus the
 * minimum values[0] by the ratio of the track length values[4] to the range values[1] - values[0].
 * A start before the minimum is clamped to 0, and a negative ratio becomes 0. Example: range 0 to
 * 10, length 200 and start 3 give 3 * 20 = 60.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// Converter for calculating left indent for Slider's selection range.
	/// </summary>
	public class SliderSelectionRangeLeftConverter : IMultiValueConverter
	{
		#region IValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			const double minimumValue = 0.0; //hardcode Slider's default to minimumValue be zero

			double minimumValueOffset = (double)values[0];
			double range = (double)values[1] - minimumValueOffset;
			double selectionStart = (double)values[2];
			double minimum = (double)values[3];

			double length = (double)values[4] - minimumValue;

			double multi = Math.Max(0, length / range);

			double distance = minimumValueOffset;
			return Math.Max((selectionStart - distance), 0) * multi;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { Binding.DoNothing };
		}

		#endregion
	}
}
