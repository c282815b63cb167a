/*
 * Defines a three-channel pixel value that stores red, green and blue as floats, and computes sRGB
 * byte views on demand through ColorHelper. Components are never clamped on assignment. Arithmetic
 * operators, Lerp and the adjustment methods can therefore produce values outside [0,1],
 * infinities or NaN until Saturate or SafeSmoothstep bounds them. The adjustments (Shadow,
 * Highlight, Gamma, Exposure, Saturation, Vibrance, Temperature, Contrast) are static and take a
 * pixel by value. Five of them finish with Lerp, blending the input toward a derived pixel with
 * the slider value as the weight. The three explicit constructors set the internal alpha_ to 1, so
 * every newly built result carries 1; equality and hashing ignore alpha_.
 */
using System;
using System.Runtime;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.Primitives;

/// <summary>
/// Specifies a linear gamma pixel in ScRgb space.
/// </summary>
public partial struct PixelRgb128F : IFormattable
{
    /// <summary>
    /// Shared preset instances; the Black and White properties return them by value, so callers get
    /// copies and cannot alter the presets.
    /// </summary>
    private static readonly PixelRgb128F Empty_ = new PixelRgb128F(0);
    private static readonly PixelRgb128F White_ = new PixelRgb128F(1);
    /// <summary>
    /// Blend colour used only by Temperature; its blue component of 0 drives the blue channel's two
    /// cases there.
    /// </summary>
    private static readonly PixelRgb128F DimYellow = new PixelRgb128F(0.93f, 0.54f, 0f);
    /// <summary>
    /// Static initializers run in textual order, so Gray_ must stay above gray_; otherwise gray_
    /// would be built from 0 instead of this converted value.
    /// </summary>
    private static readonly float Gray_ = ColorHelper.sRgbToScRgb(0.5f);
    /// <summary>
    /// Repeats Gray_ on all three channels.
    /// </summary>
    private static readonly PixelRgb128F gray_ = new PixelRgb128F(Gray_);

    /// <summary>
    /// Initializes a one with the specified values.
    /// </summary>
    /// <param name="r">The red value.</param>
    /// <param name="g">The green value.</param>
    /// <param name="b">The blue value.</param>
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    public PixelRgb128F(float r, float g, float b)
    {
        ScR = r;
        ScG = g;
        ScB = b;
        alpha_ = 1f;
    }

    /// <summary>
    /// Greyscale constructor: one value goes to all three channels.
    /// </summary>
    public PixelRgb128F(float l)
    {
        ScR = l;
        ScG = l;
        ScB = l;
        alpha_ = 1f;
    }

    /// <summary>
    /// Reads only the first three elements and ignores any extra ones; a shorter array throws
    /// IndexOutOfRangeException and a null array throws NullReferenceException.
    /// </summary>
    public PixelRgb128F(float[] values)
    {
        ScR = values[0];
        ScG = values[1];
        ScB = values[2];
        alpha_ = 1f;
    }

    /// <summary>
    /// Returns a <see cref="PixelRgb128F"/> with values (0,0,0).
    /// </summary>
    public static PixelRgb128F Black => Empty_;

    /// <summary>
    /// Returns a <see cref="PixelRgb128F"/> with values (1,1,1).
    /// </summary>
    public static PixelRgb128F White => White_;

    public static PixelRgb128F Gray => gray_;

