/*
 * Shows a number of seconds as hours, minutes, seconds and milliseconds, and parses such text back
 * to seconds. Text that is not a time span falls back to the base unit parsing.
 */
using System.Windows;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// 时间格式转换，输出hh:mm:ss.fff格式的时间字符串
	/// </summary>
	public class TimeUnitConverter : UnitConverter
	{

		public TimeUnitConverter()
		{
		}

		public TimeUnitConverter(string unit, string format)
			: base(unit, format)
		{
		}

		#region Overrides

		protected override string ToString(double d, CultureInfo culture)
		{
			// Only the hours within a day are printed: 3725.5 gives 01:02:05.500, while 90000
			// seconds gives 01:00:00.000.
			return System.TimeSpan.FromSeconds(d).ToString(@"hh\:mm\:ss\.fff", culture);
		}

		protected override object FromString(string s, CultureInfo culture)
		{
			//no unit support

			//try timespan.hh
			System.TimeSpan ts;
			// A bare integer parses as days, so "5" returns 432000 seconds and never reaches the
			// base parser.
			if (System.TimeSpan.TryParse(s, out ts))
			{
				return ts.TotalSeconds;
			}
			else
			{
				return base.FromString(s, culture);
			}
		}

		#endregion
	}
}
