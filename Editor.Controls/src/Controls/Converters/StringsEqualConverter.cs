/*
 * Returns true when every bound value equals the first one as a string, so a single value always
 * gives true. Each value must be a string or null, because any other type makes the cast throw.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	public class StringsEqualConverter : IMultiValueConverter
	{

		#region IValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			string s = (string)values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (s != (string)values[i])
				{
					return false;
				}
			}
			return true;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { Binding.DoNothing };
		}

		#endregion
	}
}
