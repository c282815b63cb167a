/*
 * Spreads each pixel's first three bytes away from a weighted gray, in place, by the factor 1 +
 * Intensity, and clamps the result to 0..255. Both overloads work out the region the same way and
 * walk it with one pointer, stepping pixelSize per pixel and rowPadding per row. With a mask, each
 * result is blended back toward the original through DoBlend from OperatorBase, using the mask
 * byte as the weight. Without a mask the result is written directly. The fourth byte is never
 * touched.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.SpacialFiltering
{
	/// <summary>
	/// Pushes each channel away from a weighted gray by the factor (1 + Intensity).
	/// </summary>
	public class SaturationOperator : OperatorBase
	{
		/// <summary>
		/// Any float is accepted: 0 leaves channels as they are (apart from rounding), -1 moves
		/// every channel onto gray, and values below -1 flip channels to the other side of gray
		/// before clamping.
		/// </summary>
		private float _intensity;

		public float Intensity
		{
			get
			{
				return _intensity;
			}
			set
			{
				_intensity = value;
			}
		}

		public SaturationOperator()
		{
			// The default of 0.25 scales the distance from gray by 1.25.
			Intensity = 0.25f;
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
		{
			byte* buffer = (byte*)(void*)sourceData.Buffer;
			int stride = sourceData.BufferStride();
			int bytesPerPixel = sourceData.Format.BytesPerPixel();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			// Start of the region. Stepping pixelSize per pixel and rowPadding per row reaches the
			// next row's start only when stride equals PixelWidth × bytesPerPixel.
			byte* pixel = buffer + region.X * bytesPerPixel + region.Y * stride;
			int rowPadding = (sourceData.PixelWidth - region.Width) * bytesPerPixel;
			int pixelSize = bytesPerPixel;
			if (binaryMask != null)
			{
				for (int i = 0; i < region.Height; i++)
				{
					// Mask rows are indexed from the region origin with one byte per pixel, so
					// mask row i lines up with image row region.Y + i.
					byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride());
					for (int j = 0; j < region.Width; j++)
					{
						byte maskValue = *maskPixel++;
						// A zero mask byte leaves the pixel exactly as it was and skips the
						// arithmetic.
						if (maskValue != 0)
						{
							// Gray uses weights of 0.11, 0.59 and 0.3 on bytes 0, 1 and 2,
							// truncated to a byte.
							byte gray = (byte)(*pixel * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
							// For example, gray 100 and channel 200 with Intensity 0.25 give 225;
							// values outside the range are clamped to 0..255.
							float scaled0 = gray + ((float)*pixel - gray) * (1f + Intensity);
							// Clamping keeps the later byte cast in range; the cast truncates, so
							// 224.9 becomes 224.
							float channel0 = (float)Math.Min(255f, Math.Max(0f, scaled0));
							float scaled1 = gray + ((float)pixel[1] - gray) * (1f + Intensity);
							float channel1 = (float)Math.Min(255f, Math.Max(0f, scaled1));
							float scaled2 = gray + ((float)pixel[2] - gray) * (1f + Intensity);
							float channel2 = (float)Math.Min(255f, Math.Max(0f, scaled2));
							*pixel = DoBlend(*pixel, (byte)channel0, maskValue);
							// Worked example: original 200, saturated 225 and mask 128 give
							// round(200 + 25 × 128/255) = round(212.55) = 213.
							pixel[1] = DoBlend(pixel[1], (byte)channel1, maskValue);
							pixel[2] = DoBlend(pixel[2], (byte)channel2, maskValue);
						}
						pixel += pixelSize;
					}
					// Skips the pixels to the right of the region and, on the next row, those to
					// its left.
					pixel += rowPadding;
				}
				return;
			}
			// Without a mask, each pixel in the region takes the saturated values outright, as a
			// mask of 255 would.
			for (int k = 0; k < region.Height; k++)
			{
				for (int l = 0; l < region.Width; l++)
				{
					// The gray value is truncated: bytes 10, 20 and 30 give 1.1 + 11.8 + 9 = 21.9,
					// which becomes 21.
					byte gray = (byte)(*pixel * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
					float scaled0 = gray + ((float)*pixel - gray) * (1f + Intensity);
					float channel0 = (float)Math.Min(255f, Math.Max(0f, scaled0));
					float scaled1 = gray + ((float)pixel[1] - gray) * (1f + Intensity);
					float channel1 = (float)Math.Min(255f, Math.Max(0f, scaled1));
					float scaled2 = gray + ((float)pixel[2] - gray) * (1f + Intensity);
					float channel2 = (float)Math.Min(255f, Math.Max(0f, scaled2));
					*pixel = (byte)channel0;
					pixel[1] = (byte)channel1;
					pixel[2] = (byte)channel2;
					pixel += pixelSize;
				}
				pixel += rowPadding;
			}
		}

		/// <summary>
		/// Same steps as the other overload; here the mask's BufferStride is read as a property,
		/// not called as a method.
		/// </summary>
		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
		{
			byte* buffer = (byte*)(void*)sourceData.Buffer;
			int stride = sourceData.BufferStride();
			int bytesPerPixel = sourceData.Format.BytesPerPixel();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			byte* pixel = buffer + region.X * bytesPerPixel + region.Y * stride;
			int rowPadding = (sourceData.PixelWidth - region.Width) * bytesPerPixel;
			int pixelSize = bytesPerPixel;
			if (binaryMask != null)
			{
				for (int i = 0; i < region.Height; i++)
				{
					byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride);
					for (int j = 0; j < region.Width; j++)
					{
						byte maskValue = *maskPixel++;
						if (maskValue != 0)
						{
							byte gray = (byte)(*pixel * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
							float scaled0 = gray + ((float)*pixel - gray) * (1f + Intensity);
							float channel0 = (float)Math.Min(255f, Math.Max(0f, scaled0));
							float scaled1 = gray + ((float)pixel[1] - gray) * (1f + Intensity);
							float channel1 = (float)Math.Min(255f, Math.Max(0f, scaled1));
							float scaled2 = gray + ((float)pixel[2] - gray) * (1f + Intensity);
							float channel2 = (float)Math.Min(255f, Math.Max(0f, scaled2));
							*pixel = DoBlend(*pixel, (byte)channel0, maskValue);
							pixel[1] = DoBlend(pixel[1], (byte)channel1, maskValue);
							pixel[2] = DoBlend(pixel[2], (byte)channel2, maskValue);
						}
						pixel += pixelSize;
					}
					pixel += rowPadding;
				}
				return;
			}
			for (int k = 0; k < region.Height; k++)
			{
				for (int l = 0; l < region.Width; l++)
				{
					byte gray = (byte)(*pixel * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
					float scaled0 = gray + ((float)*pixel - gray) * (1f + Intensity);
					float channel0 = (float)Math.Min(255f, Math.Max(0f, scaled0));
					float scaled1 = gray + ((float)pixel[1] - gray) * (1f + Intensity);
					float channel1 = (float)Math.Min(255f, Math.Max(0f, scaled1));
					float scaled2 = gray + ((float)pixel[2] - gray) * (1f + Intensity);
					float channel2 = (float)Math.Min(255f, Math.Max(0f, scaled2));
					*pixel = (byte)channel0;
					pixel[1] = (byte)channel1;
					pixel[2] = (byte)channel2;
					pixel += pixelSize;
				}
				pixel += rowPadding;
			}
		}
	}
}
