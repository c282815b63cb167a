/*
 * Holds one 8-bit-per-channel pixel stored B, G, R, A and converts between it and float pixels:
 * ColorHelper.ScRgbTosRgb maps the float colour channels to bytes, and alpha is scaled by 255 and
 * rounded. It also offers an integer luminance and in-place desaturation.
 */
using System;
using System.Windows;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.Primitives;

public partial struct PixelBgra32 : IFormattable
{
    /// <summary>
    /// The field order gives byte order B, G, R, A in memory.
    /// </summary>
    public byte B; // alignment issue... B must be the first... stupid!
    public byte G;
    public byte R;
    public byte A;

    public PixelBgra32(byte r, byte g, byte b, byte a)
    {
        B = b;
        G = g;
        R = r;
        A = a;
    }

    public byte L
    {
        // Weights R, G and B at 0.3, 0.59 and 0.11, adds 0.5 and truncates, which rounds; pure red
        // 255 gives 76.5 + 0.5, so 77.
        get { return (byte)(R * (double)0.3f + G * (double)0.59f + B * (double)0.11f + 0.5); }
        set { R = G = B = value; }
    }

    public void Desaturate()
    {
        // The getter is read once, so all three channels receive the same gray computed from the
        // original colours.
        R = G = B = L;
    }

    /// <summary>
    /// Alpha 0.5 becomes 127.5 + 0.5, which truncates to 128.
    /// </summary>
    public static explicit operator PixelBgra32(PixelBgra128F color)
    {
        return new PixelBgra32(
            ColorHelper.ScRgbTosRgb(color.R),
            ColorHelper.ScRgbTosRgb(color.G),
            ColorHelper.ScRgbTosRgb(color.B),
            (byte)(color.A * 255.0 + 0.5)
        );
    }

    public static bool operator ==(PixelBgra32 pixel1, PixelBgra32 pixel2) =>
        pixel1.R == pixel2.R && pixel1.G == pixel2.G && pixel1.B == pixel2.B && pixel1.A == pixel2.A;

    public static bool operator !=(PixelBgra32 pixel1, PixelBgra32 pixel2) => !(pixel1 == pixel2);

    public static bool Equals(PixelBgra32 pixel1, PixelBgra32 pixel2) =>
        pixel1.R.Equals(pixel2.R) &&
        pixel1.G.Equals(pixel2.G) &&
        pixel1.B.Equals(pixel2.B) &&
        pixel1.A.Equals(pixel2.A);

    public override bool Equals(object? o)
    {
        if (o == null || !(o is PixelBgra32))
        {
            return false;
        }

        return Equals(this, (PixelBgra32)o);
    }

    public bool Equals(PixelBgra32 value) => Equals(this, value);

    public override int GetHashCode() => R.GetHashCode() ^ B.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();

    public override string ToString() => ConvertToString(null, null);

    public string ToString(IFormatProvider? provider) => ConvertToString(null, provider);

    string IFormattable.ToString(string? format, IFormatProvider? provider)
    {
        return ConvertToString(format, provider);
    }

    public static PixelBgra32 FromScRgb(float r, float g, float b, float a) =>
        new PixelBgra32(
            ColorHelper.ScRgbTosRgb(r),
            ColorHelper.ScRgbTosRgb(g),
            ColorHelper.ScRgbTosRgb(b),
            (byte)(a * 255.0 + 0.5)
        );

    /// <summary>
    /// Same conversion as the four-argument overload, but alpha is fixed at 255, fully opaque.
    /// </summary>
    public static PixelBgra32 FromScRgb(float r, float g, float b) =>
        new PixelBgra32(
            ColorHelper.ScRgbTosRgb(r),
            ColorHelper.ScRgbTosRgb(g),
            ColorHelper.ScRgbTosRgb(b),
            255
        );

    /// <summary>
    /// Hands the raw R, G, B, A bytes to PixelRgba128F.FromRgba without any sRGB conversion in this
    /// method.
    /// </summary>
    public PixelRgba128F AsRgba128F() => PixelRgba128F.FromRgba(R, G, B, A);
}
