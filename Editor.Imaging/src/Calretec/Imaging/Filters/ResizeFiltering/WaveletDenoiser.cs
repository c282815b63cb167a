/*
 * Reduces noise in place in source.Pixels by damping fine detail. SubtractLowPass turns a copy of
 * the pixels into a detail layer by subtracting a blur: a 2x2 box average at half size, enlarged
 * back by Upsample, which applies FilterRow's 5-10-1 weights across and then down. Each pixel
 * loses a share of its detail that grows as the detail's Norm1 falls below the threshold level,
 * while detail at or above that level stays untouched.
 */
using System;

using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.Filters.ResizeFiltering;

public static class WaveletDenoiser
{
	public static void Denoise(BitmapData source, float threshold)
	{
		if (threshold <= 0.0)
		{
			return;
		}
		// From here threshold holds the reciprocal, so strength = Norm1 × 5 / original threshold;
		// threshold 0.5 lets detail with Norm1 ≥ 0.1 pass unchanged.
		threshold = 1f / threshold;
		Float3[] detail = new Float3[source.Pixels.Length];
		Array.Copy(source.Pixels, detail, detail.Length);
		SubtractLowPass(detail, source.Width, source.Height);
		for (int y = 0; y < source.Height; y++)
		{
			for (int x = 0; x < source.Width; x++)
			{
				Float3 value = detail[y * source.Width + x];
				float strength = value.Norm1() * 5f * threshold;
				if (strength < 1.0)
				{
					float step0 = strength;
					// Three steps of s(2 − s) give factor = 1 − (1 − strength)^8, which rises
					// steeply from 0 towards 1.
					float step1 = step0 * (2f - step0);
					float step2 = step1 * (2f - step1);
					float factor = step2 * (2f - step2);
					// Small factors are lifted onto 0.1·scaled² + 0.1, which meets the original
					// curve at 0.2 and bottoms out at 0.1.
					if (factor < 0.2)
					{
						float scaled = factor * 5f;
						factor = (float)(0.100000001490116 * scaled * scaled + 0.100000001490116);
					}
					// keep = 1.1·factor − 0.1; strength 0.02 gives factor 0.149, lifted to 0.156,
					// so keep is 0.071 and about 93% of that detail is removed.
					float keep = (float)(1.10000002384186 * (factor - 1.0) + 1.0);
					source.Pixels[y * source.Width + x] -= value * (1f - keep);
				}
			}
		}
	}

	/// <summary>
	/// Doubles one row: each sample yields two outputs weighted 10/16 on itself, 5/16 on one
	/// neighbour and 1/16 on the other, and the ends reuse the edge sample as its missing
	/// neighbour; width must be at least 2.
	/// </summary>
	private static void FilterRow(Float3[][] rows, int width, int rowIndex, Float3[] output)
	{
		int column = 0;
		Float3 first = rows[rowIndex][column];
		Float3 second = rows[rowIndex][column + 1];
		int index = 0;
		output[index++] = Blend(first, first, second);
		output[index++] = Blend(second, first, first);
		for (int i = 1; i < width - 1; i++)
		{
			Float3 left = rows[rowIndex][column];
			Float3 center = rows[rowIndex][column + 1];
			Float3 right = rows[rowIndex][column + 2];
			output[index++] = Blend(left, center, right);
			output[index++] = Blend(right, center, left);
			column++;
		}
		Float3 beforeLast = rows[rowIndex][column];
		Float3 last = rows[rowIndex][column + 1];
		output[index++] = Blend(beforeLast, last, last);
		output[index] = Blend(last, last, beforeLast);
	}

	private static Float3[][] Upsample(Float3[][] rows, int width, int height)
	{
		Float3[][] result = new Float3[height * 2][];
		Float3[] previous = new Float3[2 * width];
		Float3[] current = new Float3[2 * width];
		Float3[] next = new Float3[2 * width];
		// Both starting windows hold row 0, so the top output rows use the edge row as their own
		// upper neighbour, as the last rows do through the clamp below.
		FilterRow(rows, width, 0, current);
		FilterRow(rows, width, 0, next);
		for (int row = 0; row < height; row++)
		{
			Float3[] upper = (result[2 * row] = new Float3[width * 2]);
			Float3[] lower = (result[2 * row + 1] = new Float3[width * 2]);
			Float3[] swap = previous;
			previous = current;
			current = next;
			next = swap;
			FilterRow(rows, width, ((row < height - 1) ? (row + 1) : row), next);
			for (int column = width * 2 - 1; column > -1; column--)
			{
				Float3 lo = previous[column];
				Float3 mid = current[column];
				Float3 hi = next[column];
				upper[column] = Blend(lo, mid, hi);
				lower[column] = Blend(hi, mid, lo);
			}
		}
		return result;
	}

	private static Float3 Blend(Float3 near, Float3 center, Float3 far)
	{
		return 0.0625f * (5f * near + 10f * center + far);
	}

	private static void SubtractLowPass(Float3[] pixels, int width, int height)
	{
		// Halves round up with padding: width 5 gives 3 and width 4 also gives 3.
		int halfWidth = width + 2 >> 1;
		int halfHeight = height + 2 >> 1;
		Float3[][] reduced = new Float3[halfHeight][];
		for (int row = halfHeight - 1; row > -1; row--)
		{
			reduced[row] = new Float3[halfWidth];
		}
		for (int y = height - 1; y > -1; y--)
		{
			for (int x = width - 1; x > -1; x--)
			{
				// Sums each 2x2 block; the later division by its pixel count turns the sum into a mean.
				reduced[y >> 1][x >> 1] += pixels[y * width + x];
			}
		}
		// Descending order matters: padding cells read their source cell while it still holds the
		// raw sum, before that cell is divided in place.
		for (int row = halfHeight - 1; row > -1; row--)
		{
			for (int column = halfWidth - 1; column > -1; column--)
			{
				// Cells past the image repeat the nearest filled cell.
				int sy = Math.Min(row, height - 1 >> 1);
				int sx = Math.Min(column, width - 1 >> 1);
				// With odd width 5, sx = 2 covers one column, so that cell divides by min(2, 1) =
				// 1 per row.
				reduced[row][column] = reduced[sy][sx] * (1f / (Math.Min(2, height - 2 * sy) * Math.Min(2, width - 2 * sx)));
			}
		}
		Float3[][] lowPass = Upsample(reduced, halfWidth, halfHeight);
		for (int y = height - 1; y > -1; y--)
		{
			for (int x = width - 1; x > -1; x--)
			{
				pixels[y * width + x] -= lowPass[y][x];
			}
		}
	}
}
