using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// Applies a custom transformation to the value:
	/// it calculates the square-root of the value as the displayed value
	/// </summary>
	public class ZoomSliderConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			// The square root and the square are inverse only for values of 0 and above. For
			// example, zoom 4 shows as 2 and goes back as 4.
			return Math.Sqrt(ConverterHelper.GetDouble(value));
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			double d = ConverterHelper.GetDouble(value);
			// Squaring always gives a non-negative zoom, whatever the sign of the slider value.
			return d * d;
		}

		#endregion
	}
}
