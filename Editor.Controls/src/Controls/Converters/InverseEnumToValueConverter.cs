/*
 * Returns TrueValue when the bound value's text differs from the parameter's text, ignoring case,
 * and FalseValue when they match. Both outputs are null until set. ToString is called on both
 * inputs, so neither the value nor the parameter may be null.
 */
using System;
using System.Globalization;

namespace Calretec.Controls.Converters;

public class InverseEnumToValueConverter : ValueConverterBase
{
    private object trueValue;
    private object falseValue;

    public InverseEnumToValueConverter()
    {
    }

    public override object Convert(object value,
                                   Type targetType,
                                   object parameter,
                                   CultureInfo culture)
    {
        return !string.Equals(value.ToString(), parameter.ToString(), StringComparison.OrdinalIgnoreCase) ? this.TrueValue : this.FalseValue;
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