    #region 
    /// <summary>
    /// Raw linear storage with no range check, so out-of-range values survive until Saturate is
    /// called.
    /// </summary>
    public float ScR
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }

    public float ScG
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }

    public float ScB
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get;
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set;
    }
    #endregion

    /// <summary>
    /// Set to 1 by every explicit constructor, but default(PixelRgb128F) leaves it at 0; no member
    /// here reads it.
    /// </summary>
    internal float alpha_;

    #region sRGB color space.
    /// <summary>
    /// Converts on every get and set through ColorHelper; nothing is cached, so reading R after
    /// writing it returns the helper's conversion of the stored float.
    /// </summary>
    public byte R
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => ColorHelper.ScRgbTosRgb(ScR);
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set => ScR = ColorHelper.sRgbToScRgb(value);
    }

    public byte G
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => ColorHelper.ScRgbTosRgb(ScG);
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set => ScG = ColorHelper.sRgbToScRgb(value);
    }

    public byte B
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => ColorHelper.ScRgbTosRgb(ScB);
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set => ScB = ColorHelper.sRgbToScRgb(value);
    }
    #endregion

    #region 
    /// <summary>
    /// The three weights sum to 1, so any grey (x,x,x) reads back as x, and the setter's greyscale
    /// result reads back as the value written, up to float rounding; e.g. (1,0,0) gives about
    /// 0.2126.
    /// </summary>
    public float ScL
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => (float)(ScR * 0.212599992752075 + ScG * 0.715200006961823 + ScB * 0.0722000002861023);
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set => ScR = ScG = ScB = value;
    }

    /// <summary>
    /// The setter converts the byte to linear once and writes it to all three channels, which
    /// discards the existing colour.
    /// </summary>
    public byte L
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => ColorHelper.ScRgbTosRgb(ScL);
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        set => ScR = ScG = ScB = ColorHelper.sRgbToScRgb(value);
    }
    #endregion

    /// <summary>
    /// Minimum Value of R, G, B.
    /// </summary>
    public float Minimun
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => Math.Min(Math.Min(ScR, ScG), ScB);
    }

    /// <summary>
    /// Maximum Value of R, G, B.
    /// </summary>
    public float Maximum
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get => Math.Max(Math.Max(ScR, ScG), ScB);
    }

    /// <summary>
    /// Offset pixel
    /// </summary>
    public void Offset(float deltaR, float deltaG, float deltaB)
    {
        ScR += deltaR;
        ScG += deltaG;
        ScB += deltaB;
    }

    #region 
    /// <summary>
    /// Every arithmetic operator builds its result through the three-float constructor, so the
    /// result's alpha_ is 1 whatever the inputs held.
    /// </summary>
    public static PixelRgb128F operator +(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return new PixelRgb128F(pixel1.ScR + pixel2.ScR, pixel1.ScG + pixel2.ScG, pixel1.ScB + pixel2.ScB);
    }

    public static PixelRgb128F operator +(PixelRgb128F pixel1, float s)
    {
        return new PixelRgb128F(pixel1.ScR + s, pixel1.ScG + s, pixel1.ScB + s);
    }

    /// <summary>
    /// Adds two pixels.
    /// </summary>
    public static PixelRgb128F Add(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return pixel1 + pixel2;
    }
    #endregion

    #region 
    public static PixelRgb128F operator -(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return new PixelRgb128F(pixel1.ScR - pixel2.ScR, pixel1.ScG - pixel2.ScG, pixel1.ScB - pixel2.ScB);
    }

    public static PixelRgb128F operator -(PixelRgb128F pixel1, float s)
    {
        return new PixelRgb128F(pixel1.ScR - s, pixel1.ScG - s, pixel1.ScB - s);
    }

    /// <summary>
    /// Subtractes two pixels.
    /// </summary>
    public static PixelRgb128F Subtract(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return pixel1 - pixel2;
    }
    #endregion

    #region 
    public static PixelRgb128F operator *(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return new PixelRgb128F(pixel1.ScR * pixel2.ScR, pixel1.ScG * pixel2.ScG, pixel1.ScB * pixel2.ScB);
    }

    public static PixelRgb128F operator *(PixelRgb128F pixel1, float s)
    {
        return new PixelRgb128F(pixel1.ScR * s, pixel1.ScG * s, pixel1.ScB * s);
    }

    /// <summary>
    /// Multiplies two pixels.
    /// </summary>
    public static PixelRgb128F Multiply(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return pixel1 * pixel2;
    }

    public static PixelRgb128F Multiply(PixelRgb128F pixel1, float pixel2)
    {
        return pixel1 * pixel2;
    }
    #endregion

    #region 
    /// <summary>
    /// Float division does not throw: a zero divisor gives ±Infinity, or NaN for 0/0, in that
    /// channel.
    /// </summary>
    public static PixelRgb128F operator /(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return new PixelRgb128F(pixel1.ScR / pixel2.ScR, pixel1.ScG / pixel2.ScG, pixel1.ScB / pixel2.ScB);
    }

    public static PixelRgb128F operator /(PixelRgb128F pixel1, float s)
    {
        return new PixelRgb128F(pixel1.ScR / s, pixel1.ScG / s, pixel1.ScB / s);
    }

    /// <summary>
    /// Divides one pixel by another.
    /// </summary>
    public static PixelRgb128F Divide(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return pixel1 / pixel2;
    }
    #endregion

    /// <summary>
    /// Uses ==, so a NaN channel makes two pixels unequal, even a pixel compared with itself; the
    /// static Equals below uses float.Equals, which treats NaN as equal to NaN.
    /// </summary>
    public static bool operator ==(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return pixel1.ScR == (double)pixel2.ScR && pixel1.ScG == (double)pixel2.ScG && pixel1.ScB == (double)pixel2.ScB;
    }

    public static bool operator !=(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return !(pixel1 == pixel2);
    }

    /// <summary>
    /// Compares two PixelRgb128F objects. The result specifies whether the values
    /// of thePixelRgb128F.R, PixelRgb128F.G and PixelRgb128F.B properties of the two
    /// PixelRgb128F objects are equal.
    /// </summary>
    public static bool Equals(PixelRgb128F pixel1, PixelRgb128F pixel2)
    {
        return pixel1.ScR.Equals(pixel2.ScR) && pixel1.ScG.Equals(pixel2.ScG) &&
                         pixel1.ScB.Equals(pixel2.ScB);
    }

    /// <summary>
    /// Specifies whether this PixelRgb128F contains the same values of R, G and B
    /// as a specified Object.
    /// </summary>
    public override bool Equals(object? o)
    {
        return o != null && o is PixelRgb128F pixelRgb128F && Equals(this, pixelRgb128F);
    }

    /// <summary>
    /// Specifies whether this PixelRgb128F contains the same values of R, G and B
    /// as a specified PixelRgb128F.
    /// </summary>
    public bool Equals(PixelRgb128F value)
    {
        return Equals(this, value);
    }

    /// <summary>
    /// XOR of the channel hashes, so pixels whose channels are permuted, like (a,b,c) and (b,a,c),
    /// collide.
    /// </summary>
    public override int GetHashCode()
    {
        return ScR.GetHashCode() ^ ScG.GetHashCode() ^ ScB.GetHashCode();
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
    /// <summary>
    /// Explicit implementation, so this overload is reachable only through IFormattable; all three
    /// ToString forms funnel into ConvertToString.
    /// </summary>
    [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
    string IFormattable.ToString(string? b, IFormatProvider? c)
    {
        return ConvertToString(b, c);
    }

    #region Lerp
    /// <summary>
    /// f = 0 gives pixel1 and f = 1 gives pixel2; weights outside [0,1] extrapolate, which
    /// Saturation, Vibrance and Temperature rely on.
    /// </summary>
    public static PixelRgb128F Lerp(PixelRgb128F pixel1, PixelRgb128F pixel2, float f)
    {
        return new PixelRgb128F(pixel1.ScR + (pixel2.ScR - pixel1.ScR) * f,
            pixel1.ScG + (pixel2.ScG - pixel1.ScG) * f,
            pixel1.ScB + (pixel2.ScB - pixel1.ScB) * f);
    }

    /// <summary>
    /// Blends from the grey (pixel1,pixel1,pixel1) toward pixel2; Saturation and Vibrance pass the
    /// luminance ScL as pixel1.
    /// </summary>
    public static PixelRgb128F Lerp(float pixel1, PixelRgb128F pixel2, float f)
    {
        return new PixelRgb128F(pixel1 + (pixel2.ScR - pixel1) * f, pixel1 + (pixel2.ScG - pixel1) * f, pixel1 + (pixel2.ScB - pixel1) * f);
    }

    public static PixelRgb128F Lerp(PixelRgb128F pixel1, float pixel2, float f)
    {
        return new PixelRgb128F(pixel1.ScR + (pixel2 - pixel1.ScR) * f, pixel1.ScG + (pixel2 - pixel1.ScG) * f, pixel1.ScB + (pixel2 - pixel1.ScB) * f);
    }

    /// <summary>
    /// Both ends are grey, so the result is grey with all three channels equal.
    /// </summary>
    public static PixelRgb128F Lerp(float pixel1, float pixel2, float f)
    {
        return new PixelRgb128F(pixel1 + (pixel2 - pixel1) * f);
    }
    #endregion

    private static float gamma_(float b)
    {
        if (b <= 0.0d)
        {
            return 0f;
        }
        if (b <= 0.0031308)
        {
            return b * 12.92f;
        }
        if (b < 1)
        {
            return (float)(1.05499994754791 * Math.Pow(b, 0.4166666666666667) - 0.0549999997019768);
        }
        return 1f;
    }

    private static float linearity_(float b)
    {

        if (b <= 0.0d)
        {
            return 0f;
        }
        if (b <= 0.04045)
        {
            return b / 12.92f;
        }
        if (b < 1)
        {
            return (float)Math.Pow((b + 0.055) / 1.055, 2.4);
        }
        return 1f;

    }

    /// <summary>
    /// Image shadow
    /// </summary>
    /// <param name="pixel">pixel</param>
    /// <param name="shadow">value must between [-1, 1]</param>
    public static PixelRgb128F Shadow(PixelRgb128F pixel, float shadow)
    {
        float lightness = pixel.ScL;
        var shadowFactor = (float)Math.Pow(4d, shadow * (1d - lightness) * (1d - lightness) * (1d - lightness));
        return new PixelRgb128F(lightness * shadowFactor, lightness * shadowFactor, lightness * shadowFactor);
    }

    /// <summary>
    /// Image highlight
    /// </summary>
    /// <param name="pixel">pixel</param>
    /// <param name="exposureFactor">value must between [-1, 1]</param>
    public static PixelRgb128F Highlight(PixelRgb128F pixel, float exposureFactor)
    {
        float l = pixel.ScL;
        // The gamma-adjusted pixel is computed before the branch, even when the branch discards
        // it.
        var pixel2 = Gamma(pixel, exposureFactor);
        // Pixels at or below half luminance come back unchanged, including alpha_. Above it, the
        // blend weight rises linearly: L = 0.75 gives 0.5, and L = 1 gives the full gamma result.
        if (l <= 0.5)
        {
            return pixel;
        }
        else
        {
            return Lerp(pixel, pixel2, (float)((l - 0.5) * 2.0));
        }
    }

    /// <summary>
    /// Raises each component of the pixel to the power of gamma to adjust the gamma of the pixel
    /// </summary>
    /// <param name="pixel">pixel</param>
    /// <param name="gamma">value must between [0, + inifinity]</param>
    public static PixelRgb128F Gamma(PixelRgb128F pixel, float gamma)
    {
        return new PixelRgb128F((float)Math.Pow(pixel.ScR, gamma), (float)Math.Pow(pixel.ScG, gamma), (float)Math.Pow(pixel.ScB, gamma));
    }

    /// <summary>
    /// Increase or decrease exposure
    /// Multiply each component of the pixel by exposureFactor.
    /// </summary>
    /// <param name="exposureFactor">value must between [0, + infinity]</param>  
    public static PixelRgb128F Exposure(PixelRgb128F pixel, float exposureFactor)
    {
        return new PixelRgb128F(pixel.ScR * exposureFactor, pixel.ScG * exposureFactor, pixel.ScB * exposureFactor);
    }

    /// <summary>
    /// Saturate pixel colors
    /// </summary>
    /// <param name="saturation">value must between [-1, 1]</param>
    public static PixelRgb128F Saturation(PixelRgb128F pixel, float saturation)
    {
        // Weight 1 + saturation: 0 leaves the pixel unchanged, −1 gives the grey ScL, and positive
        // values push channels away from grey. For ScL 0.5, a channel of 0.8 and saturation 0.5,
        // the channel becomes 0.5 + 0.3·1.5 = 0.95.
        return Lerp(pixel.ScL, pixel, 1 + saturation);
    }

    /// <summary>
    /// Vibrance
    /// </summary>
    public static PixelRgb128F Vibrance(PixelRgb128F pixel, float vibrance, float saturation = 0)
    {
        float max = pixel.Maximum;

        // alpha is min/max, near 1 for nearly grey pixels and near 0 for strongly coloured ones.
        // When IsZero reports max as zero, alpha is set to 1 so the division never runs.
        float alpha = System.FloatExtensions.IsZero(max) ? 1 : (float)(1d - ((double)max - pixel.Minimun) / max);
        // For (0.8,0.4,0.2), alpha = 1 − 0.6/0.8 = 0.25, so vibrance 0.4 with saturation 0 gives a
        // weight of 1.1. Duller pixels get the larger boost.
        float s = (float)(1d + saturation + (double)vibrance * alpha);

        return Lerp(pixel.ScL, pixel, s);
    }

    /// <summary>
    /// ref: https://en.wikipedia.org/wiki/Blend_modes
    /// </summary>
    public static PixelRgb128F Temperature(PixelRgb128F pixel, float temperature)
    {
        double r, g, b;
        // The branch is chosen from the pixel's own channel, not the blend colour; a channel of
        // exactly 0.5 gives the same result from either formula.
        if (pixel.ScR >= 0.5)
        {
            r = 1d - 2d * (1d - pixel.ScR) * (1d - DimYellow.ScR);
        }
        else
        {
            r = 2d * pixel.ScR * DimYellow.ScR;
        }

        if (pixel.ScG >= 0.5)
        {
            g = 1d - 2d * (1d - pixel.ScG) * (1d - DimYellow.ScG);
        }
        else
        {
            g = 2d * pixel.ScG * DimYellow.ScG;
        }

        if (pixel.ScB >= 0.5)
        {
            b = 1d - 2d * (1d - pixel.ScB) * (1d - DimYellow.ScB);
        }
        else
        {
            b = 2d * pixel.ScB * DimYellow.ScB;
        }

        var newPixel = new PixelRgb128F((float)r, (float)g, (float)b);
        return Lerp(pixel, newPixel, temperature);
    }

    public static PixelRgb128F Abs(PixelRgb128F pixel)
    {
        return new PixelRgb128F(pixel.ScR < 0 ? -pixel.ScR : pixel.ScR, pixel.ScG < 0 ? -pixel.ScG : pixel.ScG, pixel.ScB < 0 ? -pixel.ScB : pixel.ScB);
    }

    /// <summary>
    /// Maps the pixel by 1/gamma, blends toward a per-channel smoothstep by contrast, then maps
    /// back by gamma. With contrast 0 the two gamma steps cancel, up to rounding, for non-negative
    /// channels. A gamma of 0 makes 1/gamma infinite.
    /// </summary>
    public static PixelRgb128F Contrast(PixelRgb128F pixel, float contrast, float gamma)
    {
        pixel = Gamma(pixel, 1 / gamma);
        var newPixel = new PixelRgb128F((float)MathHelper.Smoothstep(pixel.ScR), (float)MathHelper.Smoothstep(pixel.ScG), (float)MathHelper.Smoothstep(pixel.ScB));
        pixel = Lerp(pixel, newPixel, contrast);
        return Gamma(pixel, gamma);
    }

    /// <summary>
    /// Computes 3x² − 2x³ per channel with no clamping. 0.25 gives 0.15625 and 0.5 stays 0.5, but
    /// inputs outside [0,1] run off the curve: 1.5 gives 0 and 2 gives −4.
    /// </summary>
    public PixelRgb128F Smoothstep
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get
        {
            float redSqr = ScR * ScR;
            float greeSqr = ScG * ScG;
            float bluSqr = ScB * ScB;
            float red = redSqr * ScR;
            float green = greeSqr * ScG;
            float blue = bluSqr * ScB;
            return new PixelRgb128F((float)(3.0 * redSqr - 2.0 * (double)red), (float)(3.0 * greeSqr - 2.0 * (double)green), (float)(3.0 * bluSqr - 2.0 * (double)blue));
        }
    }

    /// <summary>
    /// Same polynomial, but the clamp decision uses the input: channels below 0 become 0 and
    /// channels above 1 become 1. A NaN fails both tests and yields NaN.
    /// </summary>
    public PixelRgb128F SafeSmoothstep
    {
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        get
        {
            float redSqr = ScR * ScR;
            float greeSqr = ScG * ScG;
            float bluSqr = ScB * ScB;
            float red = redSqr * ScR;
            float green = greeSqr * ScG;
            float blue = bluSqr * ScB;

            float unsafeR = (float)(3.0 * redSqr - 2.0 * (double)red);
            float unsafeG = (float)(3.0 * greeSqr - 2.0 * (double)green);
            float unsafeB = (float)(3.0 * bluSqr - 2.0 * (double)blue);
            return new PixelRgb128F(ScR < 0.0 ? 0.0f : (double)ScR > 1.0 ? 1f : unsafeR, ScG < 0.0 ? 0.0f : (double)ScG > 1.0 ? 1f : unsafeG, ScB < 0.0 ? 0.0f : (double)ScB > 1.0 ? 1f : unsafeB);
        }
    }

    /// <summary>
    /// Clamps the RGB values to [0 , 1].
    /// </summary>
    public void Saturate()
    {
        ScR = ScR < 0.0 ? 0.0f : ScR > 1 ? 1f : ScR;
        ScG = ScG < 0.0 ? 0.0f : ScG > 1 ? 1f : ScG;
        ScB = ScB < 0.0 ? 0.0f : ScB > 1 ? 1f : ScB;
    }

    /// <summary>
    /// Constructs a pixel from sRGB bytes.
    /// </summary>
    public static PixelRgb128F FromRgb(byte r, byte g, byte b)
    {
        // Each byte goes through ColorHelper separately; the constructor supplies alpha_ 1.
        return new PixelRgb128F(ColorHelper.sRgbToScRgb(r), ColorHelper.sRgbToScRgb(g), ColorHelper.sRgbToScRgb(b));
    }
}
