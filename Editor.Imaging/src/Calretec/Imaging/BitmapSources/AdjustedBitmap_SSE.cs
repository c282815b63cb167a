/*
 * Adjusts exposure and basic tone sliders on pixels fetched from the base chain by passing them to
 * a native SSE routine chosen by the bitmap's bit depth. Settings are fixed at construction and
 * copied across clones by CopyCore.
 */
using System.Windows;
using System.Windows.Media.Imaging;


namespace Calretec.Imaging.BitmapSources;

public class AdjustedBitmap_SSE : ChainedBitmap
{
	private float Exposure;

	private float Brightness;

	private float Contrast;

	private float Saturation;

	private float Vibrance;

	private double Shadow;

	private double Highlight;

	private double Temperature;

	private float[] _table0;

	private float[] _table1;

	private float[] _table2;

	protected AdjustedBitmap_SSE()
	{
	}

	/// <summary>
	/// Values are narrowed to float, except shadow, highlight and temperature, which stay double.
	/// </summary>
	public AdjustedBitmap_SSE(BitmapSource source, double exposure, double brightness, double contrast, double saturation, double vibrance, double shadow, double highlight, double temperature) : base(source)
	{
		Exposure = (float)exposure;
		Brightness = (float)brightness;
		Contrast = (float)contrast;
		Saturation = (float)saturation;
		Vibrance = (float)vibrance;
		Shadow = shadow;
		Highlight = highlight;
		Temperature = temperature;
	}

	protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

		// 128-bit float pixels get the full slider set, with brightness scaled by 5 (0.2 becomes
		// 1.0). 64-bit pixels get exposure only, and any other depth throws NotSupportedException.
		if (Format.BitsPerPixel == 128)
		{
			SSE.Adjust_Rgba128F_SSE((byte*)buffer, sourceRect.Width, sourceRect.Height, stride, Exposure, Brightness * 5f, Contrast, Saturation, Vibrance, (float)Highlight);
		}
		else if (Format.BitsPerPixel == 64)
		{
			SSE.Adjust_Rgba64_SSE((byte*)buffer, sourceRect.Width, sourceRect.Height, stride, Exposure);
		}
		else
		{
			throw new NotSupportedException();
		}
	}

	public new AdjustedBitmap_SSE Clone()
	{
		return (AdjustedBitmap_SSE)base.Clone();
	}

	public new AdjustedBitmap_SSE CloneCurrentValue()
	{
		return (AdjustedBitmap_SSE)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

		// Requires sourceBitmap to be an AdjustedBitmap_SSE; the direct cast throws
		// InvalidCastException for any other type.
		AdjustedBitmap_SSE value = (AdjustedBitmap_SSE)sourceBitmap;
		Exposure = value.Exposure;
		Brightness = value.Brightness;
		Saturation = value.Saturation;
		Vibrance = value.Vibrance;
		Contrast = value.Contrast;
		Shadow = value.Shadow;
		Highlight = value.Highlight;
		Temperature = value.Temperature;
	}
}
