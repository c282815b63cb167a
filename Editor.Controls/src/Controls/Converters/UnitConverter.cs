using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;
using System.Collections.Generic;


namespace Calretec.Controls.Converters
{
	/// <summary>
	/// 
	/// 
	/// A value converter capable of converting units to reference pixels and vice versa.
	/// 
	/// 
	/// The unit, format and conversion factors can be set either programatically or through XAML. A static property is also available for the most common scenario.
	/// 
	/// 
	/// Points are the standard measurement for document and user interfaces. Point is defined as 1/72 of an inch (1.33333333 reference pixels at 96 PPI).
	/// The LengthConverter uses a conversion factor of 37.8 pixels per centimeter. 
	/// 
	/// </summary>
	public class UnitConverter : IValueConverter
	{
		
		/// <summary>
		/// Maps each unit suffix to reference pixels per unit. Both parsing and formatting look
		/// units up here.
		/// </summary>
		Dictionary<string, double> conversions = new Dictionary<string, double>();
		string unit;
		string format;
		bool showPlusForPositiveValue;

		public UnitConverter()
		{
		}

		public UnitConverter(string unit, string format)
		{
			Unit = unit;
			Format = format;
		}

		/// <summary>
		/// A default UnitConverter for working with standard reference pixels.
		/// </summary>
		public static UnitConverter LengthConverter
		{
			get
			{
				var pixel = "px";
				var cm = "cm";
				var inch = "in";
				var pt = "pt";
				var mm = "mm";
				var micrometer = "um";
				var micrometerSymbol = "\u00b5m";

				// A new instance is built on every get, so changes made to one instance never
				// affect the others. The default unit follows the system region: cm for metric
				// regions, in otherwise.
				var converter = new UnitConverter(RegionInfo.CurrentRegion.IsMetric ? cm : inch, "{0}");
				converter.Conversions.Add(pixel, 1D);
				converter.Conversions.Add(inch, 96D);
				converter.Conversions.Add(cm, 96D / 2.54D);
				converter.Conversions.Add(pt, 96D / 72D);
				converter.Conversions.Add(mm, 96D / 25.4D);
				// This is 96 / 25400, the pixels in one micrometer. Both spellings share the same
				// factor.
				converter.Conversions.Add(micrometer, 0.00377952755905512D);
				converter.Conversions.Add(micrometerSymbol, 0.00377952755905512D);
				return converter;
			}
		}

		#region IValueConverter Members

		/// <summary>
		/// Converts a double value to a string value.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Not implemented.</param>
		/// <param name="culture">Culture to use in the conversion.</param>
		/// <returns>String value representing the source value.</returns>
		/// <exception cref="System.ArgumentException">The target type is not a string.</exception>
		/// <exception cref="System.ArgumentNullException">The target type is null.</exception>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == null)
				throw new ArgumentNullException("targetType");

			if (targetType != typeof(string))
				throw new ArgumentException("Invalid target; target must be typeof(string)");

			// Only doubles are formatted. Any other value, including a boxed int, yields
			// UnsetValue.
			if (value != null && value is double)
				return ToString((double)value, culture);
			else
				return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// Converts a string value to a double value.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <param name="targetType">Target type. Must be double.</param>
		/// <param name="parameter">Not implemented.</param>
		/// <param name="culture">Culture to use in the conversion.</param>
		/// <returns>Double value representing the string. Units are converted to reference pixels.</returns>
		/// <exception cref="System.ArgumentException">The target type is not a double.</exception>
		/// <exception cref="System.ArgumentNullException">The target type is null.</exception>
		/// <example>
		/// If the current culture is the United States, the units will be inches.
		/// 
		/// <code>
		/// FromString("1.00in)
		/// </code>
		/// Would return 1.00 * 96 (the number of reference pixels in an inch).
		/// </example>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == null)
				throw new ArgumentNullException("targetType");

			if (targetType != typeof(double))
				throw new ArgumentException("Invalid target; target must be typeof(string)");

			// Only strings are parsed. Anything else yields UnsetValue.
			if (value != null && value is string)
				return FromString((string)value, culture);
			else
				return DependencyProperty.UnsetValue;
		}

		#endregion

		public Dictionary<string, double> Conversions
		{
			get
			{
				return conversions;
			}
		}

		protected virtual string ToString(double d, CultureInfo culture)
		{
			// nan
			if (Double.IsNaN(d))
				return "Auto";

			// find the multiple
			foreach (KeyValuePair<string, double> kvp in this.Conversions)
			{
				if (kvp.Key == this.Unit)
				{
					// The value is shown in the current unit. For example, 96 px with unit "in"
					// and format "{0}" gives "1in", or "1in+" when the plus option is on. The plus
					// sign goes after the unit.
					bool showPlus = d / kvp.Value > 0 && this.ShowPlusForPositiveValue;
					return string.Format(
						"{0}{1}{2}",
						string.Format(culture, this.Format, d / kvp.Value),
						this.Unit,
						showPlus ? "+" : string.Empty);
				}
			}

			// no multiple
			return string.Format(culture, this.Format, d);
		}

		protected virtual object FromString(string s, CultureInfo culture)
		{
			double result;

			// trim
			string str = s.Trim();
			// nune
			if (string.Equals(str, "Auto", StringComparison.OrdinalIgnoreCase))
				return Double.NaN;

			// gather multiple
			double m = 1d;
			int unitLength = 0;
			// The first key in insertion order that is a suffix of the input wins. New units must
			// not end in an existing key that was added earlier.
			foreach (KeyValuePair<string, double> multiple in this.Conversions)
			{
				if (str.EndsWith(multiple.Key))
				{
					unitLength = multiple.Key.Length;
					m = multiple.Value;
					break;
				}
			}

			// For example, "2.54cm" leaves "2.54", which becomes 2.54 * 96 / 2.54 = 96 pixels.
			string number = str.Substring(0, str.Length - unitLength);

			// parse
			if (double.TryParse(number, NumberStyles.Float, culture, out result))
			{
				// use the default multiple
				if (unitLength == 0 && !string.IsNullOrEmpty(Unit) && !this.Conversions.TryGetValue(this.Unit, out m))
					m = 1d;
				// normalize
				return result * m;
			}

			// parse with invariant culture (in case the user has changed systems)
			if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			{
				// use the default multiple
				if (unitLength == 0 && !string.IsNullOrEmpty(Unit) && !this.Conversions.TryGetValue(this.Unit, out m))
					m = 1d;
				// normalize
				return result * m;
			}

			// parse failed
			return DependencyProperty.UnsetValue;
		}

		/// <summary>
		/// The converter's current unit. 
		/// </summary>
		/// <remarks>
		/// 
		///This property will usually be one of the values determined by the <see cref="LengthConverter" /> property.
		///
		///If the units do not match one of those determined by <see cref="LengthConverter" />, the source value will be returned.
		/// </remarks>
		public string Unit
		{
			get { return unit; }
			set
			{

				unit = value;
			}
		}

		/// <summary>
		/// The format string for the source value prior to adding the units. By default, the property is "{0}".
		/// </summary>
		public string Format
		{
			get { return format; }
			set { format = value; }
		}

		/// <summary>
		/// Use a "+" when displaying positive values.
		/// </summary>
		public bool ShowPlusForPositiveValue
		{
			get { return showPlusForPositiveValue; }
			set { showPlusForPositiveValue = value; }
		}
	}
}
