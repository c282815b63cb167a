/*
 * Serves as the base for converters that rescale numbers between two units. A subclass supplies
 * the scalar Convert(double, bool), and this class applies it to doubles and to every component of
 * Vector, Point, Size, Rect and Thickness values. Forward conversion passes reverse as false and
 * back-conversion passes true, so both directions share one dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{
	public abstract class UnitToUnitConverter : ValueConverterBase
	{
		public abstract double Convert(double x, bool reverse);

		#region IValueConverter Members

		#region Overrides

		public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			// The bool fourth argument selects the private dispatcher below rather than this
			// override, so the call does not recurse.
			return Convert(value, targetType, parameter, false);
		}

		public override object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(value, targetType, parameter, true);
		}

		#endregion
		#endregion

		#region Methods

		private object Convert(object value, System.Type targetType, object parameter, bool reverse)
		{
			if (value is double)
				return this.Convert((double)value, reverse);
			else if (value is Vector)
			{
				var v = (Vector)value;
				return new Vector(Convert(v.X, reverse), Convert(v.Y, reverse));
			}
			else if (value is Point)
			{
				var y = (Point)value;
				return new Point(Convert(y.X, reverse), Convert(y.Y, reverse));
			}
			else if (value is Size)
			{
				var size = (Size)value;
				// Size and Rect reject negative widths and heights, so a scalar conversion that
				// yields a negative length makes these constructors throw.
				return new Size(Convert(size.Width, reverse), Convert(size.Height, reverse));
			}
			else if (value is Rect)
			{
				Rect rect = (Rect)value;
				return new Rect(Convert(rect.X, reverse), Convert(rect.Y, reverse), Convert(rect.Width, reverse), Convert(rect.Height, reverse));
			}
			else if (value is Thickness)
			{
				Thickness t = (Thickness)value;
				return new Thickness(Convert(t.Left, reverse), Convert(t.Top, reverse), Convert(t.Right, reverse), Convert(t.Bottom, reverse));
			}
			else
				throw new NotImplementedException();
		}

		#endregion
	}
}
