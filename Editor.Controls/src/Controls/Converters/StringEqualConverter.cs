/*
 * Converts to true when value and parameter are the same string, and any non-string counts as
 * null. Back-conversion returns the parameter for true and leaves the source untouched for false.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

public class StringEqualConverter : IValueConverter
	{

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			return (value as string) == (parameter as string);
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			CultureInfo culture)
		{
			if (!(bool)value)
				return Binding.DoNothing;
			return (string)parameter;
		}

		#endregion
	}
}
