/*
 * Formats a font size for display: null gives the Mixed text, a double gives its plain string
 * form, other types throw, and ConvertBack throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Calretec.Controls.Properties;

namespace Calretec.Controls;

public class FontSizeConverter : IValueConverter
{
	public FontSizeConverter()
	{
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null)
		{
			return StringTable.Mixed;
		}
		if (value is double?)
		{
			double? fontSize = (double?)value;
			if (!fontSize.HasValue)
			{
				return StringTable.Mixed;
			}
			// Interpolation formats with the current thread culture, not the culture argument.
			return $"{fontSize.Value}";
		}
		if (value is double)
		{
			return $"{(double)value}";
		}
		throw new InvalidOperationException();
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotImplementedException();
	}
}
