/*
 * Converts a font name string to a FontFamily for bindings and back, with null standing for a
 * mixed selection shown as the StringTable.Mixed text; any other input type throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Calretec.Controls.Properties;

namespace Calretec.Controls;

public class FontFamilyConverter : IValueConverter
{
	public FontFamilyConverter()
	{
	}

	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value == null)
		{
			return StringTable.Mixed;
		}
		if (value is string font)
		{
			return new FontFamily(font);
		}
		throw new InvalidOperationException();
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// The Mixed text maps back to null, which reverses what Convert does with a null input.
		if (value is string && (string)value == StringTable.Mixed)
		{
			return null;
		}
		if (value is FontFamily)
		{
			return ((FontFamily)value).ToString();
		}
		throw new NotImplementedException();
	}
}
