/*
 * Converts colours between RGB and HSL in both directions. HSL to RGB clamps each component to
 * 0..1, builds two levels, v1 and v2, from saturation and lightness, and reads each channel off
 * the hue ramp in HueToChannel. The ramp is read at points a third of the circle apart. RGB to HSL
 * fills the HSL type with the hue in degrees, while HSLColor holds its hue as 0..1.
 */
using System.Windows.Media;

namespace Calretec.Controls.Converters
{
    /// <summary>
    /// A colour as red, green and blue, each 0..1.
    /// </summary>
    internal struct RGBColor
    {
        public float R;
        public float G;
        public float B;

        public RGBColor(float r, float g, float b)
        {
            R = r;
            G = g;
            B = b;
        }
    }

    /// <summary>
    /// A colour as hue, saturation and lightness, each 0..1.
    /// </summary>
    internal struct HSLColor
    {
        public float H;
        public float S;
        public float L;

        public HSLColor(float h, float s, float l)
        {
            H = h;
            S = s;
            L = l;
        }
    }

    /// <summary>
    /// Conversions between RGB and HSL for the colour brush converters.
    /// </summary>
    internal static class ColorSpaceConverter
    {
        public static void Convert(HSLColor hsl, ref RGBColor rgb)
        {
            float h = Math.Min(1f, Math.Max(0f, hsl.H));
            float s = Math.Min(1f, Math.Max(0f, hsl.S));
            float l = Math.Min(1f, Math.Max(0f, hsl.L));
            // Zero saturation is a grey: every channel equals the lightness, so no hue is needed.
            if (s == 0)
            {
                rgb.R = rgb.G = rgb.B = l;
                return;
            }

            float v2 = l < 0.5f ? l * (1 + s) : (l + s) - (l * s);
            float v1 = 2 * l - v2;
            // Scales hue to 0..6, one unit per sixth of the circle. Example: h 0, s 1, l 0.5 gives
            // v2 1 and v1 0. R is read at 2 (v2 = 1), G at 0 (v1 = 0), and B at -2, wrapped to 4
            // (v1 = 0), which is pure red.
            float hue = (float)((h - Math.Floor(h)) * 6);
            rgb.R = HueToChannel(v1, v2, hue + 2);
            rgb.G = HueToChannel(v1, v2, hue);
            rgb.B = HueToChannel(v1, v2, hue - 2);
        }

        /// <summary>
        /// Fills hue in degrees (0..360), saturation and lightness (0..1).
        /// </summary>
        public static void Convert(RGBColor rgb, ref HSL hsl)
        {
            float max = Math.Max(rgb.R, Math.Max(rgb.G, rgb.B));
            float min = Math.Min(rgb.R, Math.Min(rgb.G, rgb.B));
            float l = (max + min) / 2;
            float d = max - min;
            float h = 0, s = 0;
            // A grey has max equal to min, so hue and saturation stay 0 and the divisions by d are
            // skipped.
            if (d > 0)
            {
                s = l < 0.5f ? d / (max + min) : d / (2 - max - min);
                // Adding 6 when G < B keeps the hue non-negative: (1, 0, 0.5) gives -0.5 + 6 =
                // 5.5, which is 330 degrees.
                if (max == rgb.R)
                    h = (rgb.G - rgb.B) / d + (rgb.G < rgb.B ? 6 : 0);
                else if (max == rgb.G)
                    h = (rgb.B - rgb.R) / d + 2;
                else
                    h = (rgb.R - rgb.G) / d + 4;
                h *= 60;
            }
            hsl.Hue = h;
            hsl.Saturation = s;
            hsl.Lightness = l;
        }

        private static float HueToChannel(float v1, float v2, float vH)
        {
            // One wrap is enough because callers pass 0..6 shifted by at most 2.
            if (vH < 0)
                vH += 6;
            else if (vH >= 6)
                vH -= 6;
            if (vH < 1)
                return v1 + (v2 - v1) * vH;
            if (vH < 3)
                return v2;
            if (vH < 4)
                return v1 + (v2 - v1) * (4 - vH);
            return v1;
        }
    }
}
