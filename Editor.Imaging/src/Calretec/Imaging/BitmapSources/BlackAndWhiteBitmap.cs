/*
 * Turns the four-channel float pixels copied from the chained source into gray, in place in the
 * caller's buffer. Without isMask, IPP mixes the buffer to gray using the table. With isMask, IPP
 * first writes each pixel's hue into a temporary single-channel image. That hue picks a table
 * value by linear interpolation, which is scaled by the pixel's weighted distance from its own
 * average v and written to all three color channels with alpha 1.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.BitmapSources;

public class BlackAndWhiteBitmap : ChainedBitmap
{
	private dng_1d_table hueToLuminosityTable;
	private bool isMask;

	protected BlackAndWhiteBitmap() {}

	public BlackAndWhiteBitmap(BitmapSource source, dng_1d_table hueToLuminosityTable, bool isMask = false) : base(source)
	{
		this.hueToLuminosityTable = hueToLuminosityTable;
		this.isMask = isMask;
	}

	protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		// The conversion rewrites the copied pixels, so the base copy must run first.
		base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
		Int32Rect rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
		if (isMask)
		{
			using IppImage imgHue = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C1);
			IPP.RGBToHue_32f_AC4C1R(buffer, stride, (nint)imgHue, imgHue.Stride, rect);
			float t_1 = hueToLuminosityTable.Count - 0.0001f;
			var lines = (float*)hueToLuminosityTable.Table;

			for (int y = 0; y < sourceRect.Height; y++)
			{
				float* ptr = (float*)(buffer + y * stride);
				float* hueLine = (float*)imgHue.GetBuffer(0, y);

				for (int x = 0; x < sourceRect.Width; ++x)
				{
					float v = (float)(*ptr * 0.29899999499321 + ptr[1] * 0.587000012397766 + ptr[2] * 0.114);
					float r = *ptr - v;
					float g = ptr[1] - v;
					float b = ptr[2] - v;
					float f = (float)Math.Sqrt(2d * r * r + 4d * g * g + 3d * b * b);
					float fIdx = *hueLine++ * t_1;
					int idx = (int)fIdx;
					float t = fIdx - idx;
					float h = MathHelper.Lerp(lines[idx], lines[idx + 1], t) * f;
					*ptr = h;
					ptr[1] = h;
					ptr[2] = h;
					ptr[3] = 1;
					ptr += 4;
				}
			}
		}
		else
		{
			IPP.RGBToGrayMix_32f_C4IR(buffer, stride, rect, hueToLuminosityTable.Table, hueToLuminosityTable.Count);
		}
	}
}
