/*
 * Holds a chromaticity pair with arithmetic, equality, text conversion and conversion to and from
 * XYZ values. XYZtoXY divides X and Y by X+Y+Z and falls back to D50 when that sum is not
 * positive. XYtoXYZ goes the other way with Y fixed at 1, after bounding x and y. Arithmetic
 * operators return new instances, except coord-by-coord *, which returns a double; Negate, Clear
 * and the setters change this instance.
 */
using System;
using System.Globalization;

namespace Calretec.Imaging;

/// <summary>
/// Chromaticity pair (x, y). It is a mutable reference type; the static white points hand out
/// fresh copies, so changing one does not change it for other callers.
/// </summary>
public class dng_xy_coord : IFormattable
{
    internal double fX;
    internal double fY;

    public dng_xy_coord()
    {
    }

    public dng_xy_coord(double x, double y)
    {
        fX = x;
        fY = y;
    }

    private static readonly dng_xy_coord StdAPoint = new dng_xy_coord(0.4476, 0.4074);

    private static readonly dng_xy_coord D50Point = new dng_xy_coord(0.3457, 0.3585);

    private static readonly dng_xy_coord D55Point = new dng_xy_coord(0.3324, 0.3474);

    private static readonly dng_xy_coord D65Point = new dng_xy_coord(0.3127, 0.329);

    private static readonly dng_xy_coord D75Point = new dng_xy_coord(0.299, 0.3149);

    public static dng_xy_coord StdA => new dng_xy_coord(StdAPoint.fX, StdAPoint.fY);

    public static dng_xy_coord D50 => new dng_xy_coord(D50Point.fX, D50Point.fY);

    public static dng_xy_coord D55 => new dng_xy_coord(D55Point.fX, D55Point.fY);

    public static dng_xy_coord D65 => new dng_xy_coord(D65Point.fX, D65Point.fY);

    public static dng_xy_coord D75 => new dng_xy_coord(D75Point.fX, D75Point.fY);

    public double X
    {
        get => fX;
        set => fX = value;
    }

    public double Y
    {
        get => fY;
        set => fY = value;
    }

    public void Clear()
    {
        X = 0d;
        Y = 0d;
    }

    /// <summary>
    /// Both coordinates must be strictly positive; a cleared or default-constructed coordinate is
    /// not valid.
    /// </summary>
    public bool IsValid => fX > 0 && fY > 0;

    public bool NotValid => !(IsValid);

    public static bool operator ==(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        // Uses double ==, so NaN coordinates never compare equal, whereas the static Equals uses
        // double.Equals, which treats NaN as equal to NaN. A null operand throws
        // NullReferenceException.
        return vector1.X == vector2.X && vector1.Y == vector2.Y;
    }

    public static bool operator !=(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return !(vector1 == vector2);
    }

    public static bool Equals(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        if (vector1.X.Equals(vector2.X))
        {
            return vector1.Y.Equals(vector2.Y);
        }

        return false;
    }

    public override bool Equals(object o)
    {
        if (o == null || !(o is dng_xy_coord))
        {
            return false;
        }

        return Equals(this, (dng_xy_coord)o);
    }

    public bool Equals(dng_xy_coord value)
    {
        return Equals(this, value);
    }

    public override int GetHashCode()
    {
        // XOR of both hashes; swapped pairs such as (0.3, 0.4) and (0.4, 0.3) hash the same.
        return X.GetHashCode() ^ Y.GetHashCode();
    }

    /// <summary>
    /// Reads x, then y, as invariant-culture numbers and calls LastTokenRequired only after both
    /// are read.
    /// </summary>
    public static dng_xy_coord Parse(string source)
    {
        TokenizerHelper tokenizerHelper = new TokenizerHelper(source, CultureInfo.InvariantCulture);
        dng_xy_coord result = new dng_xy_coord(
            Convert.ToDouble(tokenizerHelper.NextTokenRequired(), CultureInfo.InvariantCulture),
            Convert.ToDouble(tokenizerHelper.NextTokenRequired(), CultureInfo.InvariantCulture));
        tokenizerHelper.LastTokenRequired();
        return result;
    }

    public override string ToString()
    {
        return FormatCoord(null, null);
    }

