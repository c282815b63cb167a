using System;
using Calretec.Imaging.Utils;

namespace Calretec.Imaging.ContentAware.Optimizer;

/// <summary>
/// The approximate nearest-neighbour field of the content-aware fill: for every pixel of Source
/// the centre of the most similar patch of Target that holds no masked pixel.
/// </summary>
internal sealed partial class ImageOperations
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

	private int Before => (patchSize - 1) / 2;

	private int After => patchSize / 2;

	/// <summary>Starts the field from random positions.</summary>
	internal ImageOperations Calculate()
	{
		for (int y = 0; y < Source.Height; y++)
		{
			for (int x = 0; x < Source.Width; x++)
			{
				Set(x, y, random.Next(Target.Width), random.Next(Target.Height));
			}
		}
		return this;
	}

	/// <summary>Starts the field from the field of the coarser level, scaled up by two.</summary>
	internal ImageOperations Calculate(ImageOperations coarser)
	{
		for (int y = 0; y < Source.Height; y++)
		{
			for (int x = 0; x < Source.Width; x++)
			{
				FieldPoint p = coarser.field[Math.Min(x / 2, coarser.Source.Width - 1), Math.Min(y / 2, coarser.Source.Height - 1)].Position;
				Set(x, y, Math.Min(p.X * 2 + (x & 1), Target.Width - 1), Math.Min(p.Y * 2 + (y & 1), Target.Height - 1));
			}
		}
		return this;
	}

	/// <summary>Improves the field by propagation and random search, alternating the scan direction.</summary>
	internal void Converge(int passes)
	{
		for (int pass = 0; pass < passes; pass++)
		{
			bool forward = (pass & 1) == 0;
			int step = forward ? 1 : -1;
			for (int n = 0; n < Source.Height; n++)
			{
				int y = forward ? n : Source.Height - 1 - n;
				for (int m = 0; m < Source.Width; m++)
				{
					int x = forward ? m : Source.Width - 1 - m;
					if (field[x, y].Distance == 0)
					{
						continue;
					}
					int px = x - step;
					if (px >= 0 && px < Source.Width)
					{
						Try(x, y, field[px, y].Position.X + step, field[px, y].Position.Y);
					}
					int py = y - step;
					if (py >= 0 && py < Source.Height)
					{
						Try(x, y, field[x, py].Position.X, field[x, py].Position.Y + step);
					}
					for (int w = Math.Max(Target.Width, Target.Height); w > 0; w /= 2)
					{
						FieldPoint c = field[x, y].Position;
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
	internal void Vote(MaskedImage source, MaskedImage result, bool upscaled)
	{
		int scale = upscaled ? 2 : 1;
		double[,,] votes = new double[result.Width, result.Height, 5];
		for (int y = 0; y < Source.Height; y++)
		{
			for (int x = 0; x < Source.Width; x++)
			{
				for (int dy = -After; dy <= Before; dy++)
				{
					for (int dx = -After; dx <= Before; dx++)
					{
						int xn = x + dx, yn = y + dy;
						if (xn < 0 || yn < 0 || xn >= Source.Width || yn >= Source.Height)
						{
							continue;
						}
						FieldEntry e = field[xn, yn];
						double weight = similarity[e.Distance];
						int xs = e.Position.X - dx, ys = e.Position.Y - dy;
						for (int uy = 0; uy < scale; uy++)
						{
							for (int ux = 0; ux < scale; ux++)
							{
								int sx = xs * scale + ux, sy = ys * scale + uy, tx = x * scale + ux, ty = y * scale + uy;
								if (sx < 0 || sy < 0 || sx >= source.Width || sy >= source.Height || source.Mask[sx, sy]
									|| tx >= result.Width || ty >= result.Height)
								{
									continue;
								}
								Bgra8 p = source.Image[sx, sy];
								votes[tx, ty, 0] += weight * p.B;
								votes[tx, ty, 1] += weight * p.G;
								votes[tx, ty, 2] += weight * p.R;
								votes[tx, ty, 3] += weight * p.A;
								votes[tx, ty, 4] += weight;
							}
						}
					}
				}
			}
		}
		for (int y = 0; y < result.Height; y++)
		{
			for (int x = 0; x < result.Width; x++)
			{
				if (x < source.Width && y < source.Height && !source.Mask[x, y])
				{
					result.Image[x, y] = source.Image[x, y];
					result.Mask[x, y] = false;
					continue;
				}
				double total = votes[x, y, 4];
				if (total > 0.0)
				{
					Bgra8 p;
					p.B = (byte)(votes[x, y, 0] / total + 0.5);
					p.G = (byte)(votes[x, y, 1] / total + 0.5);
					p.R = (byte)(votes[x, y, 2] / total + 0.5);
					p.A = (byte)(votes[x, y, 3] / total + 0.5);
					result.Image[x, y] = p;
					result.Mask[x, y] = false;
				}
			}
		}
	}

	private void Set(int x, int y, int xp, int yp)
	{
		field[x, y].Position = new FieldPoint(xp, yp);
		field[x, y].Distance = Distance(x, y, xp, yp);
	}

	private void Try(int x, int y, int xp, int yp)
	{
		if (xp < 0 || yp < 0 || xp >= Target.Width || yp >= Target.Height)
		{
			return;
		}
		int d = Distance(x, y, xp, yp);
		if (d < field[x, y].Distance)
		{
			field[x, y].Position = new FieldPoint(xp, yp);
			field[x, y].Distance = d;
		}
	}

	/// <summary>
	/// Patch distance scaled to 0..DistanceScale. A patch pixel outside either image or masked
	/// in either image counts as the largest difference.
	/// </summary>
	private int Distance(int x, int y, int xp, int yp)
	{
		long sum = 0L, count = 0L;
		for (int dy = -Before; dy <= After; dy++)
		{
			for (int dx = -Before; dx <= After; dx++)
			{
				count++;
				int xs = x + dx, ys = y + dy, xt = xp + dx, yt = yp + dy;
				if (xs < 0 || ys < 0 || xs >= Source.Width || ys >= Source.Height || xt < 0 || yt < 0 || xt >= Target.Width || yt >= Target.Height
					|| Source.Mask[xs, ys] || Target.Mask[xt, yt])
				{
					sum += MaxPixelDistance;
					continue;
				}
				Bgra8 a = Source.Image[xs, ys], b = Target.Image[xt, yt];
				int db = a.B - b.B, dg = a.G - b.G, dr = a.R - b.R;
				sum += db * db + dg * dg + dr * dr;
			}
		}
		return (int)(DistanceScale * sum / (count * MaxPixelDistance));
	}
}
