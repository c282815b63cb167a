/*
 * Builds a window title from the application name in values[0], the document path in values[1] and
 * its modified flag in values[2], for example "a.prj * - Editor". A true values[3] in a four-value
 * call, or a missing path or flag, leaves just the application name.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{
	/// <summary>
	/// 窗口标题转换
	/// </summary>
	public sealed class WindowTitleConverter : IMultiValueConverter
	{

		#region IValueConverter Members
		//values[0]应用程序名称，values[1]文档路径，values[2]文档是否修改，values[3]是否修改该属性
		public object Convert(object[] values, Type targetType, object parameter,
			CultureInfo culture)
		{
			string title = string.Empty;//文档名称
			if (values.Length >= 1 && !string.IsNullOrEmpty(values[0] as string))
			{
				title = (string)values[0];
			}
			if (values.Length == 4 && values[3] is bool && (bool)values[3] == true)
			{//目前该属性还没有在开放的界面中被修改
				return title;//文档已修改
			}
			if (values.Length < 3 || !(!string.IsNullOrEmpty(values[1] as string) && values[2] is bool))
			{
				return title;
			}

			string docPath = (string)values[1];//评判某一文档是否已经被打开的唯一标准——path
			bool docIsModified = (bool)values[2];


			if (!string.IsNullOrEmpty(docPath))
			{
				// Only the file name of the path is shown, and " *" marks a modified document.
				title = Path.GetFileName(docPath) + (docIsModified ? " *" : string.Empty) + " - " + title;
			}

			return title;

		}


		public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
			CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
