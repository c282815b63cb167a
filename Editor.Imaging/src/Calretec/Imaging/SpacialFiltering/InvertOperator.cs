/*
 * Inverts the first three bytes of each pixel in a region by walking a raw byte pointer, either
 * fully or blended toward the inverse by a per-pixel mask; any further byte is left as is. The two
 * overloads share one algorithm and differ only in the mask type and how its stride is read.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.SpacialFiltering
{
	public class InvertOperator : OperatorBase
	{
		public InvertOperator()
		{
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
		{
			byte* buffer = (byte*)(void*)sourceData.Buffer;
			int stride = sourceData.BufferStride();
			int bytesPerPixel = sourceData.Format.BytesPerPixel();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			// The pointer starts at the region's top-left pixel: X columns of bytesPerPixel bytes
			// plus Y rows of stride bytes.
			byte* pixel = buffer + region.X * bytesPerPixel + region.Y * stride;
			// This is added after each row of region.Width pixels, and it lands on the next row's
			// region start when each row occupies exactly PixelWidth * bytesPerPixel bytes. For
			// example, with width 100, region width 40 and 4 bytes per pixel, 160 bytes walked
			// plus 240 padding equals one 400-byte row.
			int rowPadding = (sourceData.PixelWidth - region.Width) * bytesPerPixel;
			// The step per pixel comes from BytesPerPixel, so any unused fourth byte is stepped over.
			int pixelSize = bytesPerPixel;
			if (binaryMask != null)
			{
				for (int i = 0; i < region.Height; i++)
				{
					// Mask rows start at the mask's origin, so the mask is laid out relative to
					// the region, one byte per pixel.
					byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride());
					for (int j = 0; j < region.Width; j++)
					{
						byte maskValue = *maskPixel++;
						if (maskValue != 0)
						{
							*pixel = DoBlend(*pixel, (byte)(255 - *pixel), maskValue);
							// Each channel is blended toward its inverted byte. For example, value
							// 200 with mask 128 gives round(200 - 145 * 128/255) = 127, and mask
							// 255 gives the fully inverted 55.
							pixel[1] = DoBlend(pixel[1], (byte)(255 - pixel[1]), maskValue);
							pixel[2] = DoBlend(pixel[2], (byte)(255 - pixel[2]), maskValue);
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
					*pixel = (byte)(255 - *pixel);
					pixel[1] = (byte)(255 - pixel[1]);
					pixel[2] = (byte)(255 - pixel[2]);
					pixel += pixelSize;
				}
				pixel += rowPadding;
			}
		}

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
							*pixel = DoBlend(*pixel, (byte)(255 - *pixel), maskValue);
							pixel[1] = DoBlend(pixel[1], (byte)(255 - pixel[1]), maskValue);
							pixel[2] = DoBlend(pixel[2], (byte)(255 - pixel[2]), maskValue);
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
					*pixel = (byte)(255 - *pixel);
					pixel[1] = (byte)(255 - pixel[1]);
					pixel[2] = (byte)(255 - pixel[2]);
					pixel += pixelSize;
				}
				pixel += rowPadding;
			}
		}
	}
}
