using System;

namespace Calretec.Imaging.Primitives;

public partial struct PixelBgra128s : IFormattable
{
    /// <summary>
    /// Fields are in B, G, R, A order so the memory layout matches BGRA order; reordering them
    /// breaks raw copies.
    /// </summary>
    public int B; // alignment issue... B must be the first... stupid!
    public int G;
    public int R;
    public int A;

    public PixelBgra128s(int r, int g, int b, int a)
    {
        B = b;
        G = g;
        R = r;
        A = a;
    }

    /// <summary>
    /// Integer arithmetic is unchecked by default, so sums and products wrap on overflow.
    /// </summary>
    public static PixelBgra128s operator +(PixelBgra128s point1, PixelBgra128s point2)
    {
        return new PixelBgra128s(point1.R + point2.R, point1.G + point2.G, point1.B + point2.B, point1.A + point2.A);
    }

    public static PixelBgra128s operator -(PixelBgra128s point1, PixelBgra128s point2)
    {
        return new PixelBgra128s(point1.R - point2.R, point1.G - point2.G, point1.B - point2.B, point1.A - point2.A);
    }

    public static PixelBgra128s operator *(PixelBgra128s point1, PixelBgra128s point2)
    {
        return new PixelBgra128s(point1.R * point2.R, point1.G * point2.G, point1.B * point2.B, point1.A * point2.A);
    }

    /// <summary>
    /// Integer division truncates toward zero, and a zero divisor channel throws
    /// DivideByZeroException.
    /// </summary>
    public static PixelBgra128s operator /(PixelBgra128s point1, PixelBgra128s point2)
    {
        return new PixelBgra128s(point1.R / point2.R, point1.G / point2.G, point1.B / point2.B, point1.A / point2.A);
    }

    public static bool operator ==(PixelBgra128s point1, PixelBgra128s point2) =>
        point1.R == point2.R && point1.G == point2.G && point1.B == point2.B && point1.A == point2.A;

    public static bool operator !=(PixelBgra128s point1, PixelBgra128s point2) => !(point1 == point2);

    /// <summary>
    /// For ints this gives the same result as ==; both forms are kept for the usual equality API.
    /// </summary>
    public static bool Equals(PixelBgra128s point1, PixelBgra128s point2) =>
        point1.R.Equals(point2.R) && point1.G.Equals(point2.G) && point1.B.Equals(point2.B) &&
        point1.A.Equals(point2.A);

    public override bool Equals(object? o)
    {
        if (o == null || !(o is PixelBgra128s))
        {
            return false;
        }

        return Equals(this, (PixelBgra128s)o);
    }

    public bool Equals(PixelBgra128s value) => Equals(this, value);

    public override int GetHashCode() => R.GetHashCode() ^ B.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();

    public override string ToString() => ConvertToString(null, null);

    public string ToString(IFormatProvider? provider) => ConvertToString(null, provider);

    string IFormattable.ToString(string? format, IFormatProvider? provider)
    {
        return ConvertToString(format, provider);
    }
}
