/*
 * Takes the pixels the base chain writes into the buffer and rewrites them in place with a native
 * routine for four-channel float pixels. It keeps no settings of its own, so cloning only copies
 * the base state.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class AlphaToColorBitmap : ChainedBitmap
{
	protected AlphaToColorBitmap()
	{
	}

	public AlphaToColorBitmap(BitmapSource source) : base(source)
	{
	}

	protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

		Int32Size roiSize = new Int32Size(sourceRect.Width, sourceRect.Height);
		SSE.ImageAlphaToColor_Rgba128F(buffer, stride, ref roiSize);
	}

	public new AlphaToColorBitmap Clone()
	{
		return (AlphaToColorBitmap)base.Clone();
	}

	public new AlphaToColorBitmap CloneCurrentValue()
	{
		return (AlphaToColorBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
	}
}
