/*
 * Applies white balance, exposure and tone and color adjustments to four-channel float pixels that
 * the base chain has already written into the caller's buffer. The constructor turns temperature
 * and tint into a 3x3 color matrix. CopyPixelsCore applies the matrix and exposure in linear
 * light, returns the pixels to sRGB encoding, and then hands the remaining sliders to one native
 * adjust call. CopyCore copies every setting, so clones render the same result.
 */
using Calretec.Imaging.Helpers;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources
{
	public class AdjustedBitmapLab : ChainedBitmap
	{
		private float _exposure;
		private float _brightness;
		private float _contrast;

		private float _procontrast;

		private float _saturation;

		private float _shadows;

		private float _vibrance;

		private float _highlights;

		private float _darks;

		private float _whites;

		private float _temperature;

		private float _tint;

		/// <summary>
		/// Stays identity when temperature and tint are both zero, which lets CopyPixelsCore skip
		/// the color twist entirely.
		/// </summary>
		private ColorMatrix _colorMatrix = ColorMatrix.Identity;

		private int _flags;

		/// <summary>
		/// Tells CopyPixelsCore whether incoming pixels are already linear; when false, they are
		/// converted from sRGB before the matrix or exposure step.
		/// </summary>
		private bool _isLinear;

		protected AdjustedBitmapLab()
		{
		}

		public AdjustedBitmapLab(BitmapSource source, ColorSpace cs, double temperature, double tint, double exposure, double brightness, double contrast, double procontrast, double saturation, double vibrance, double shadows, double highlights, double darks, double whites) : base(source)
		{
			_temperature = (float)temperature;
			_tint = (float)tint;
			_exposure = (float)exposure;
			_brightness = (float)brightness;
			_contrast = (float)contrast;
			_procontrast = (float)procontrast;
			_saturation = (float)saturation;
			_shadows = (float)shadows;
			_highlights = (float)highlights;
			_vibrance = (float)vibrance;
			_darks = (float)darks;
			_whites = (float)whites;

			// With no white-balance shift, the matrix keeps its identity value and only the scalar
			// settings above apply.
			if (_temperature.IsZero() && _tint.IsZero())
			{
				return;
			}

			XYZ whitePoint = cs.Illuminant.GetRefWhite();
			XYZ shiftedWhite = whitePoint;

			// The reference white maps to a = b = 0 in Lab, so the shifts below move it directly:
			// temperature 0.2 lowers b by 10, and tint 0.1 lowers a by 5.
			Lab lab = default;
			ColorUtility.XYZ2Lab(shiftedWhite, ref lab, whitePoint);

			lab.b -= _temperature * 50f;
			lab.a -= _tint * 50f;

			ColorUtility.Lab2XYZ(lab, ref shiftedWhite, whitePoint);

			// The matrix converts RGB to XYZ, adapts from the shifted white back to the reference
			// white with Bradford, then returns to RGB, so it must be applied to linear values.
			_colorMatrix = cs.RGB2XYZ;
			_colorMatrix.Adaptation(shiftedWhite, whitePoint, AdaptationMethod.Bradford);
			_colorMatrix.Append(cs.XYZ2RGB);
		}

		private float Ratio(float v)
		{
			return (1f - v) / v;
		}

		private float Sigmoid(float _t, float mid_L)
		{
			return (float)(1.0 / (1.0 + (double)Ratio(_t) * (double)Ratio(mid_L)));
		}

		private float Tukey(float k, float huePivot)
		{
			return (float)(1.0 / (1.0 + (double)k * (double)huePivot));
		}

		private float Filmic(float k, float huePivot)
		{
			return Rational(Ratio(k), Ratio(huePivot));
		}

		private float Rational(float k, float huePivot)
		{
			return (float)(1.0 / (1.0 + k * (1.0 / huePivot)));
		}

		private float Power(float k, float huePivot)
		{
			return (float)(1.0 / (1.0 + Math.Pow((double)k, (double)huePivot)));
		}

		private float PowerInverse(float k, float huePivot)
		{
			return (float)(1d / (1.0 + Math.Pow((double)Ratio(k), (double)huePivot)));
		}

		public bool IsLinear
		{
			get => _isLinear;
			set => _isLinear = value;
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

			Int32Rect roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);

			float scale = ColorHelper.sRgbToScRgb(0.5f);

			nint data = buffer;
			int dataStride = stride;
			Int32Rect roi0 = roi;
			bool linear = IsLinear;

			if (!_colorMatrix.IsIdentity)
			{
				// Both steps share the linear flag, so sRGB decoding happens at most once per
				// call.
				if (!linear)
				{
					SSE.SRGBToRGB_Rgb128F_Lut(data, dataStride, roi0);
					linear = true;
				}

				SSE.ColorTwist_32f_C4IR(data, dataStride, roi0, new XMMatrix3x3F(_colorMatrix));
			}

			if (!_exposure.IsZero())
			{
				if (!linear)
				{
					SSE.SRGBToRGB_Rgb128F_Lut(data, dataStride, roi0);
					linear = true;
				}

				// Exposure is in stops: 1 doubles the values and -1 halves them.
				float exp = (float)Math.Pow(2, _exposure);
				IPP.MulC_32f_C4IR([ exp, exp, exp, exp ], data, dataStride, roi0);
			}

			// Output is sRGB-encoded whenever the input was linear or was decoded above, so the
			// adjust call below sees gamma-encoded values.
			if (linear)
			{
				SSE.RGBToSRGB_Rgb128F_Lut(data, dataStride, roi0);
			}

			// When every tone slider is zero, the native adjust pass is skipped.
			if (_brightness.IsZero() && _contrast.IsZero() && _procontrast.IsZero() && _shadows.IsZero() && _highlights.IsZero() && _saturation.IsZero() && _vibrance.IsZero() && _darks.IsZero() && _whites.IsZero() && _brightness.IsZero())
			{
				return;
			}

			// Source and destination are the same buffer, so the adjustment runs in place.
			IPP.Adjust_32f_AC4R(data, dataStride, buffer, stride, roi, _exposure, _brightness, _contrast, _procontrast, _shadows, _highlights, _darks, _whites, _saturation, _vibrance);
		}

		public new AdjustedBitmapLab Clone()
		{
			return (AdjustedBitmapLab)base.Clone();
		}

		public new AdjustedBitmapLab CloneCurrentValue()
		{
			return (AdjustedBitmapLab)base.CloneCurrentValue();
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

			if (sourceBitmap is AdjustedBitmapLab src)
			{
				_exposure = src._exposure;
				_brightness = src._brightness;
				_contrast = src._contrast;
				_procontrast = src._procontrast;
				_saturation = src._saturation;
				_shadows = src._shadows;
				_vibrance = src._vibrance;
				_highlights = src._highlights;
				_darks = src._darks;
				_whites = src._whites;
				_temperature = src._temperature;
				_tint = src._tint;
				_colorMatrix = src._colorMatrix;
				_flags = src._flags;
				_isLinear = src._isLinear;
			}
		}
	}
}
