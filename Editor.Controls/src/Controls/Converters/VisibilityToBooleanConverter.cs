namespace Calretec.Controls.Converters
{
	using System;
	using System.Windows;
	using System.Globalization;

	/// <summary>
	/// Converter to set a boolean value based on a Visibility value.
	/// 
	/// </summary>
	public class VisibilityToBooleanConverter : ValueConverterBase
	{
		#region Constructors

		#endregion

		#region Overrides

		/// <summary>
		/// Converts a Visibility value to a boolean value.
		/// </summary>
		/// <param name="value">Value to Convert</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter</param>
		/// <param name="culture">Culture</param>
		/// <returns>boolean value representing a Visibility</returns> 
		public override object Convert(object value, System.Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			bool result = ConverterHelper.IsVisible(value);

			// The parameter can invert the result, so Collapsed or Hidden map to true.
			if (ConverterHelper.GetInvert(parameter))
				result = !result;

			return result;
		}

		/// <summary>
		/// Converts a boolean value to a Visibility value.
		/// </summary>
		/// <param name="value">Value to Convert</param>
		/// <param name="targetType">Target type.</param>
		/// <param name="parameter">Parameter</param>
		/// <param name="culture">Culture</param>
		/// <returns>Visibility representation of a boolean value</returns> 
		public override object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
		{
			Visibility result = ConverterHelper.GetConditionalVisibility(ConverterHelper.GetBool(value), parameter, false);

			// When Hidden is set, false maps to Hidden instead of Collapsed, so the element keeps
			// its layout space.
			if (Hidden && result == Visibility.Collapsed)
				result = Visibility.Hidden;

			return result;
		}

		#endregion

		#region Properties
		#region Hidden

		bool hidden;

		/// <summary>
		/// Indicates whether the control should be hidden if a conversion to false is required.
		/// </summary>
		/// <value>
		/// Use true to hide the control, otherwise the control will be collapsed.
		/// </value>
		public bool Hidden
		{
			get { return hidden; }
			set { hidden = value; }
		}

		#endregion
		#endregion

	}
}
