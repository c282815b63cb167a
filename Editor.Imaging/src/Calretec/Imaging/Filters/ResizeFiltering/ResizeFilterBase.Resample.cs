using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.Filters.ResizeFiltering;

public abstract partial class ResizeFilterBase
{
	private partial struct Pixel
	{
		public Float3 ToFloat3()
		{
			return new Float3(R / 255f, G / 255f, B / 255f);
		}
	}

	private sealed partial class ResizeState
	{
		/// <summary>
		/// Weights of the source columns that make target column i.
		/// </summary>
		public void ComputeHorizontalContributors(int i)
		{
			Contributors[i] = ComputeContributors(i, HorizontalScale, SourceWidth);
		}

		/// <summary>
		/// Weights of the source rows that make target row i.
		/// </summary>
		public void ComputeVerticalContributors(int i)
		{
			Contributors[i] = ComputeContributors(i, VerticalScale, SourceHeight);
		}

		private ContributorList ComputeContributors(int i, double scale, int sourceLength)
		{
			// Centre of target pixel i in source coordinates; the kernel spans FilterScale on
			// each side and is stretched by 1/Density when shrinking.
			double center = (i + 0.5) / scale - 0.5;
			int left = (int)Math.Floor(center - FilterScale);
			int right = (int)Math.Ceiling(center + FilterScale);
			var list = new ContributorList { Items = new Contribution[right - left + 1] };
			for (int j = left; j <= right; j++)
			{
				double weight = Filter.GetValue((center - j) * Density) * Density;
				if (weight == 0.0)
					continue;
				// Pixels beyond the edges are mirrored back inside.
				int n = j;
				if (n < 0)
					n = -n;
				if (n >= sourceLength)
					n = 2 * sourceLength - n - 1;
				n = Math.Clamp(n, 0, sourceLength - 1);
				list.Items[list.Count].PixelIndex = n;
				list.Items[list.Count].Weight = weight;
				list.Count++;
				list.WeightSum += weight;
			}
			return list;
		}

		/// <summary>
		/// Source row y resampled horizontally into the intermediate image.
		/// </summary>
		public void ResampleRow(int y)
		{
			int sourceRow = y * SourceWidth;
			int targetRow = y * TargetWidth;
			for (int x = 0; x < TargetWidth; x++)
				IntermediatePixels[targetRow + x] = Combine(Contributors[x], SourcePixels, sourceRow, 1);
		}

		/// <summary>
		/// Intermediate column x resampled vertically into the result.
		/// </summary>
		public void ResampleColumn(int x)
		{
			for (int y = 0; y < TargetHeight; y++)
				ResultPixels[y * TargetWidth + x] = Combine(Contributors[y], IntermediatePixels, x, TargetWidth);
		}

		private static Pixel Combine(ContributorList list, Pixel[] pixels, int offset, int step)
		{
			double b = 0, g = 0, r = 0;
			for (int k = 0; k < list.Count; k++)
			{
				Pixel p = pixels[offset + list.Items[k].PixelIndex * step];
				double w = list.Items[k].Weight;
				b += p.B * w;
				g += p.G * w;
				r += p.R * w;
			}
			if (list.WeightSum != 0.0)
			{
				b /= list.WeightSum;
				g /= list.WeightSum;
				r /= list.WeightSum;
			}
			return new Pixel { B = ToByte(b), G = ToByte(g), R = ToByte(r) };
		}

		private static byte ToByte(double v) => (byte)Math.Clamp(Math.Round(v), 0.0, 255.0);
	}
}
