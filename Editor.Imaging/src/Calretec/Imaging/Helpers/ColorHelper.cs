/*
 * Converts single colour values between spaces. It covers sRGB to and from linear scRGB on a
 * piecewise curve (a linear part near zero, a 2.4 power above), HSV and HSL to RGB, RGB to HSL,
 * and RGB to gray. Two small structs clamp their components in their property setters.
 * ColorHelper's methods are static and depend only on their arguments.
 */
using System;
using System.Windows.Media;

namespace Calretec.Imaging.Helpers
{
	public static class ColorHelper
	{
		public static readonly float[] s_sRgbToScRgbTable;
		public static readonly ushort[] s_ScRgbTosRgbTable;
		public static float sRgbToScRgb(float srgb)
		{
			// Inputs at or below 0 give 0 and inputs at or above 1 give 1. In between the curve is
			// linear up to 0.04045 and a 2.4 power above it; for example, 0.5 becomes
			// (0.555/1.055)^2.4 ≈ 0.214.
			if (srgb <= 0)
				return 0;
			else if (srgb <= 0.04045)
				return (srgb / 12.92f);
			else if (srgb < 1)
				return ((float)Math.Pow((srgb + 0.055) / 1.055, 2.4));
			else // if (srgb >= 1)
				return 1;
		}

		/// <summary>
		/// Same curve writing into a ref parameter; the threshold is 0.04045 stored at float
		/// precision.
		/// </summary>
		public static void sRgbToScRgb(float srgb, ref float scRGB)
		{
			if (srgb <= 0)
				scRGB = 0;
			else if (srgb <= 0.0404499992728233)
				scRGB = (srgb / 12.92f);
			else if (srgb < 1)
				scRGB = ((float)Math.Pow((srgb + 0.055) / 1.055, 2.4));
			else // if (srgb >= 1)
				scRGB = 1;
		}

		public static void ScRgbTosRgb(float val, ref float sRGB)
		{
			// Inverse curve: a linear factor of 12.92 up to 0.0031308, then 1.055·v^(1/2.4) −
			// 0.055, with results clamped to [0, 1].
			if (val <= 0)
				sRGB = 0;
			else if (val <= 0.00313080009073019)
				sRGB = val * 12.92f;
			else if (val < 1)
				sRGB = (float)(1.05499994754791 * Math.Pow((double)val, 0.4166666666666667) - 0.0549999997019768);
			else  // if (val >= 1)
				sRGB = 1;
		}

		public static float sRgbToScRgb(byte bval)
		{
			// The byte is first scaled to 0..1, so 0 maps to 0 and 255 maps to 1.
			float srgb = bval / 255f;

			if (srgb <= 0)
				return 0;
			else if (srgb <= 0.04045)
				return (srgb / 12.92f);
			else if (srgb < 1)
				return ((float)Math.Pow((srgb + 0.055) / 1.055, 2.4));
			else // if (srgb >= 1)
				return 1;
		}

		public static byte ScRgbTosRgb(float val)
		{
			// Adding 0.5 before the byte cast rounds to nearest. For example, 0.001 gives
			// 255·0.001·12.92 = 3.29, and adding 0.5 then truncating gives 3.
			if (val <= 0)
				return 0;
			else if (val <= 0.0031308)
				return (byte)(255 * val * 12.9200000762939 + 0.5);
			else if (val < 1)
				return (byte)(255 * (1.05499994754791 * Math.Pow((double)val, 0.4166666666666667) - 0.0549999997019768) + 0.5);
			else // if (val >= 1)
				return 255;
		}

		/// <summary>
		/// Returns a Color built from linear scRGB components with alpha 1.
		/// </summary>
		public static Color HSVtoRGB(float h, float s, float v) // h from [0,360] , s and v from [0,1]
		{
			if (s == 0) 
			{
				// achromatic (grey)
				return System.Windows.Media.Color.FromScRgb(1, v, v, v);
			}
			
			// After the division, i is the sixty-degree sector and f the position inside it. p, q
			// and t are the low, falling and rising components. For h 120, s 1, v 1: i is 2, f is
			// 0, p and t are 0, so case 2 returns (0, 1, 0).
			h /= 60f;			// sector 0 to 5
			
			int i = (int)Math.Floor(h);
			float f = h - i;	// fractional part of h
			
			float p = v * (1 - s);
			float q = v * (1 - s * f);
			float t = v * (1 - s * (1 - f));
			
			float scr = 1;
			
			switch( i ) {
				case 0:
					return System.Windows.Media.Color.FromScRgb(scr, v, t, p);
					
				case 1:
					return System.Windows.Media.Color.FromScRgb(scr, q, v, p);
	
				case 2:
					return System.Windows.Media.Color.FromScRgb(scr, p, v, t);
					
				case 3:
					return System.Windows.Media.Color.FromScRgb(scr, p, q, v);
					
				case 4:
					return System.Windows.Media.Color.FromScRgb(scr, t, p, v);
					
				// Any sector index other than 0 to 4 lands here.
				default:		// case 5:
					return System.Windows.Media.Color.FromScRgb(scr, v, p, q);
			}
		}

