using System;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.ContentAware.Optimizer;

/// <summary>
/// The approximate nearest-neighbour field of InpaintNew: for every pixel of Source the centre of
/// the most similar patch of Target that holds no masked pixel. Entries live in fieldBuffer, 12
/// bytes each.
/// </summary>
internal sealed partial class ImageOperationsNew
{
	private const int DistanceScale = 65535;

	private const int MaxPixelDistance = 3 * 255 * 255;

	private static double[] CreateSimilarityTable()
	{
		double[] basis = { 1.0, 0.99, 0.96, 0.83, 0.38, 0.11, 0.02, 0.005, 0.0006, 0.0001, 0.0 };
		double[] table = new double[DistanceScale + 1];
		for (int i = 0; i < table.Length; i++)
		{
			double t = 100.0 * i / table.Length;
			int j = (int)t;
			double vj = j < basis.Length ? basis[j] : 0.0;
			double vk = j + 1 < basis.Length ? basis[j + 1] : 0.0;
			table[i] = vj + (t - j) * (vk - vj);
		}
		return table;
	}

	private unsafe FieldEntry* Entry(int x, int y)
	{
		return (FieldEntry*)(fieldBuffer.Buffer + y * fieldStride) + x;
	}

	/// <summary>Starts the field from random positions.</summary>
	internal ImageOperationsNew Calculate()
	{
		for (int y = 0; y < Source.PixelHeight; y++)
		{
			for (int x = 0; x < Source.PixelWidth; x++)
			{
				Set(x, y, random.Next(Target.PixelWidth), random.Next(Target.PixelHeight));
			}
		}
		return this;
	}

	/// <summary>Starts the field from the field of the coarser level, scaled up by two.</summary>
	internal unsafe ImageOperationsNew Calculate(ImageOperationsNew coarser)
	{
		for (int y = 0; y < Source.PixelHeight; y++)
		{
			for (int x = 0; x < Source.PixelWidth; x++)
			{
				FieldPoint p = coarser.Entry(Math.Min(x / 2, coarser.Source.PixelWidth - 1), Math.Min(y / 2, coarser.Source.PixelHeight - 1))->Position;
				Set(x, y, Math.Min(p.X * 2 + (x & 1), Target.PixelWidth - 1), Math.Min(p.Y * 2 + (y & 1), Target.PixelHeight - 1));
			}
		}
		return this;
	}

