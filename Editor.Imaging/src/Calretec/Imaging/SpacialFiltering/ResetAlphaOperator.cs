/*
 * Sets alpha to 255 for each pixel of a region, in place, with one overload per mask type. Both
 * overloads use the whole image when no region is given and do nothing when the mask is null.
 * Otherwise they walk the region row by row from its left edge and leave the first three bytes of
 * each pixel as they are.
 */
using Calretec.Imaging.Primitives;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.SpacialFiltering
{
	/// <summary>
	/// Sets alpha to fully opaque across the region.
	/// </summary>
	public class ResetAlphaOperator : OperatorBase
	{
		public ResetAlphaOperator()
		{
		}

		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
		{
			int stride = sourceData.BufferStride();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			// A mask is needed to enable the reset, but its values are never read.
			if (binaryMask == null)
			{
				return;
			}
			for (int i = 0; i < region.Height; i++)
			{
				// Each row's start is found again from its stride, so row padding needs no
				// handling; the typed pointer makes pixel++ step one whole pixel.
				PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (i + region.Y) * stride) + region.X;
				for (int j = 0; j < region.Width; j++)
				{
					pixel->A = byte.MaxValue;
					pixel++;
				}
			}
		}

		/// <summary>
		/// Same steps as the other overload; only the mask type differs.
		/// </summary>
		public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
		{
			int stride = sourceData.BufferStride();
			Int32Rect region = regionOfInterest.HasValue ? regionOfInterest.Value : new Int32Rect(0, 0, sourceData.PixelWidth, sourceData.PixelHeight);
			if (binaryMask == null)
			{
				return;
			}
			for (int i = 0; i < region.Height; i++)
			{
				PixelBgra32* pixel = (PixelBgra32*)(sourceData.Buffer + (i + region.Y) * stride) + region.X;
				for (int j = 0; j < region.Width; j++)
				{
					pixel->A = byte.MaxValue;
					pixel++;
				}
			}
		}
	}
}
