/*
 * Converts colours between models through float and double arithmetic, writing into the ref
 * argument and also returning it. The HSB and HSL paths share Hue, which turns the largest channel
 * and the channel spread into a hue fraction. The colour-space paths run in a fixed order:
 * XyzToRgb adapts the illuminant, applies the space matrix, then compands, and RgbToXyz does the
 * reverse. Compand and InverseCompand choose their curve from the sign of gamma.
 */
namespace System.Windows.Media;

/// <summary>
/// Conversions between the colour models (RGB 0..1, HSB/HSL with hue as a fraction of the turn,
/// XYZ, Lab) and the reference whites of the standard illuminants.
/// </summary>
public static class ColorUtility
{
    public static RGB HsbToRgb(HSB hsb, ref RGB rgb)
    {
        // Wraps any hue into [0, 1): for example 1.25 becomes 0.25 and -0.25 becomes 0.75.
        float h = hsb.Hue - MathF.Floor(hsb.Hue);
        float s = Math.Clamp(hsb.Saturation, 0f, 1f);
        float v = hsb.Brightness;
        if (s <= 0f)
        {
            rgb.Red = rgb.Green = rgb.Blue = v;
            return rgb;
        }
        float sector = h * 6f;
        // Picks one of six 60-degree sectors; % 6 folds the result back to sector 0 should h*6
        // round up to 6. For example, h = 0.25 gives sector 1.5, so i = 1, f = 0.5, and red = q,
        // green = v, blue = p.
        int i = (int)MathF.Floor(sector) % 6;
        float f = sector - MathF.Floor(sector);
        float p = v * (1f - s);
        float q = v * (1f - s * f);
        float t = v * (1f - s * (1f - f));
        switch (i)
        {
            case 0: rgb.Red = v; rgb.Green = t; rgb.Blue = p; break;
            case 1: rgb.Red = q; rgb.Green = v; rgb.Blue = p; break;
            case 2: rgb.Red = p; rgb.Green = v; rgb.Blue = t; break;
            case 3: rgb.Red = p; rgb.Green = q; rgb.Blue = v; break;
            case 4: rgb.Red = t; rgb.Green = p; rgb.Blue = v; break;
            default: rgb.Red = v; rgb.Green = p; rgb.Blue = q; break;
        }
        return rgb;
    }

    public static HSB RgbToHsb(RGB rgb, ref HSB hsb)
    {
        float max = MathF.Max(rgb.Red, MathF.Max(rgb.Green, rgb.Blue));
        float min = MathF.Min(rgb.Red, MathF.Min(rgb.Green, rgb.Blue));
        float delta = max - min;
        hsb.Brightness = max;
        // A black input (max 0) gets saturation 0, which avoids a division by zero.
        hsb.Saturation = max > 0f ? delta / max : 0f;
        hsb.Hue = Hue(rgb.Red, rgb.Green, rgb.Blue, max, delta);
        return hsb;
    }

    public static RGB HlsToRgb(HSL hsl, ref RGB rgb)
    {
        float h = hsl.Hue - MathF.Floor(hsl.Hue);
        float l = hsl.Lightness;
        float s = Math.Clamp(hsl.Saturation, 0f, 1f);
        if (s <= 0f)
        {
            rgb.Red = rgb.Green = rgb.Blue = l;
            return rgb;
        }
        // q is the upper channel level and p the lower one; hue then positions each channel
        // between them.
        float q = l < 0.5f ? l * (1f + s) : l + s - l * s;
        float p = 2f * l - q;
        // Red is offset by +1/3 of the turn and blue by -1/3; HueToChannel wraps offsets that fall
        // outside [0, 1].
        rgb.Red = HueToChannel(p, q, h + 1f / 3f);
        rgb.Green = HueToChannel(p, q, h);
        rgb.Blue = HueToChannel(p, q, h - 1f / 3f);
        return rgb;
    }

