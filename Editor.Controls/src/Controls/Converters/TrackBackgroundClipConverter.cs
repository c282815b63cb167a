/*
 * Builds a clip geometry for a strip 4 units high and values[1] wide, with a hole cut where the
 * thumb sits. The hole starts at values[0], is values[2] wide and is grown by 2 on every side.
 * Example: offset 50 and thumb width 20 remove x from 48 to 72. A failed cast or an invalid
 * rectangle gives null.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{
	/// <summary>
	/// Converter for panning thumb overflow background
	/// </summary>
	public class TrackBackgroundClipConverter : IMultiValueConverter
	{
		public TrackBackgroundClipConverter()
		{
		}

		#region IValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				double offset = (double)values[0];
				double width = (double)values[1];
				double trackWidth = (double)values[2];

				Rect rect=new Rect(offset,-1,trackWidth,4);
				rect.Inflate(2, 2);
				return Geometry.Combine(new RectangleGeometry(new Rect(0, -1, width, 4)),
					new RectangleGeometry(rect), GeometryCombineMode.Exclude, null);
				
			}
			catch (Exception)
			{
				return null;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			return new object[] { Binding.DoNothing };
		}

		#endregion
	}
}
