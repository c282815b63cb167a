using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{

	/// <summary>
	/// A replacemnet for the WPF IValueConverter.
	/// </summary>
	/// <remarks>
	/// This converter reports a large number of errors encountered at design-time that are hard to find and can prevent the design surface from rendering.
	/// 
	/// In practice, I have not found any problems in run-time, and this allows me to develop more rapidly in Visual Studio.
	/// 
	/// However, it would seem necessary to revisit this class at a later time to determine if WPF 3.0 requires more reliable support for design-time operation.
	/// </remarks>
	public abstract class ValueConverterBase : IValueConverter
	{

		#region Constructors
		#endregion

		#region IValueConverter Members

		#region Abstract

		/// <summary>
		/// Derived converters must implement the forward conversion. Only the back conversion has a
		/// default.
		/// </summary>
		public abstract object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture);

		#endregion

		/// <summary>
		/// A converter that does not implement a value translation.
		/// </summary>
		/// <remarks>
		/// Your class should override this method if desired.
		/// </remarks>
		public virtual object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way by default. A derived class used in a TwoWay binding must override this
			// method.
			throw new System.NotImplementedException();
		}

		#endregion
	}
}
