using System.Windows.Media;

namespace Calretec.Imaging;

public static class HistogramExtensions
{
	/// <summary>
	/// Counts the R, G, B and luminance (Rec. 601 weights) levels of a 32-bit BGRA buffer of
	/// width x height pixels.
	/// </summary>
	public static unsafe HistogramData ComputeHistogram(this int width, int height, IntPtr bits, int stride, PixelFormat format)
	{
		if (format != PixelFormats.Bgra32 && format != PixelFormats.Bgr32 && format != PixelFormats.Pbgra32)
			throw new ArgumentException(nameof(format));
		var counts = new HistogramData();
		for (int y = 0; y < height; y++)
		{
			byte* row = (byte*)bits + (long)y * stride;
			for (int x = 0; x < width; x++, row += 4)
			{
				byte b = row[0], g = row[1], r = row[2];
				counts.B[b]++;
				counts.G[g]++;
				counts.R[r]++;
				counts.L[(int)(0.299 * r + 0.587 * g + 0.114 * b + 0.5)]++;
			}
		}
		var result = new HistogramData();
		result.Add(counts);
		return result;
	}
}
