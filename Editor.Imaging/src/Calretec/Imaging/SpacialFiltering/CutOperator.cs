/*
 * Rewrites only the alpha byte of each pixel in a region, looking it up in BlendHelper's Multiply
 * table from the current alpha and the inverted mask value. Without a mask nothing changes. The
 * two overloads differ only in the mask type.
 */
using Calretec.Imaging.Primitives;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.SpacialFiltering
{
	public class CutOperator : OperatorBase
	{
		public CutOperator()
		{
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
		{
			int stride = sourceData.BufferStride();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			byte[] lut = Helpers.BlendHelper.GetLut(Helpers.BlendMode.Multiply);
			if (binaryMask == null)
			{
				return;
			}
			for (int i = 0; i < region.Height; i++)
			{
				PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (i + region.Y) * stride) + region.X;
				// Mask rows start at the mask origin, not at region.X or region.Y, so the mask is
				// laid out relative to the region and must cover region.Width by region.Height
				// bytes.
				byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride);
				for (int j = 0; j < region.Width; j++)
				{
					// The shift binds after the subtraction, so index = alpha + (255 - mask) *
					// 256. For example, with alpha 200, mask 255 reads entry 200 and mask 0 reads
					// entry 65480, so the table needs 65536 entries.
					pixel->A = lut[pixel->A + (255 - *maskPixel << 8)];
					pixel++;
					maskPixel++;
				}
			}
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
		{
			int stride = sourceData.BufferStride();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			byte[] lut = Helpers.BlendHelper.GetLut(Helpers.BlendMode.Multiply);
			if (binaryMask == null)
			{
				return;
			}
			for (int i = 0; i < region.Height; i++)
			{
				PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (i + region.Y) * stride) + region.X;
				byte* maskPixel = (byte*)(binaryMask.Buffer + i * binaryMask.BufferStride());
				for (int j = 0; j < region.Width; j++)
				{
					pixel->A = lut[pixel->A + (255 - *maskPixel << 8)];
					pixel++;
					maskPixel++;
				}
			}
		}
	}
}
