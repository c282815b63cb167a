using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Calretec.Engine.Models;

namespace Engine.Converters
{
	/// <summary>
	/// Maps an <see cref="EditState"/> to the tab index that shows it and back; the index is the
	/// enum's value.
	/// </summary>
	public class EditStateToIndexConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is EditState state ? (int)state : DependencyProperty.UnsetValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is int index && Enum.IsDefined(typeof(EditState), index) ? (EditState)index : DependencyProperty.UnsetValue;
		}
	}
}
