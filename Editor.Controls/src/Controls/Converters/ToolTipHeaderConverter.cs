/*
 * Joins a project name and a display name into a tooltip header such as "Core(Main)"; with no
 * display name, only the project name is returned. Non-string values count as null, and
 * back-conversion is unsupported.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	public sealed class ToolTipHeaderConverter : IMultiValueConverter
	{

		#region IValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter,
			CultureInfo culture)
		{
			//values[0]=projectName, values[1]=displayName
			string projectName = values[0] as string;
			string displayName = values[1] as string;
			if (!string.IsNullOrEmpty(displayName)) return string.Format("{0}({1})", projectName, displayName);
			return projectName;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
			CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
