/*
 * Rewrites the first three float channels of each four-float pixel through a piecewise-linear
 * approximation of a gamma curve, leaving the fourth channel untouched.
 */
using System.Windows;
using System.Windows.Media.Imaging;

using Calretec.Imaging;

namespace Calretec.Imaging.BitmapSources
{
	public class ApproximatedGammaBitmap : ChainedBitmap
	{
		private float _gamma;

		protected ApproximatedGammaBitmap()
		{
		}

		public ApproximatedGammaBitmap(BitmapSource source, double gamma) : base(source)
		{
			_gamma = (float)gamma;
		}

		protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

			for (int y = 0; y < sourceRect.Height; y++)
			{
				float* pixels = (float*)(buffer + y * stride);

				for (int x = 0; x < sourceRect.Width; x++)
				{
					*pixels = PiecewiseGamma(*pixels);
					pixels[1] = PiecewiseGamma(pixels[1]);
					pixels[2] = PiecewiseGamma(pixels[2]);
					pixels += 4;
				}
			}
		}

		private float PiecewiseGamma(float c)
		{
			// Negative and NaN inputs return 0, since every comparison with NaN is false.
			if (!(c >= 0))
			{
				return 0;
			}

			// Four segments with slopes 4, 2, 1 and 0.5 meet at 0.25, 0.375 and 0.75 and reach 1
			// at c = 1, so the curve is continuous. For example, 0.3 maps to 0.375 + 0.175 = 0.55,
			// and inputs of 1 or more clamp to 1.
			if (c < 0.0625)
			{
				return 4 * c;
			}

			if (c < 0.125)
			{
				return (float)(0.25 + 2 * (c - 0.0625));
			}

			if (c < 0.5)
			{
				return (float)(0.375 + 1 * (c - 0.125));
			}

			if (c < 1)
			{
				return (float)(0.75 + 0.5 * (c - 0.5));
			}

			return 1;
		}

		private float RationalGamma(float v)
		{
			float fa = MathF.Max(0, v - 0.004f);
			return (float)((fa * (6.2f * (double)fa + 0.5)) / (fa * (6.2f * (double)fa + 1.7f) + 0.06f));
		}

		public new ApproximatedGammaBitmap Clone()
		{
			return (ApproximatedGammaBitmap)base.Clone();
		}

		public new ApproximatedGammaBitmap CloneCurrentValue()
		{
			return (ApproximatedGammaBitmap)base.CloneCurrentValue();
		}

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
			_gamma = ((ApproximatedGammaBitmap)sourceBitmap)._gamma;
		}
	}
}
