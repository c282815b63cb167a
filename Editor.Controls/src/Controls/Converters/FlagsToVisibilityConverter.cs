/*
 * Maps a bit-flag test to an output value. The bound value and the parameter are both converted to
 * ulong, and TrueValue is returned when every bit set in the parameter is also set in the value.
 * Otherwise FalseValue is returned. The defaults are Visible and Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class FlagsToVisibilityConverter : ValueConverterBase
{
    private object trueValue;
    private object falseValue;

    public FlagsToVisibilityConverter() 
    {
        TrueValue = Visibility.Visible;
        FalseValue = Visibility.Collapsed;
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        // Any failed conversion falls to the catch and yields FalseValue, such as a null, negative
        // or non-numeric value or parameter.
        try
        {
            var x = (ulong)System.Convert.ChangeType(value, typeof(ulong));
            var y = (ulong)System.Convert.ChangeType(parameter, typeof(ulong));
            long i = (long)y;
            // Example: value 11 (binary 1011) and parameter 3 (binary 0011) give 3, which equals
            // the parameter, so TrueValue is returned.
            return ((long)x & i) == (long)y ? this.TrueValue : this.FalseValue;
        }
        catch (Exception)
        {
            return this.FalseValue;
        }
    }

    public object TrueValue
    {
        get
        {
            return this.trueValue;
        }
        set
        {
            this.trueValue = value;
        }
    }

    public object FalseValue
    {
        get
        {
            return this.falseValue;
        }
        set
        {
            this.falseValue = value;
        }
    }
}