    public static HSL RgbToHls(RGB rgb, ref HSL hsl)
    {
        float max = MathF.Max(rgb.Red, MathF.Max(rgb.Green, rgb.Blue));
        float min = MathF.Min(rgb.Red, MathF.Min(rgb.Green, rgb.Blue));
        float delta = max - min;
        hsl.Lightness = (max + min) / 2f;
        // The saturation denominator changes at mid lightness so that saturation stays within 0..1
        // for inputs within 0..1.
        hsl.Saturation = delta <= 0f ? 0f : hsl.Lightness <= 0.5f ? delta / (max + min) : delta / (2f - max - min);
        hsl.Hue = Hue(rgb.Red, rgb.Green, rgb.Blue, max, delta);
        return hsl;
    }

    /// <summary>
    /// The hue of an sRGB colour as a fraction of the turn, or null for a grey (no hue).
    /// </summary>
    public static float? sRgbToHue(float r, float g, float b)
    {
        float max = MathF.Max(r, MathF.Max(g, b));
        float min = MathF.Min(r, MathF.Min(g, b));
        float delta = max - min;
        if (delta <= 0f)
            return null;
        return Hue(r, g, b, max, delta);
    }

    private static float Hue(float r, float g, float b, float max, float delta)
    {
        if (delta <= 0f)
            return 0f;
        float h;
        // The largest channel chooses the base (0, 2 or 4 sixths). For example, r=1, g=0.5, b=0
        // gives 0.5/6 ≈ 0.083, while r=1, g=0, b=0.5 gives -0.083, which wraps to 0.917.
        if (max == r)
            h = (g - b) / delta;
        else if (max == g)
            h = 2f + (b - r) / delta;
        else
            h = 4f + (r - g) / delta;
        h /= 6f;
        if (h < 0f)
            h += 1f;
        return h;
    }

    private static float HueToChannel(float p, float q, float t)
    {
        // Wraps t only once, which is enough for the ±1/3 offsets applied to a hue in [0, 1).
        if (t < 0f) t += 1f;
        if (t > 1f) t -= 1f;
        if (t < 1f / 6f) return p + (q - p) * 6f * t;
        if (t < 0.5f) return q;
        if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
        return p;
    }

    public static Lab XYZ2Lab(XYZ xyz, ref Lab lab, XYZ white)
    {
        // The CIE constants: below epsilon a linear segment replaces the cube root, avoiding its
        // infinite slope at zero.
        const double epsilon = 216.0 / 24389.0;
        const double kappa = 24389.0 / 27.0;
        double xr = xyz.X / white.X;
        double yr = xyz.Y / white.Y;
        double zr = xyz.Z / white.Z;
        double fx = xr > epsilon ? Math.Cbrt(xr) : (kappa * xr + 16.0) / 116.0;
        double fy = yr > epsilon ? Math.Cbrt(yr) : (kappa * yr + 16.0) / 116.0;
        double fz = zr > epsilon ? Math.Cbrt(zr) : (kappa * zr + 16.0) / 116.0;
        lab.L = (float)(116.0 * fy - 16.0);
        lab.a = (float)(500.0 * (fx - fy));
        lab.b = (float)(200.0 * (fy - fz));
        return lab;
    }

    public static XYZ Lab2XYZ(Lab lab, ref XYZ xyz, XYZ white)
    {
        lab.Lab2XYZ(ref xyz, white);
        return xyz;
    }

    /// <summary>
    /// XYZ (D65) to linear sRGB.
    /// </summary>
    public static RGB XyzToRgb(XYZ xyz, ref RGB rgb)
    {
        // Applies the D65 matrix only, without clamping or companding, so out-of-gamut colours
        // keep negative values or values above 1.
        rgb.Red = 3.2404542f * xyz.X - 1.5371385f * xyz.Y - 0.4985314f * xyz.Z;
        rgb.Green = -0.9692660f * xyz.X + 1.8760108f * xyz.Y + 0.0415560f * xyz.Z;
        rgb.Blue = 0.0556434f * xyz.X - 0.2040259f * xyz.Y + 1.0572252f * xyz.Z;
        return rgb;
    }

