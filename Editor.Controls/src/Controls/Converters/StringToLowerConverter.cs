/*
 * Lowercases a string using the binding's culture; a non-string value becomes null and an empty
 * string passes through unchanged.
 */
using System.Windows;
using System.Globalization;

namespace Calretec.Controls.Converters
{
	public class StringToLowerConverter : ValueConverterBase
	{
		#region IValueConverter Members

		#region Overrides

		public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			string s = value as string;
			if (!string.IsNullOrEmpty(s)) s = s.ToLower(culture);
			return s;
		}

		#endregion
		#endregion
	}
}
