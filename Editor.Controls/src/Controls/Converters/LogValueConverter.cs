/*
 * Shows a value stored on a logarithmic scale as a number in a chosen unit, and parses typed text
 * back onto that scale. It uses the Unit, Format and Conversions members of UnitConverter.
 * Exponents of 0 or more use the positive base and negative ones the negative base. The default
 * for both is 10.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Calretec.Controls.Converters;

public class LogValueConverter : UnitConverter
{
    private double positiveBase;
    private double negativeBase;

    public LogValueConverter(string unit, string format, double b = 10.0)
        : base(unit, format)
    {
        this.positiveBase = b;
        this.negativeBase = b;
    }

    public LogValueConverter(string unit, string format, double negb, double posb)
        : base(unit, format)
    {
        this.positiveBase = posb;
        this.negativeBase = negb;
    }

    public double Base
    {
        get
        {
            return this.positiveBase;
        }
    }

    public double NegativeBase
    {
        get
        {
            return this.negativeBase;
        }
    }

    protected override string ToString(double d, CultureInfo culture)
    {
        // Example with base 10 and a unit factor of 1: exponent 2 prints as 100 in Format, and
        // exponent -1 prints as 0.1.
        return d >= 0.0 ? (Math.Pow(this.positiveBase, d) / this.Conversions[this.Unit]).ToString(this.Format) : (Math.Pow(this.negativeBase, d) / this.Conversions[this.Unit]).ToString(this.Format);
    }

    protected override object FromString(string s, CultureInfo culture)
    {
        var a = s.Trim();
        var length = a.Length;
        var r = 0;
        if (a.EndsWith("<suffix>"))
        {
            r = 1;
        }
        // When the text ends with the suffix literal checked above, one trailing character is
        // dropped before parsing.
        var x = a.Substring(0, length - r);
        
        // The text is tried first in the binding culture and then in the invariant culture. When
        // neither parse succeeds, UnsetValue is returned and no value reaches the source.
        if (double.TryParse(x, NumberStyles.Float, culture, out var f1))
        {
            var d = f1 * this.Conversions[this.Unit];
            return d >= 1.0 ? Math.Log(d) / Math.Log(this.positiveBase) : Math.Log(d) / Math.Log(this.negativeBase);
        }
        else if (double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var f2))
        {
            var d = f2 * this.Conversions[this.Unit];
            return d >= 1.0 ? Math.Log(d) / Math.Log(this.positiveBase) : Math.Log(d) / Math.Log(this.negativeBase);
        }
        else
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
