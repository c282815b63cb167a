/*
 * Lowercases a string with invariant culture rules, so the result is the same on every machine;
 * non-strings give null and empty strings pass through.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{
	public class StringToLowerInvariantConverter : ValueConverterBase
	{
		#region IValueConverter Members

		#region Overrides

		public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			string s = value as string;
			if (!string.IsNullOrEmpty(s)) s = s.ToLowerInvariant();
			return s;
		}

		#endregion
		#endregion
	}
}
