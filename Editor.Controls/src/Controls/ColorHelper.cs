/*
 * Converts colors between byte RGB and HSV and parses hex color strings. Hue is in degrees from 0
 * up to 360, while saturation and value are fractions from 0 to 1. HSVToColor scales each channel
 * by 255 and truncates to a byte with alpha fixed at 255, so a round trip can lose up to one step
 * per channel.
 */
using System;
using System.Windows.Media;

namespace Calretec.Controls
{
    public static class ColorHelper
    {
        public static HSV ColorToHSV(Color color)
        {
            return RGBToHSV(color.R, color.G, color.B);
        }

        /// <summary>
        /// Saturation is the spread over the largest channel, and value is the largest channel over
        /// 255. Hue is chosen by which channel is largest. For example, (255, 128, 0) has red
        /// largest: d = 128/255 ≈ 0.502, so h ≈ 30.1, s = 1 and v = 1.
        /// </summary>
        public static HSV RGBToHSV(int r, int g, int b)
        {
            double min = Math.Min(Math.Min(r, g), b);
            double max = Math.Max(Math.Max(r, g), b);
            var delta = max - min;
            var s = (max != 0) ? delta / max : 0;
            double h;
            double v;
            double d = 0;
            // Grey inputs, including black where max is 0, have no defined hue and report 0.
            if (s == 0)
            {
                h = 0;
            }
            else
            {
                if (r == max)
                {
                    d = (g - b) / delta;
                }
                else if (g == max)
                {
                    d = 2 + (b - r) / delta;
                }
                else if (b == max)
                {
                    d = 4 + (r - g) / delta;
                }

                h = d * 60;
                // A negative sector offset wraps around. For example, (255, 0, 128) gives d ≈
                // -0.502, so h ≈ -30.1, which becomes ≈ 329.9.
                if (h < 0) h += 360;
            }

            v = max / 255.0;

            return new HSV
            {
                H = h,
                S = s,
                V = v
            };
        }

        /// <summary>
        /// The hue picks one of six 60° sectors, and p, q and t are the falling, rising and low
        /// channel levels within it. For example, h = 30, s = 1, v = 1 gives sector 0 with f = 0.5,
        /// so r = 1, g = 0.5 and b = 0, which becomes (255, 127, 0) after truncation.
        /// </summary>
        public static Color HSVToColor(double h, double s, double v)
        {
            double r, g, b;

            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                // A hue of exactly 360 is treated as 0, which lands in sector 0 like red.
                if (h == 360)
                {
                    h = 0;
                }
                else
                {
                    h = h / 60;
                }
                var i = (int)h;
                var f = h - i;
                var p = v * (1 - s);
                var q = v * (1 - s * f);
                var t = v * (1 - s * (1 - f));

                switch (i)
                {
                    case 0:
                        r = v;
                        g = t;
                        b = p;
                        break;
                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;
                    case 2:
                        r = p;
                        g = v;
                        b = t;
                        break;
                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;
                    case 4:
                        r = t;
                        g = p;
                        b = v;
                        break;
                    // Sector 5, from 300° to 360°, falls into the default branch.
                    default:
                        r = v;
                        g = p;
                        b = q;
                        break;
                }
            }

            return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        private static int DecodeHex(char hex)
        {
            int val = hex;
            //. 0-9
            if (val >= 0x30 && val <= 0x39) return val - 0x30;
            //. A-F
            else if (val >= 0x41 && val <= 0x46) return val - 0x41 + 10;
            //. a-f
            else if (val >= 0x61 && val <= 0x66) return val - 0x61 + 10;
            else throw new FormatException("The specified character is not a valid hexadecimal digit.");
        }

        /// <summary>
        /// Character 0 is skipped as the prefix, and the length selects the format. More than 7
        /// characters reads AARRGGBB, 6 or 7 reads RRGGBB, exactly 5 reads ARGB, and anything
        /// shorter reads RGB. A short digit is doubled by multiplying by 17, so "#F0A" gives (255,
        /// 0, 170) with alpha 255. A non-hex digit throws FormatException.
        /// </summary>
        public static Color ParseHexColor(string trimmedColor)
        {
            int a = 255, r, g, b;
            if (trimmedColor.Length > 7)
            {
                a = (DecodeHex(trimmedColor[1]) * 16) + DecodeHex(trimmedColor[2]);
                r = (DecodeHex(trimmedColor[3]) * 16) + DecodeHex(trimmedColor[4]);
                g = (DecodeHex(trimmedColor[5]) * 16) + DecodeHex(trimmedColor[6]);
                b = (DecodeHex(trimmedColor[7]) * 16) + DecodeHex(trimmedColor[8]);
            }
            else if (trimmedColor.Length > 5)
            {
                r = (DecodeHex(trimmedColor[1]) * 16) + DecodeHex(trimmedColor[2]);
                g = (DecodeHex(trimmedColor[3]) * 16) + DecodeHex(trimmedColor[4]);
                b = (DecodeHex(trimmedColor[5]) * 16) + DecodeHex(trimmedColor[6]);
            }
            else if (trimmedColor.Length > 4)
            {
                a = DecodeHex(trimmedColor[1]);
                var tempR = DecodeHex(trimmedColor[2]);
                var tempG = DecodeHex(trimmedColor[3]);
                var tempB = DecodeHex(trimmedColor[4]);
                // Equivalent to a * 17, so a single digit F becomes 255, just as the colour digits
                // are expanded below.
                a += a * 16;
                r = (tempR * 16) + tempR;
                g = (tempG * 16) + tempG;
                b = (tempB * 16) + tempB;
            }
            else
            {
                r = DecodeHex(trimmedColor[1]);
                var tempG = DecodeHex(trimmedColor[2]);
                var tempB = DecodeHex(trimmedColor[3]);
                r = (r * 16) + r;
                g = (tempG * 16) + tempG;
                b = (tempB * 16) + tempB;
            }
            return Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
        }
    }
}