		public static void HSLToRGB(float h, float s, float l, out int r, out int g, out int b)
		{
			h /= 60;
			
			float p2, p1, red, green, blue;
			
			if (s == 0)
			{
				// Zero saturation gives a grey at the given lightness.
				red = green = blue = l;
			}
			else
			{
				// p2 is the lowest and p1 the highest channel value, with l as their mean. l 0.5
				// and s 1 give p2 0 and p1 1; l 0.25 and s 0.5 give p2 0.125 and p1 0.375.
				if (l > 0.5f)
					p2 = l - s * (1 - l);
				else
					p2 = l * (1 - s);
				
				p1 = 2 * l - p2;

				// In each band one component is p1, one is p2, and the third moves linearly
				// between them with h. A hue below 0 is handled inside the first band.
				if (h < 1)
				{
					green = p1;
					if (h < 0)
					{
						blue = p2;
						red = blue - h * (p1 - p2);
					}
					else
					{
						red = p2;
						blue = h * (p1 - p2) + red;
					}
				}
				else if (h < 3)
				{
					blue = p1;
					// Below h = 2 one channel falls from the high value; from h = 2 another rises
					// from the low value.
					if (h < 2)
					{
						red = p2;
						green = red - (h - 2) * (p1 - p2);
					}
					else
					{
						green = p2;
						red = (h - 2) * (p1 - p2) + green;
					}
				}
				else
				{
					red = p1;
					if (h < 4)
					{
						green = p2;
						blue = green - (h - 4) * (p1 - p2);
					}
					else
					{
						blue = p2;
						green = (h - 4) * (p1 - p2) + blue;
					}
				}
			}
			// Components are scaled to 0..255, clamped and truncated.
			r = (int)Math.Min(Math.Max(green * 255, 0), 255);
			g = (int)Math.Min(Math.Max(blue * 255, 0), 255);
			b = (int)Math.Min(Math.Max(red * 255, 0), 255);
		}

		public static void HSLToRGB(float h, float s, float l, out float r, out float g, out float b)
		{
			// Same computation as the integer overload, but the results stay as floats clamped to
			// [0, 1].
			h /= 60;
			
			float p2, p1, red, green, blue;
			
			if (s == 0)
			{
				red = green = blue = l;
			}
			else
			{
				if (l > 0.5f)
					p2 = l - s * (1 - l);
				else
					p2 = l * (1 - s);
				
				p1 = 2 * l - p2;

				if (h < 1)
				{
					green = p1;
					if (h < 0)
					{
						blue = p2;
						red = blue - h * (p1 - p2);
					}
					else
					{
						red = p2;
						blue = h * (p1 - p2) + red;
					}
				}
				else if (h < 3)
				{
					blue = p1;
					if (h < 2)
					{
						red = p2;
						green = red - (h - 2) * (p1 - p2);
					}
					else
					{
						green = p2;
						red = (h - 2) * (p1 - p2) + green;
					}
				}
				else
				{
					red = p1;
					if (h < 4)
					{
						green = p2;
						blue = green - (h - 4) * (p1 - p2);
					}
					else
					{
						blue = p2;
						green = (h - 4) * (p1 - p2) + blue;
					}
				}
			}
			r = Math.Min(Math.Max(green, 0), 1);
			g = Math.Min(Math.Max(blue, 0), 1);
			b = Math.Min(Math.Max(red, 0), 1);
		}

