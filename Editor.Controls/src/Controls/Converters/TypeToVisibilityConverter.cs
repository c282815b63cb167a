namespace Calretec.Controls.Converters
{
	using System;
	using System.Windows;

	public class TypeToVisibilityConverter : ValueConverterBase
	{
		#region Methods

		#region Overrides

		/// <summary>
		/// Converts a value to show or hide a control.
		/// </summary>
		/// <returns>Visibility.Visible if the type name of the value matches the parameter, otherwise Visibility.Collapsed.</returns> 
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value is shown only when the parameter is also null.
			if(value == null)
				return parameter == null ? Visibility.Visible : Visibility.Collapsed;
			// Only the short type names are compared, case-insensitively, so a string parameter
			// such as "Layer" works as well as a Type.
			string lhs = (value is Type) ? ((Type)value).Name : value.GetType().Name;
			string rhs = (parameter is Type) ? ((Type)parameter).Name : parameter.ToString();
			return String.Equals(lhs, rhs, StringComparison.OrdinalIgnoreCase) ? Visibility.Visible : Visibility.Collapsed;
		}

		#endregion
		#endregion
	}
}
