/*
 * Maps a bound number to a logarithm and back, with one base for inputs at or above 1 and another
 * below 1. Setting Base sets both, and both start at 4.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calretec.Controls.Converters;

public class LogConverter : IValueConverter
{
    private double positiveBase = 4.0;
    private double negativeBase = 4.0;

    public LogConverter()
    {
    }

    public double Base
    {
        get
        {
            return this.PositiveBase;
        }
        set
        {
            this.PositiveBase = this.NegativeBase = value;
        }
    }

    public double PositiveBase
    {
        get
        {
            return this.positiveBase;
        }
        set
        {
            this.positiveBase = value;
        }
    }

    public double NegativeBase
    {
        get
        {
            return this.negativeBase;
        }
        set
        {
            this.negativeBase = value;
        }
    }

    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          CultureInfo culture)
    {
        var d = ConverterHelper.GetDouble(value);
        // With both bases at 4, 16 gives 2 and 0.25 gives -1. Inputs of 1 or more use PositiveBase
        // and smaller ones NegativeBase.
        return d >= 1.0 ? Math.Log(d) / Math.Log(this.PositiveBase) : Math.Log(d) / Math.Log(this.NegativeBase);
    }

    public object ConvertBack(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
    {
        var d = ConverterHelper.GetDouble(value);
        // The split at 0 here matches the split at 1 in Convert, because the log of 1 is 0, so
        // each side maps back through the base it was produced with.
        return d >= 0.0 ? Math.Pow(this.PositiveBase, d) : Math.Pow(this.NegativeBase, d);
    }
}
