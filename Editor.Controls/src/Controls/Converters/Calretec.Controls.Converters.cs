/*
 * Value converters for XAML bindings. The boolean-driven converters pass the value and the
 * converter parameter through ConverterHelper.GetConditionalVisibility and then map its result.
 * Visible maps to a star row or column size, to TrueValue, or to a Visibility. BrushConverter
 * turns colors into brushes, and the centimetre converter scales by a DPI.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Calretec.Controls.Converters
{
	public class BooleanToGridLengthConverter : ValueConverterBase
	{
		public BooleanToGridLengthConverter()
		{ }

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var condition = ConverterHelper.GetBool(value);
			var visibility = ConverterHelper.GetConditionalVisibility(condition, parameter, false);

			// A star length takes the remaining space, while Auto sizes the row or column to its
			// content.
			return (visibility == Visibility.Visible)
				? new GridLength(1, GridUnitType.Star)
				: GridLength.Auto;
		}
	}

	public class BooleanToValueConverter : ValueConverterBase
	{
		public BooleanToValueConverter()
		{ }

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var condition = ConverterHelper.GetBool(value);
			var visibility = ConverterHelper.GetConditionalVisibility(condition, parameter, false);

			return (visibility == Visibility.Visible) ? TrueValue : FalseValue;
		}
		public override object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
		{
			// value is compared with TrueValue by Equals, so an equal boxed value or string
			// matches. Anything else maps to false before the optional inversion.
			var result = Equals(value, TrueValue);
			if (ConverterHelper.GetInvert(parameter))
				result = !result;
			return result;
		}

		public object? TrueValue { get; set; }
		public object? FalseValue { get; set; }
	}

	public class BooleanToVisibilityConverter : ValueConverterBase
	{
		public BooleanToVisibilityConverter()
		{ }

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var condition = ConverterHelper.GetBool(value);
			var visibility = ConverterHelper.GetConditionalVisibility(condition, parameter, false);

			// With Hidden set, a hidden element keeps its layout space instead of collapsing.
			if (Hidden && visibility == Visibility.Collapsed)
				visibility = Visibility.Hidden;

			return visibility;
		}

		public override object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
		{
			var result = ConverterHelper.IsVisible(value);
			if (ConverterHelper.GetInvert(parameter))
				result = !result;
			return result;
		}

		public bool Hidden { get; set; }
	}

	public class BrushConverter : IValueConverter
	{
		public BrushConverter()
		{ }

		public object? Convert(object value, Type targetType, object? parameter, CultureInfo culture)
		{
			// Null gives a transparent brush rather than null. A Brush passes through, a Color is
			// wrapped in a SolidColorBrush, and any other type gives null.
			if (value == null)
				return Brushes.Transparent;
			else if (value is Brush)
				return value;
			else if (value is Color)
				return new SolidColorBrush((Color)value);
			else
				return null;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public class CentimetersToPixelsConverter : UnitToUnitConverter
	{
		public CentimetersToPixelsConverter()
		{
			LogicalDpi = 96;
		}

		/// <summary>
		/// Set this to match other screens. At 144 DPI, for example, 1 cm is about 56.7 pixels.
		/// </summary>
		public double LogicalDpi { get; set; }

		/// <summary>
		/// A centimetre is LogicalDpi / 2.54 pixels, at the default 96 DPI about 37.8. reverse
		/// turns pixels back into centimetres, dividing by the same factor.
		/// </summary>
		public override double Convert(double x, bool reverse)
		{
			if (reverse)
				return x * 2.54 / LogicalDpi;

			else
				return x * LogicalDpi / 2.54;
		}
	}
}