		public static void RGBToHSL(int r, int g, int b, out float h, out float s, out float l)
		{
			float cmax, cmin;

			// Components are scaled to 0..1, and l is the mean of the largest and smallest.
			float red = (float)r / 255;
			float green = (float)g / 255;
			float blue = (float)b / 255;

			cmin = Math.Min(red, Math.Min(green, blue));
			cmax = Math.Max(red, Math.Max(green, blue));

			h = 0f;
			s = 0f;
			l = (float)(((double)cmax + (double)cmin) / 2);

			// Gray input has no hue or saturation, so both stay 0. The early return also avoids
			// dividing by a zero delta.
			if ((double)cmax == (double)cmin)
			{
				s = 0f;
				h = 0f;
				return;
			}

			// Saturation divides the spread by cmax+cmin below mid lightness and by 2−cmax−cmin
			// otherwise. Pure red (255, 0, 0) gives l 0.5 and s 1.
			if ((double)l < 0.5f)
				s = (float)(((double)cmax - (double)cmin) / ((double)cmax + (double)cmin));
			else
				s = (float)(((double)cmax - (double)cmin) / (2 - (double)cmax - (double)cmin));

			float delta = (float)cmax - cmin;

			// Hue is measured from whichever component is largest, in sixths of a circle, then
			// converted to degrees and wrapped. For (255, 0, 128) it is (0 − 0.502)/1 = −0.502,
			// which is −30.1 degrees, stored as 329.9.
			if ((double)red == (double)cmax)
				h = (green - blue) / (delta);
			else if ((double)green == (double)cmax)
				h = (float)(2 + ((double)blue - red) / (delta));
			else if ((double)blue == (double)cmax)
				h = (float)(4 + ((double)red - green) / (delta));
			h *= 60f;
			if (h < 0)
				h += 360;
		}

		public static void RGBToHSL(float r, float g, float b, out float h, out float s, out float l)
		{
			// Same steps as the integer overload, but the inputs are taken as already in 0..1.
			float cmax = 0, cmin = 0;

			float red = r;
			float green = g;
			float blue = b;

			cmin = Math.Min(red, Math.Min(green, blue));
			cmax = Math.Max(red, Math.Max(green, blue));

			h = 0f;
			s = 0f;
			l = (float)(((double)cmax + (double)cmin) / 2);

			if ((double)cmax == (double)cmin)
			{
				s = 0f;
				h = 0f;
				return;
			}

			if (l < 0.5f)
				s = (float)(((double)cmax - (double)cmin) / ((double)cmax + (double)cmin));
			else
				s = (float)(((double)cmax - (double)cmin) / (2 - (double)cmax - (double)cmin));

			float delta = (float)cmax - cmin;

			if ((double)red == (double)cmax)
				h = (green - blue) / (delta);
			else if ((double)green == (double)cmax)
				h = (float)(2 + ((double)blue - red) / (delta));
			else if ((double)blue == (double)cmax)
				h = (float)(4 + ((double)red - green) / (delta));

			h *= 60f;
			if (h < 0)
				h += 360;
		}


		public static int RGBToGray(int r, int g, int b)
		{
			// The weights sum to 1, so white (255, 255, 255) stays 255; the result is rounded to
			// the nearest integer.
			return (int)Math.Round(0.3 * r + 0.59 * g + 0.11 * b);
		}
	}

	/// <summary>
	/// The constructor stores components as given; each property setter clamps to [0, 1].
	/// </summary>
	public struct ColorRGB
	{
		private float m_r;
		private float m_b;
		private float m_g;

		public ColorRGB(float r, float g, float b)
		{
			this.m_r = r;
			this.m_g = g;
			this.m_b = b;
		}

		public float B
		{
			get { return this.m_b; }
			set { this.m_b = Math.Max(0, Math.Min(1, value)); }
		}

		public float R
		{
			get { return this.m_r; }
			set { this.m_r = Math.Max(0, Math.Min(1, value)); }
		}

		public float G
		{
			get { return this.m_g; }
			set { this.m_g = Math.Max(0, Math.Min(1, value)); }
		}
	}

	/// <summary>
	/// Same pattern as ColorRGB: the constructor stores raw values, and every setter, H included,
	/// clamps to [0, 1].
	/// </summary>
	public struct ColorHSV
	{
		private float m_h;
		private float m_s;
		private float m_v;

		public ColorHSV(float h, float s, float v)
		{
			this.m_h = h;
			this.m_s = s;
			this.m_v = v;
		}

		public float V
		{
			get { return this.m_v; }
			set { this.m_v = Math.Max(0, Math.Min(1, value)); }
		}

		public float H
		{
			get { return this.m_h; }
			set { this.m_h = Math.Max(0, Math.Min(1, value)); }
		}

		public float S
		{
			get { return this.m_s; }
			set { this.m_s = Math.Max(0, Math.Min(1, value)); }
		}
	}
}
