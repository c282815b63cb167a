/*
 * Converts points to pixels at LogicalDpi, which is 96 by default, with 72 points to the inch. At
 * 96, 12 points give 16 pixels, and reverse turns 16 back into 12.
 */
using System;
using System.Windows;

namespace Calretec.Controls.Converters;

public class PointsToPixelsConverter : UnitToUnitConverter
{
    private double logicalDpi;

    public PointsToPixelsConverter()
    {
        this.LogicalDpi = 96.0;
    }

    public double LogicalDpi
    {
        get
        {
            return this.logicalDpi;
        }
        set
        {
            this.logicalDpi = value;
        }
    }

    public override double Convert(double x,
                                   bool reverse)
    {
        return reverse ? x * 72.0 / this.LogicalDpi : x * this.LogicalDpi / 72.0;
    }
}