	/// <summary>Improves the field by propagation and random search, alternating the scan direction.</summary>
	internal unsafe void Converge(int passes)
	{
		int width = Source.PixelWidth, height = Source.PixelHeight;
		for (int pass = 0; pass < passes; pass++)
		{
			bool forward = (pass & 1) == 0;
			int step = forward ? 1 : -1;
			for (int n = 0; n < height; n++)
			{
				int y = forward ? n : height - 1 - n;
				for (int m = 0; m < width; m++)
				{
					int x = forward ? m : width - 1 - m;
					if (Entry(x, y)->Distance == 0)
					{
						continue;
					}
					int px = x - step;
					if (px >= 0 && px < width)
					{
						FieldPoint p = Entry(px, y)->Position;
						Try(x, y, p.X + step, p.Y);
					}
					int py = y - step;
					if (py >= 0 && py < height)
					{
						FieldPoint p = Entry(x, py)->Position;
						Try(x, y, p.X, p.Y + step);
					}
					for (int w = Math.Max(Target.PixelWidth, Target.PixelHeight); w > 0; w /= 2)
					{
						FieldPoint c = Entry(x, y)->Position;
						Try(x, y, c.X + random.Next(2 * w + 1) - w, c.Y + random.Next(2 * w + 1) - w);
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the masked pixels of result from the patches of source the field points to,
	/// each weighted by its similarity. With upscaled, source and result are the next finer
	/// level, twice the size of the field.
	/// </summary>
	internal unsafe void Vote(MaskedImageNew source, MaskedImageNew result, bool upscaled)
	{
		int scale = upscaled ? 2 : 1;
		int width = Source.PixelWidth, height = Source.PixelHeight;
		double[,,] votes = new double[result.PixelWidth, result.PixelHeight, 4];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				for (int dy = -halfPatchAfter; dy <= halfPatchBefore; dy++)
				{
					for (int dx = -halfPatchAfter; dx <= halfPatchBefore; dx++)
					{
						int xn = x + dx, yn = y + dy;
						if (xn < 0 || yn < 0 || xn >= width || yn >= height)
						{
							continue;
						}
						FieldEntry* e = Entry(xn, yn);
						double weight = similarity[e->Distance];
						int xs = e->Position.X - dx, ys = e->Position.Y - dy;
						for (int uy = 0; uy < scale; uy++)
						{
							for (int ux = 0; ux < scale; ux++)
							{
								int sx = xs * scale + ux, sy = ys * scale + uy, tx = x * scale + ux, ty = y * scale + uy;
								if (sx < 0 || sy < 0 || sx >= source.PixelWidth || sy >= source.PixelHeight || source.GetMask(sx, sy)
									|| tx >= result.PixelWidth || ty >= result.PixelHeight)
								{
									continue;
								}
								PixelBgra32 p = source.GetPixel(sx, sy);
								votes[tx, ty, 0] += weight * p.B;
								votes[tx, ty, 1] += weight * p.G;
								votes[tx, ty, 2] += weight * p.R;
								votes[tx, ty, 3] += weight;
							}
						}
					}
				}
			}
		}
		for (int y = 0; y < result.PixelHeight; y++)
		{
			for (int x = 0; x < result.PixelWidth; x++)
			{
				if (x < source.PixelWidth && y < source.PixelHeight && !source.GetMask(x, y))
				{
					result.SetPixel(x, y, source.GetPixel(x, y));
					result.SetMask(x, y, false);
					continue;
				}
				double total = votes[x, y, 3];
				if (total > 0.0)
				{
					PixelBgra32 p = default;
					p.B = (byte)(votes[x, y, 0] / total + 0.5);
					p.G = (byte)(votes[x, y, 1] / total + 0.5);
					p.R = (byte)(votes[x, y, 2] / total + 0.5);
					result.SetPixel(x, y, p);
					result.SetMask(x, y, false);
				}
			}
		}
	}

	private unsafe void Set(int x, int y, int xp, int yp)
	{
		FieldEntry* e = Entry(x, y);
		e->Position = new FieldPoint(xp, yp);
		e->Distance = Distance(x, y, xp, yp);
	}

	private unsafe void Try(int x, int y, int xp, int yp)
	{
		if (xp < 0 || yp < 0 || xp >= Target.PixelWidth || yp >= Target.PixelHeight)
		{
			return;
		}
		int d = Distance(x, y, xp, yp);
		FieldEntry* e = Entry(x, y);
		if (d < e->Distance)
		{
			e->Position = new FieldPoint(xp, yp);
			e->Distance = d;
		}
	}

	/// <summary>
	/// Patch distance scaled to 0..DistanceScale. A patch pixel outside either image or masked
	/// in either image counts as the largest difference.
	/// </summary>
	private int Distance(int x, int y, int xp, int yp)
	{
		long sum = 0L, count = 0L;
		for (int dy = -halfPatchBefore; dy <= halfPatchAfter; dy++)
		{
			for (int dx = -halfPatchBefore; dx <= halfPatchAfter; dx++)
			{
				count++;
				int xs = x + dx, ys = y + dy, xt = xp + dx, yt = yp + dy;
				if (xs < 0 || ys < 0 || xs >= Source.PixelWidth || ys >= Source.PixelHeight || xt < 0 || yt < 0 || xt >= Target.PixelWidth || yt >= Target.PixelHeight
					|| Source.GetMask(xs, ys) || Target.GetMask(xt, yt))
				{
					sum += MaxPixelDistance;
					continue;
				}
				PixelBgra32 a = Source.GetPixel(xs, ys), b = Target.GetPixel(xt, yt);
				int db = a.B - b.B, dg = a.G - b.G, dr = a.R - b.R;
				sum += db * db + dg * dg + dr * dr;
			}
		}
		return (int)(DistanceScale * sum / (count * MaxPixelDistance));
	}
}
