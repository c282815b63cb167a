/*
 * Degree-based angle helpers for a ring split into segments around center angles, with boundaries
 * (handles) at the midpoints between neighbouring centers. GetHandles and GetValues convert
 * between the two forms using wrapped forward midpoints. MoveHandle shifts one boundary and
 * converts back. A small settings object carries a side length for templates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls. Primitives;
using System.Windows.Media;

namespace Calretec.Controls;

public static class ColorWheelHelper
{
    public static double GetAngleMod (Vector vector) => AngleMod (GetAngle (vector));
    /// <summary>
    /// Atan2 returns radians in (-π, π], so this yields (-180, 180]. GetAngleMod maps the result
    /// into [0, 360); for example, (0, -1) gives -90, then 270.
    /// </summary>
    public static double GetAngle (Vector vector) => Math.Atan2 (vector.Y, vector.X) * 180.0 / Math.PI;

    /// <summary>
    /// Wraps the index by one length only, so it is valid from -Length to 2*Length-1; callers pass
    /// i-1 and i+1.
    /// </summary>
    private static double GetValue (double[] values, int index)
    {
        if (index < 0) index += values.Length;
        if (index >= values.Length) index -= values.Length;
        return values[index];
    }

    public static double AngleMod (double angle)
    {
        while (angle < 0.0) angle += 360;
        while (angle >= 360) angle -= 360;
        return angle;
    }

    /// <summary>
    /// Forward distance in increasing angle; for example, start 350 and end 10 turns end into 370
    /// and returns 20.
    /// </summary>
    private static double GetDistance (double start, double end)
    {
        while (end < start) end += 360;
        return end - start;
    }

    /// <summary>
    /// Moves forward from value1 by the fraction value3 of the forward gap to value2; for example,
    /// 350, 10, 0.5 gives 360, which normalizes to 0.
    /// </summary>
    public static double AngleLerp (double value1, double value2, double value3)
    {
        double dist = GetDistance (value1, value2);
        return AngleMod (value1 + dist * value3);
    }
    
    /// <summary>
    /// Handle i sits midway between value i-1 and value i, so handle 0 wraps from the last value to
    /// the first.
    /// </summary>
    public static double[] GetHandles(double[] values)
    {
        double[] handles = new double[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            double a = GetValue (values, i - 1);
            double b = GetValue (values, i);
            handles[i] = AngleLerp (a, b, 0.5);
        }
        return handles;
    }

    /// <summary>
    /// Reverse of GetHandles: value i is the forward midpoint of handle i and handle i+1.
    /// </summary>
    public static double[] GetValues (double[] handles)
    {
        double[] values = new double[handles.Length];
        for (int i = 0; i < handles.Length; i++)
        {
            double a = GetValue (handles, i);
            double b = GetValue (handles, i + 1);
            values[i] = AngleLerp (a, b, 0.5);
        }
        return values;
    }


    public static double[] MoveHandle(double[] values, int selected, bool end, double delta)
    {
        var handles = GetHandles (values);
        // With end set, the boundary after the selected segment moves instead of the one before
        // it.
        if (end) selected++;
        handles[selected] += delta;
        return GetValues (handles);
    }

    /// <summary>
    /// Example: values [0, 120, 240] with index 0 give start 300 (midpoint of 240 and 0), end 60
    /// (midpoint of 0 and 120) and range 120.
    /// </summary>
    public static void GetRange (double[] values, int index, out double start, out double end, out double range)
    {
        double a = GetValue (values, index - 1);
        double b = GetValue (values, index);
        double c = GetValue (values, index + 1);
        start = AngleLerp (a, b, 0.5);
        end = AngleLerp (b, c, 0.5);
        range = GetDistance (start, end);
    }

    public static Vector GetVector (double hue, double length = 1)
    {
        // Matrix.Rotate takes degrees, so rotating (length, 0) by hue points along that angle.
        // GetAngleMod of the result returns the hue modulo 360.
        var matrix = Matrix.Identity;
        matrix.Rotate (hue);
        Vector v = new Vector (length, 0);
        v = matrix.Transform (v);
        return v;
    }
}

/// <summary>
/// Holds MaxSideLength, defaulting to 0, as a dependency property so template elements can bind to
/// it.
/// </summary>
public class ColorWheelTemplateSettings : DependencyObject
{
    public ColorWheelTemplateSettings() { }

    public static readonly DependencyProperty MaxSideLengthProperty = DependencyProperty.Register (nameof (MaxSideLength), typeof (double), typeof (ColorWheelTemplateSettings), new PropertyMetadata (0d));
    public double MaxSideLength
    {
        get => (double) GetValue (MaxSideLengthProperty);
        set => SetValue (MaxSideLengthProperty, value);
    }
}