    /// <summary>
    /// XYZ relative to the reference illuminant into the companded RGB of colorSpace. A negative
    /// gamma selects the sRGB curve, zero the L* curve, any other value a plain power.
    /// </summary>
    public static RGB XyzToRgb(XYZ xyz, ref RGB rgb, ref ColorSpace colorSpace, Illuminant referenceIlluminant, float gamma, AdaptationMethod adaptation)
    {
        // Adaptation runs only when the illuminants differ; it must come before the space matrix,
        // because that matrix expects XYZ relative to the space's own white.
        if (colorSpace.Illuminant != referenceIlluminant)
        {
            ColorMatrix m = ColorMatrix.Identity;
            m.Adaptation(referenceIlluminant, colorSpace.Illuminant, adaptation);
            xyz = m.Transform(xyz);
        }
        XYZ linear = colorSpace.XYZ2RGB.Transform(xyz);
        rgb.Red = Compand(linear.X, gamma);
        rgb.Green = Compand(linear.Y, gamma);
        rgb.Blue = Compand(linear.Z, gamma);
        return rgb;
    }

    /// <summary>
    /// The companded RGB of colorSpace into XYZ relative to the reference illuminant (gamma as in
    /// XyzToRgb).
    /// </summary>
    public static XYZ RgbToXyz(RGB rgb, ref XYZ xyz, ref ColorSpace colorSpace, Illuminant referenceIlluminant, float gamma, AdaptationMethod adaptation)
    {
        XYZ linear = new XYZ(InverseCompand(rgb.Red, gamma), InverseCompand(rgb.Green, gamma), InverseCompand(rgb.Blue, gamma));
        xyz = colorSpace.RGB2XYZ.Transform(linear);
        if (colorSpace.Illuminant != referenceIlluminant)
        {
            ColorMatrix m = ColorMatrix.Identity;
            m.Adaptation(colorSpace.Illuminant, referenceIlluminant, adaptation);
            xyz = m.Transform(xyz);
        }
        return xyz;
    }

    private static float Compand(float linear, float gamma)
    {
        // The sign is kept aside so that negative out-of-gamut values are mirrored through the
        // curve.
        float sign = linear < 0f ? -1f : 1f;
        float v = MathF.Abs(linear);
        if (gamma < 0f)
            v = v <= 0.0031308f ? 12.92f * v : 1.055f * MathF.Pow(v, 1f / 2.4f) - 0.055f;
        else if (gamma == 0f)
            v = v <= 216f / 24389f ? v * 24389f / 2700f : 1.16f * MathF.Cbrt(v) - 0.16f;
        else
            v = MathF.Pow(v, 1f / gamma);
        return sign * v;
    }

    private static float InverseCompand(float companded, float gamma)
    {
        float sign = companded < 0f ? -1f : 1f;
        float v = MathF.Abs(companded);
        // The thresholds match the forward curves: 0.04045 ≈ 12.92 × 0.0031308, and 0.08 =
        // (216/24389) × 24389/2700.
        if (gamma < 0f)
            v = v <= 0.04045f ? v / 12.92f : MathF.Pow((v + 0.055f) / 1.055f, 2.4f);
        else if (gamma == 0f)
            v = v <= 0.08f ? 2700f * v / 24389f : MathF.Pow((v + 0.16f) / 1.16f, 3f);
        else
            v = MathF.Pow(v, gamma);
        return sign * v;
    }

    /// <summary>
    /// The white point of an illuminant (Y = 1).
    /// </summary>
    public static XYZ GetRefWhite(this Illuminant illuminant)
    {
        // Any illuminant not listed here falls back to the D65 white.
        switch (illuminant)
        {
            case Illuminant.A: return XYZ.A;
            case Illuminant.B: return XYZ.B;
            case Illuminant.C: return XYZ.C;
            case Illuminant.D50: return XYZ.D50;
            case Illuminant.D55: return XYZ.D55;
            case Illuminant.D65: return XYZ.D65;
            case Illuminant.D75: return XYZ.D75;
            case Illuminant.E: return XYZ.E;
            case Illuminant.F2: return XYZ.F2;
            case Illuminant.F7: return XYZ.F7;
            case Illuminant.F11: return XYZ.F11;
            default: return XYZ.D65;
        }
    }
}
