/*
 * Holds one pixel as four floats stored B, G, R, A, with per-channel arithmetic, blending, a
 * weighted luminance, and a conversion from PixelBgra32 that sends each colour byte through
 * ColorHelper.sRgbToScRgb and divides alpha by 255. Equality, hashing and formatting follow the
 * same pattern as the other pixel structs.
 */
using System;
using System.Windows;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.Primitives;

public partial struct PixelBgra128F : IFormattable
{
    public float B; // alignment issue... B must be the first... stupid!
    public float G;
    /// <summary>
    /// Declaration order fixes the memory order as B, G, R, A, while the constructors take their
    /// arguments in R, G, B, A order.
    /// </summary>
    public float R;
    public float A;

    public PixelBgra128F(float r, float g, float b, float a)
    {
        B = b;
        G = g;
        R = r;
        A = a;
    }

    /// <summary>
    /// Builds a gray pixel: all three colour channels get l, and alpha is set separately.
    /// </summary>
    public PixelBgra128F(float l, float a)
    {
        B = l;
        G = l;
        R = l;
        A = a;
    }

    public float L
    {
        // Weights R, G and B at 0.2125, 0.7154 and 0.0721 and sums them in double; pure red at 1.0
        // gives 0.2125. The setter writes one gray value to all three colour channels and leaves A
        // alone.
        get { return (float)(R * (double)0.2125f + G * (double)0.7154f + B * (double)0.0721f); }
        set { R = G = B = value; }
    }

    public static explicit operator PixelBgra128F(PixelBgra32 point)
    {
        // Alpha 255 maps to 1.0 and 128 to about 0.502.
        return new PixelBgra128F(
            ColorHelper.sRgbToScRgb(point.R),
            ColorHelper.sRgbToScRgb(point.G),
            ColorHelper.sRgbToScRgb(point.B),
            point.A / 255.0f
        );
    }

    /// <summary>
    /// Every arithmetic operator also applies to alpha; float division by zero yields infinity or
    /// NaN rather than throwing.
    /// </summary>
    public static PixelBgra128F operator +(PixelBgra128F pixel1, PixelBgra128F pixel2)
    {
        return new PixelBgra128F(pixel1.R + pixel2.R, pixel1.G + pixel2.G, pixel1.B + pixel2.B, pixel1.A + pixel2.A);
    }

    public static PixelBgra128F operator -(PixelBgra128F pixel1, PixelBgra128F pixel2)
    {
        return new PixelBgra128F(pixel1.R - pixel2.R, pixel1.G - pixel2.G, pixel1.B - pixel2.B, pixel1.A - pixel2.A);
    }

    public static PixelBgra128F operator *(PixelBgra128F pixel1, PixelBgra128F pixel2)
    {
        return new PixelBgra128F(pixel1.R * pixel2.R, pixel1.G * pixel2.G, pixel1.B * pixel2.B, pixel1.A * pixel2.A);
    }

    public static PixelBgra128F operator /(PixelBgra128F pixel1, PixelBgra128F pixel2)
    {
        return new PixelBgra128F(pixel1.R / pixel2.R, pixel1.G / pixel2.G, pixel1.B / pixel2.B, pixel1.A / pixel2.A);
    }

    public static PixelBgra128F operator *(PixelBgra128F point, float coefficient) =>
        new PixelBgra128F(
            point.R * coefficient,
            point.G * coefficient,
            point.B * coefficient,
            point.A * coefficient
        );

    public static PixelBgra128F operator /(PixelBgra128F point, float coefficient) =>
        new PixelBgra128F(
            point.R / coefficient,
            point.G / coefficient,
            point.B / coefficient,
            point.A / coefficient
        );

    /// <summary>
    /// Alpha 0 returns pixel1 and alpha 1 returns pixel2; for an R of 0.2 toward 0.6 at 0.5, the
    /// result is 0.4.
    /// </summary>
    public static PixelBgra128F Lerp(PixelBgra128F pixel1, PixelBgra128F pixel2, float alpha) =>
        new PixelBgra128F(
            pixel1.R + (pixel2.R - pixel1.R) * alpha,
            pixel1.G + (pixel2.G - pixel1.G) * alpha,
            pixel1.B + (pixel2.B - pixel1.B) * alpha,
            pixel1.A + (pixel2.A - pixel1.A) * alpha
        );

    /// <summary>
    /// Moves only the colour channels toward a single gray level and copies pixel1's alpha through.
    /// </summary>
    public static PixelBgra128F Lerp(PixelBgra128F pixel1, float gray, float alpha) =>
        new PixelBgra128F(
            pixel1.R + (gray - pixel1.R) * alpha,
            pixel1.G + (gray - pixel1.G) * alpha,
            pixel1.B + (gray - pixel1.B) * alpha,
            pixel1.A
        );

    /// <summary>
    /// Uses float ==, so a pixel holding NaN never equals itself here, whereas the static Equals
    /// uses float.Equals, which treats NaN as equal to NaN.
    /// </summary>
    public static bool operator ==(PixelBgra128F pixel1, PixelBgra128F pixel2) =>
        pixel1.R == pixel2.R && pixel1.G == pixel2.G && pixel1.B == pixel2.B && pixel1.A == pixel2.A;

    public static bool operator !=(PixelBgra128F pixel1, PixelBgra128F pixel2) => !(pixel1 == pixel2);

    public static bool Equals(PixelBgra128F pixel1, PixelBgra128F pixel2) =>
        pixel1.R.Equals(pixel2.R) &&
        pixel1.G.Equals(pixel2.G) &&
        pixel1.B.Equals(pixel2.B) &&
        pixel1.A.Equals(pixel2.A);

    public override bool Equals(object? o)
    {
        if (o == null || !(o is PixelBgra128F))
        {
            return false;
        }

        return Equals(this, (PixelBgra128F)o);
    }

    public bool Equals(PixelBgra128F value) => Equals(this, value);

    public override int GetHashCode() => R.GetHashCode() ^ B.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();

    /// <summary>
    /// All string forms go through ConvertToString; the plain overloads pass a null format.
    /// </summary>
    public override string ToString() => ConvertToString(null, null);

    public string ToString(IFormatProvider? provider) => ConvertToString(null, provider);

    string IFormattable.ToString(string? format, IFormatProvider? provider)
    {
        return ConvertToString(format, provider);
    }
}