    public string ToString(IFormatProvider provider)
    {
        return FormatCoord(null, provider);
    }

    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return FormatCoord(format, provider);
    }

    /// <summary>
    /// The composite format is assembled from localized pieces with the caller's format inserted
    /// twice. The arguments are the list separator for provider, then X, then Y.
    /// </summary>
    internal string FormatCoord(string format, IFormatProvider provider)
    {
        char numericListSeparator = TokenizerHelper.GetNumericListSeparator(provider);
        return string.Format(provider, Localizer.GetString(1699761839) + format + Localizer.GetString(1699761749)
            + format + Localizer.GetString(1699761737), numericListSeparator, fX, fY);
    }

    public static dng_xy_coord operator -(dng_xy_coord vector)
    {
        return new dng_xy_coord(-vector.fX, -vector.fY);
    }

    public void Negate()
    {
        fX = -fX;
        fY = -fY;
    }

    public static dng_xy_coord operator +(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return new dng_xy_coord(vector1.fX + vector2.fX, vector1.fY + vector2.fY);
    }

    public static dng_xy_coord Add(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return new dng_xy_coord(vector1.fX + vector2.fX, vector1.fY + vector2.fY);
    }

    public static dng_xy_coord operator -(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return new dng_xy_coord(vector1.fX - vector2.fX, vector1.fY - vector2.fY);
    }

    public static dng_xy_coord Subtract(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return new dng_xy_coord(vector1.fX - vector2.fX, vector1.fY - vector2.fY);
    }

    public static dng_xy_coord operator *(dng_xy_coord vector, double scalar)
    {
        return new dng_xy_coord(vector.fX * scalar, vector.fY * scalar);
    }

    public static dng_xy_coord Multiply(dng_xy_coord vector, double scalar)
    {
        return new dng_xy_coord(vector.fX * scalar, vector.fY * scalar);
    }

    public static dng_xy_coord operator *(double scalar, dng_xy_coord vector)
    {
        return new dng_xy_coord(vector.fX * scalar, vector.fY * scalar);
    }

    public static dng_xy_coord Multiply(double scalar, dng_xy_coord vector)
    {
        return new dng_xy_coord(vector.fX * scalar, vector.fY * scalar);
    }

    /// <summary>
    /// Multiplies by the reciprocal, so dividing by zero gives infinities or NaN instead of an
    /// exception.
    /// </summary>
    public static dng_xy_coord operator /(dng_xy_coord vector, double scalar)
    {
        return vector * (1d / scalar);
    }

    public static dng_xy_coord Divide(dng_xy_coord vector, double scalar)
    {
        return vector * (1d / scalar);
    }

    /// <summary>
    /// Coord times coord is the dot product, a double, not a component-wise product; e.g.
    /// (1,2)·(3,4) = 11.
    /// </summary>
    public static double operator *(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return vector1.fX * vector2.fX + vector1.fY * vector2.fY;
    }

    public static double Multiply(dng_xy_coord vector1, dng_xy_coord vector2)
    {
        return vector1.fX * vector2.fX + vector1.fY * vector2.fY;
    }

    /// <summary>
    /// Normalizes X and Y by the sum X+Y+Z: (0.5, 0.3, 0.2) sums to 1 and gives (0.5, 0.3). A sum
    /// of zero or less, or NaN, returns a fresh D50 instead of dividing.
    /// </summary>
    public static dng_xy_coord XYZtoXY(dng_vector_3 coord)
    {
        double x = coord[0];
        double y = coord[1];
        double z = coord[2];
        double total = x + y + z;
        if (total > 0.0)
        {
            return new dng_xy_coord(x / total, y / total);
        }

        return D50;
    }

    public static dng_vector_3 XYtoXYZ(dng_xy_coord coord)
    {
        // Works on a copy, so clamping does not change the caller's coordinate.
        dng_xy_coord clamped = new dng_xy_coord(coord.X, coord.Y);
        // The Clamp bounds keep y away from zero before it is used as a divisor.
        clamped.X = clamped.X.Clamp(1.0E-06, 0.999999);
        clamped.Y = clamped.Y.Clamp(1.0E-06, 0.999999);

        // If x+y exceeds 0.999999, both are scaled down by the same factor, so 1−x−y stays
        // positive and the x:y ratio is kept. Example: (0.4, 0.7) scales by 0.999999/1.1 to about
        // (0.3636, 0.6364).
        if (clamped.X + clamped.Y > 0.999999)
        {
            double scale = 0.999999 / (clamped.X + clamped.Y);
            clamped.X *= scale;
            clamped.Y *= scale;
        }

        // The result has Y = 1, X = x/y and Z = (1−x−y)/y; for the example above, X ≈ 0.5714
        // (0.4/0.7) and Z ≈ 1.57e-6.
        return new dng_vector_3(clamped.X / clamped.Y, 1.0,
            (1.0 - clamped.X - clamped.Y) / clamped.Y);
    }

    /// <summary>
    /// Returns D50 as a new copy on every access.
    /// </summary>
    public static dng_xy_coord PCStoXY => D50;

    /// <summary>
    /// Recomputed from PCStoXY on every access, so each caller gets its own vector.
    /// </summary>
    public static dng_vector_3 PCStoXYZ => XYtoXYZ(PCStoXY);
}
