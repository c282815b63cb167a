/*
 * Desaturates pixels of a region in place, either fully or in proportion to a per-pixel mask. The
 * two public overloads run the same steps and differ only in the mask type and how its stride is
 * read.
 */
using Calretec.Imaging.Primitives;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.SpacialFiltering
{
	public class GrayscaleOperator : OperatorBase
	{
		public GrayscaleOperator()
		{
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
		{
			int stride = sourceData.BufferStride();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			// With a mask, each pixel is blended with its L value by the weight mask/255. For
			// example, mask 128 gives a weight of about 0.502 and mask 255 gives 1.
			if (binaryMask != null)
			{
				for (int i = 0; i < region.Height; i++)
				{
					PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (i + region.Y) * stride) + region.X;
					// Mask rows are indexed from the region's top-left corner, one byte for each
					// region pixel, so the mask must be at least region.Width by region.Height.
					byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride);
					for (int j = 0; j < region.Width; j++)
					{
						byte maskValue = *maskPixel++;
						// A zero mask leaves the pixel bit for bit untouched and skips the
						// conversion to floating point and back.
						if (maskValue != 0)
						{
							PixelBgra128F color = (PixelBgra128F)(*pixel);
							*pixel = (PixelBgra32)PixelBgra128F.Lerp(color, color.L, maskValue / 255f);
						}
						pixel++;
					}
				}
				return;
			}
			for (int k = 0; k < region.Height; k++)
			{
				PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (k + region.Y) * stride) + region.X;
				for (int l = 0; l < region.Width; l++)
				{
					// Without a mask, every pixel in the region is fully desaturated in place.
					pixel->Desaturate();
					pixel++;
				}
			}
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
		{
			int stride = sourceData.BufferStride();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			if (binaryMask != null)
			{
				for (int i = 0; i < region.Height; i++)
				{
					PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (i + region.Y) * stride) + region.X;
					// The addressing is the same as in the other overload; only the stride comes
					// from a method call here.
					byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride());
					for (int j = 0; j < region.Width; j++)
					{
						byte maskValue = *maskPixel++;
						if (maskValue != 0)
						{
							PixelBgra128F color = (PixelBgra128F)(*pixel);
							*pixel = (PixelBgra32)PixelBgra128F.Lerp(color, color.L, maskValue / 255f);
						}
						pixel++;
					}
				}
				return;
			}
			for (int k = 0; k < region.Height; k++)
			{
				PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (k + region.Y) * stride) + region.X;
				for (int l = 0; l < region.Width; l++)
				{
					pixel->Desaturate();
					pixel++;
				}
			}
		}
	}
}
