/*
 * Picks between two bound values: values[1] when ConverterHelper.GetBool reads values[0] as false,
 * otherwise values[2]. At least three values are needed, and back-conversion throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// Converter for PagingSlider ToolTip.
	/// </summary>
	public class ValueSelectorConverter : IMultiValueConverter
	{

		#region IValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (!ConverterHelper.GetBool(values[0])) return values[1];
			return values[2];
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

	}
}
