using System;
using System.Windows;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// Converter for editable zoom boxes.  Converts from the normalized zoom
	/// value that is used in AR to a percentage value that is displayed in the
	/// UI, and vice versa
	/// </summary>
	public class ZoomValueConverter : UnitConverter
	{

		public ZoomValueConverter()
			: base()
		{
		}

		public ZoomValueConverter(string unit, string format)
			: base(unit, format)
		{
		}

		#region Overrides

		protected override string ToString(double d, CultureInfo culture)
		{
			return (d * d * 100).ToString("F0", culture);
		}

		protected override object FromString(string s, CultureInfo culture)
		{

			//we just want to turn it back into an ar zoom normalized value
			double result;

			string s1 = s.Trim();
			int sLength = s1.Length;
			int unitLength = 0;
			string percentSymbol = "%";
			// A trailing "%" is optional. The number is always read as a percentage.
			if (s1.EndsWith(percentSymbol))
			{
				unitLength = 1;
			}

			string number = s1.Substring(0, sLength - unitLength);


			// parse
			if (double.TryParse(number, NumberStyles.Float, culture, out result))
			{
				if (result < 0)
				{
					// The sign is kept outside the square root so that negative input does not
					// give NaN. For example, "-25%" gives -0.5.
					return -Math.Sqrt(-result * .01);
				}
				else
				{
					// For example, "25%" gives sqrt(0.25) = 0.5, the normalized zoom.
					return Math.Sqrt(result * .01);
				}
			}

			// parse with invariant culture (in case the user has changed systems)
			if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				if (result < 0)
				{
					return -Math.Sqrt(-result * .01);
				}
				else
				{
					return Math.Sqrt(result * .01);
				}
			}

			// parse failed
			return DependencyProperty.UnsetValue;
		}

		#endregion
	}
}
