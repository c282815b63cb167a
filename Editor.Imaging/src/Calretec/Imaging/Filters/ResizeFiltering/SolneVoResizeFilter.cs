using System;

namespace Calretec.Imaging.Filters.ResizeFiltering;

/// <summary>
/// The SolneVo enlarger. Its kernels are the smooth bumps exp(2 - r/(r+x) - r/(r-x)) of
/// ResizedBitmap, radius 1.8 source pixels for the smooth enlarge kernel and 1.9 for the select
/// kernel.
/// </summary>
public partial class SolneVoResizeFilter
{
	public static class Enlarger
	{
		/// <summary>
		/// Running integral of the radius-1.8 kernel over size entries (2 * 28.8 * scale + 1, one
		/// per sixteenth of a destination pixel), normalised to end at 1.
		/// </summary>
		public static float[] CreateSmoothEnlargeKernelIntegralTab(int size)
		{
			return CreateIntegralTab(size, 1.8);
		}

		/// <summary>Running integral of the radius-1.9 select kernel (2 * 30.4 * scale + 1 entries).</summary>
		public static float[] CreateSelectKernelIntegralTab(int size)
		{
			return CreateIntegralTab(size, 1.9);
		}

		private static float[] CreateIntegralTab(int size, double radius)
		{
			float[] table = new float[size];
			int half = size >> 1;
			double sum = 0.0;
			for (int i = 0; i < size; i++)
			{
				double x = half == 0 ? 0.0 : Math.Abs(i - half) * radius / half;
				sum += Math.Exp(2.0 - radius / (radius + x) - radius / (radius - x));
				table[i] = (float)sum;
			}
			if (sum > 0.0)
			{
				for (int i = 0; i < size; i++)
				{
					table[i] = (float)(table[i] / sum);
				}
			}
			return table;
		}
	}
}
