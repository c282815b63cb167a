/*
 * Shows only the file-name part of a bound path string; the binding is one-way, since ConvertBack
 * throws NotSupportedException.
 */
namespace Calretec.Engine.Converters
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Windows.Data;

	public class PathToFileNameConverter : IValueConverter
	{
		#region Constructors

		public PathToFileNameConverter()
		{
		}
		
#endregion// Constructors
		#region Public Methods
	
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A non-string value throws InvalidCastException, and null passes through as null.
			return Path.GetFileName((string) value);
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion// Public Methods
	}
}
