using System;
using System.Runtime;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.Primitives;

/// <summary>
/// Specifies a linear gamma pixel in ScRgb space.
/// </summary>
public partial struct PixelRgba128F : IFormattable
{
    /// <summary>
    /// Initializes a one with the specified values.
    /// </summary>
    /// <param name="r">The red value.</param>
    /// <param name="g">The green value.</param>
    /// <param name="b">The blue value.</param>
    /// <param name="a">The alpha value.</param>
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public PixelRgba128F(float r, float g, float b, float a)
    {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    public PixelRgba128F(float l, float a)
    {
        R = l;
        G = l;
        B = l;
        A = a;
    }

    /// <summary>
    /// Sets alpha to the same value as the colour channels, so new PixelRgba128F(0) is fully
    /// transparent black.
    /// </summary>
    public PixelRgba128F(float value)
    {
        R = value;
        G = value;
        B = value;
        A = value;
    }

    /// <summary>
    /// Reads four elements; an array shorter than four throws.
    /// </summary>
    public PixelRgba128F(float[] values)
    {
        R = values[0];
        G = values[1];
        B = values[2];
        A = values[3];
    }

    #region 
    public float R
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }

    public float G
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }

    public float B
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }

    public float A
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }
    #endregion

    /// <summary>
    /// Lightness between 0 for black and 1 for full white.
    /// </summary>
    public float L => (float)(R * 0.212599992752075 + G * 0.715200006961823 + B * 0.0722000002861023);

    /// <summary>
    /// Intensity value.  This is the same value as Lightness property.
    /// </summary>
    public float Intensity => (float)(R * 0.212599992752075 + G * 0.715200006961823 + B * 0.0722000002861023);

    /// <summary>
    /// Minimum Value of R, G, B,A.
    /// </summary>
    public float Minimun => Math.Min(Math.Min(R, G), Math.Min(B, A));

    /// <summary>
    /// Maximum Value of R, G, B, A.
    /// </summary>
    public float Maximum => Math.Max(Math.Max(R, G), Math.Max(B, A));

    /// <summary>
    /// Offset pixel
    /// </summary>
    public void Offset(float deltaR, float deltaG, float deltaB, float deltaA)
    {
        R += deltaR;
        G += deltaG;
        B += deltaB;
        A += deltaA;
    }

    #region 
    public static PixelRgba128F operator +(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return new PixelRgba128F(pixel1.R + pixel2.R, pixel1.G + pixel2.G, pixel1.B + pixel2.B, pixel1.A + pixel2.A);
    }

    public static PixelRgba128F operator +(PixelRgba128F pixel1, float s)
    {
        // Scalar operators change alpha as well as colour; for example, adding 0.1 to an opaque
        // pixel gives A = 1.1.
        return new PixelRgba128F(pixel1.R + s, pixel1.G + s, pixel1.B + s, pixel1.A + s);
    }

    /// <summary>
    /// Adds two pixels.
    /// </summary>
    public static PixelRgba128F Add(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return pixel1 + pixel2;
    }
    #endregion

    #region 
    public static PixelRgba128F operator -(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return new PixelRgba128F(pixel1.R - pixel2.R, pixel1.G - pixel2.G, pixel1.B - pixel2.B, pixel1.A - pixel2.A);
    }

    public static PixelRgba128F operator -(PixelRgba128F pixel1, float s)
    {
        return new PixelRgba128F(pixel1.R - s, pixel1.G - s, pixel1.B - s, pixel1.A - s);
    }

    /// <summary>
    /// Subtractes two pixels.
    /// </summary>
    public static PixelRgba128F Subtract(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return pixel1 - pixel2;
    }
    #endregion

    #region 
    public static PixelRgba128F operator *(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        // Alpha takes part in every arithmetic operator just like the colour channels; none of
        // them clamp the result.
        return new PixelRgba128F(pixel1.R * pixel2.R, pixel1.G * pixel2.G, pixel1.B * pixel2.B, pixel1.A * pixel2.A);
    }

    public static PixelRgba128F operator *(PixelRgba128F pixel1, float s)
    {
        return new PixelRgba128F(pixel1.R * s, pixel1.G * s, pixel1.B * s, pixel1.A * s);
    }

    /// <summary>
    /// Multiplies two pixels.
    /// </summary>
    public static PixelRgba128F Multiply(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return pixel1 * pixel2;
    }
    #endregion

    #region 
    public static PixelRgba128F operator /(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return new PixelRgba128F(pixel1.R / pixel2.R, pixel1.G / pixel2.G, pixel1.B / pixel2.B, pixel1.A / pixel2.A);
    }

    public static PixelRgba128F operator /(PixelRgba128F pixel1, float s)
    {
        return new PixelRgba128F(pixel1.R / s, pixel1.G / s, pixel1.B / s, pixel1.A / s);
    }

    /// <summary>
    /// Divides one pixel by another.
    /// </summary>
    public static PixelRgba128F Divide(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return pixel1 / pixel2;
    }
    #endregion

    public static bool operator ==(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        // == uses float comparison, so NaN is never equal and 0 equals -0; Equals uses
        // float.Equals and treats these cases the other way.
        return pixel1.R == (double)pixel2.R && pixel1.G == (double)pixel2.G && pixel1.B == (double)pixel2.B && pixel1.A == (double)pixel2.A;
    }

    public static bool operator !=(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return !(pixel1 == pixel2);
    }

    /// <summary>
    /// Compares two PixelRgba128F objects. The result specifies whether the values
    /// of the PixelRgba128F.R, PixelRgba128F.G, PixelRgba128F.B and PixelRgba128F.A properties of the two
    /// PixelRgba128F objects are equal.
    /// </summary>
    public static bool Equals(PixelRgba128F pixel1, PixelRgba128F pixel2)
    {
        return pixel1.R.Equals(pixel2.R) && pixel1.G.Equals(pixel2.G) && pixel1.B.Equals(pixel2.B) && pixel1.A.Equals(pixel2.A);
    }

    /// <summary>
    /// Specifies whether this PixelRgba128F contains the same values of R, G, B and A
    /// as a specified Object.
    /// </summary>
    public override bool Equals(object? o)
    {
        return o != null && o is PixelRgba128F pixelRgba128F && Equals(this, pixelRgba128F);
    }

    /// <summary>
    /// Specifies whether this PixelRgba128F contains the same values of R, G, B and A
    /// as a specified PixelRgba128F.
    /// </summary>
    public bool Equals(PixelRgba128F value)
    {
        return Equals(this, value);
    }

    public override int GetHashCode()
    {
        // XOR hashing means pixels whose channel values are permuted produce the same hash.
        return R.GetHashCode() ^ G.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();
    }

    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public override string ToString()
    {
        return ConvertToString(null, null);
    }

    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public string ToString(IFormatProvider? provider)
    {
        return ConvertToString(null, provider);
    }
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    string IFormattable.ToString(string? b, IFormatProvider? c)
    {
        return ConvertToString(b, c);
    }

    /// <summary>
    /// Constructs a pixel from sRGB bytes.
    /// </summary>
    public static PixelRgba128F FromRgba(byte r, byte g, byte b, byte a)
    {
        // Colour bytes go through the sRGB-to-linear curve, while alpha is scaled linearly to [0,
        // 1], since alpha is never gamma-encoded.
        return new PixelRgba128F(ColorHelper.sRgbToScRgb(r), ColorHelper.sRgbToScRgb(g), ColorHelper.sRgbToScRgb(b), a / 255.0f);
    }

    /// <summary>
    /// Converts this pixel to 32 - bit bgra.
    /// </summary>
    public PixelBgra32 AsBgra32()
    {
        // Channels are passed as linear values; the conversion to 8-bit is done by
        // PixelBgra32.FromScRgb.
        return PixelBgra32.FromScRgb(R, G, B, A);
    }
}
