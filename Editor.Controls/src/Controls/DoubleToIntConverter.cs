/*
 * Rounds a bound double to the nearest int, mapping NaN to 0, and widens an int back to double.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls
{
  public class DoubleToIntConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        double d = (double)value;
        // Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        return double.IsNaN(d) ? 0 : (int)Math.Round(d);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (double)(int)value;
    }

    #endregion
  }
}
