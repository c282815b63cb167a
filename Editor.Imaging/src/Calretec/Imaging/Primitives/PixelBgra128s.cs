/*
 * Holds one pixel as four signed 32-bit integers stored B, G, R, A, with per-channel integer
 * arithmetic, equality, hashing and formatting in the same pattern as the float pixel type.
 */
using System;

namespace Calretec.Imaging.Primitives;

public partial struct PixelBgra128s : IFormattable
{
    /// <summary>
    /// The fields lie in memory in B, G, R, A order, while the constructor takes R, G, B, A.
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
    /// Sums are integer additions in an unchecked context by default, so values past int.MaxValue
    /// wrap to negative.
    /// </summary>
    public static PixelBgra128s operator +(PixelBgra128s pixel1, PixelBgra128s pixel2)
    {
        return new PixelBgra128s(pixel1.R + pixel2.R, pixel1.G + pixel2.G, pixel1.B + pixel2.B, pixel1.A + pixel2.A);
    }

    public static PixelBgra128s operator -(PixelBgra128s pixel1, PixelBgra128s pixel2)
    {
        return new PixelBgra128s(pixel1.R - pixel2.R, pixel1.G - pixel2.G, pixel1.B - pixel2.B, pixel1.A - pixel2.A);
    }

    public static PixelBgra128s operator *(PixelBgra128s pixel1, PixelBgra128s pixel2)
    {
        return new PixelBgra128s(pixel1.R * pixel2.R, pixel1.G * pixel2.G, pixel1.B * pixel2.B, pixel1.A * pixel2.A);
    }

    /// <summary>
    /// Integer division truncates toward zero, so 7 / 2 gives 3, and a zero channel in pixel2
    /// throws DivideByZeroException.
    /// </summary>
    public static PixelBgra128s operator /(PixelBgra128s pixel1, PixelBgra128s pixel2)
    {
        return new PixelBgra128s(pixel1.R / pixel2.R, pixel1.G / pixel2.G, pixel1.B / pixel2.B, pixel1.A / pixel2.A);
    }

    /// <summary>
    /// For int fields, == and Equals give the same answer in every case.
    /// </summary>
    public static bool operator ==(PixelBgra128s pixel1, PixelBgra128s pixel2) =>
        pixel1.R == pixel2.R && pixel1.G == pixel2.G && pixel1.B == pixel2.B && pixel1.A == pixel2.A;

    public static bool operator !=(PixelBgra128s pixel1, PixelBgra128s pixel2) => !(pixel1 == pixel2);

    public static bool Equals(PixelBgra128s pixel1, PixelBgra128s pixel2) =>
        pixel1.R.Equals(pixel2.R) && pixel1.G.Equals(pixel2.G) && pixel1.B.Equals(pixel2.B) &&
        pixel1.A.Equals(pixel2.A);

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

    /// <summary>
    /// ToString with no arguments passes a null format and a null provider to ConvertToString.
    /// </summary>
    public override string ToString() => ConvertToString(null, null);

    public string ToString(IFormatProvider? provider) => ConvertToString(null, provider);

    string IFormattable.ToString(string? format, IFormatProvider? provider)
    {
        return ConvertToString(format, provider);
    }
}
