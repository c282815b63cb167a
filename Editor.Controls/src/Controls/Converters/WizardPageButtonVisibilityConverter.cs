/*
 * Works out a wizard page button's visibility from the owner's Visibility in values[0] and the
 * page's WizardPageButtonVisibility setting in values[1]. Inherit copies the owner's value, and
 * the other settings map to the Visibility of the same name.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Calretec.Controls.Converters
{
	public class WizardPageButtonVisibilityConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length != 2)
				throw new ArgumentException("WizardPageButtonVisibilityConverter expects two input values of which the first value is the owner window's visibility and the second value is the visibility of the Wizard control.");
			// Null or unset inputs count as Hidden, so an unbound page setting hides the button;
			// values of any other type make the cast throw.
			Visibility owner = values[0] == null || values[0] == DependencyProperty.UnsetValue ? Visibility.Hidden : (Visibility)values[0];
			WizardPageButtonVisibility page = values[1] == null || values[1] == DependencyProperty.UnsetValue ? WizardPageButtonVisibility.Hidden : (WizardPageButtonVisibility)values[1];
			// An enum value outside the four cases below keeps this Visible default.
			Visibility result = Visibility.Visible;
			switch (page)
			{
				case WizardPageButtonVisibility.Inherit:
					result = owner;
					break;
				case WizardPageButtonVisibility.Collapsed:
					result = Visibility.Collapsed;
					break;
				case WizardPageButtonVisibility.Hidden:
					result = Visibility.Hidden;
					break;
				case WizardPageButtonVisibility.Visible:
					result = Visibility.Visible;
					break;
			}
			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
