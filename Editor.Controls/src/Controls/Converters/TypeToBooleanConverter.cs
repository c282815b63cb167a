namespace Calretec.Controls.Converters
{
	using System;
	using System.Windows;

	public class TypeToBooleanConverter : ValueConverterBase
	{
		#region Methods

		#region Overrides

		/// <summary>
		/// Compares the type name of a value with the type name given as parameter.
		/// </summary>
		/// <returns>true if the type names match, otherwise false.</returns> 
		public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value matches only a null parameter.
			if(value == null)
				return parameter == null;
			// Only the short type names are compared, case-insensitively, so types with the same
			// name in different namespaces also match.
			string lhs = (value is Type) ? ((Type)value).Name : value.GetType().Name;
			string rhs = (parameter is Type) ? ((Type)parameter).Name : parameter.ToString();
			return String.Equals(lhs, rhs, StringComparison.OrdinalIgnoreCase);
		}


		public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A true value returns the parameter cast to Type, so the parameter must be a Type or
			// null.
			if(ConverterHelper.GetBool(value)) return (Type)parameter;
			return null;
		}

		#endregion
		#endregion
	}
}
