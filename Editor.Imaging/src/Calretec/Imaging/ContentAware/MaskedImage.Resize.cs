/*
 * Resizes a content-aware fill image, held as a Bgra8[x, y] array, by bilinear interpolation into
 * a new array. Each output pixel centre is mapped back into the source. The four surrounding
 * pixels are blended per channel by Lerp and rounded to bytes.
 */
using System;
using Calretec.Imaging.Utils;

namespace Calretec.Imaging.ContentAware
{
	/// <summary>
	/// Resampling of the managed pixel arrays of the content-aware fill (called by MaskedImage.Resize).
	/// </summary>
	internal static class PixelArray
	{
		internal static class Bilinear
		{
			/// <summary>Bilinear resize of an [x, y] pixel array to width x height.</summary>
			internal static Bgra8[,] Resize(Bgra8[,] image, int width, int height)
			{
				int srcWidth = image.GetLength(0);
				int srcHeight = image.GetLength(1);
				Bgra8[,] result = new Bgra8[width, height];
				double scaleX = (double)srcWidth / width;
				double scaleY = (double)srcHeight / height;
				for (int y = 0; y < height; y++)
				{
					// Centre-aligned mapping; a negative position, which arises when enlarging, is
					// clamped to 0 so the first row repeats. Example: halving 4 rows to 2, y = 1
					// maps to 1.5*2 - 0.5 = 2.5, blending rows 2 and 3 equally.
					double fy = Math.Max(0.0, (y + 0.5) * scaleY - 0.5);
					int y0 = Math.Min((int)fy, srcHeight - 1);
					int y1 = Math.Min(y0 + 1, srcHeight - 1);
					double ty = fy - y0;
					for (int x = 0; x < width; x++)
					{
						double fx = Math.Max(0.0, (x + 0.5) * scaleX - 0.5);
						int x0 = Math.Min((int)fx, srcWidth - 1);
						int x1 = Math.Min(x0 + 1, srcWidth - 1);
						double tx = fx - x0;
						Bgra8 a = image[x0, y0], b = image[x1, y0], c = image[x0, y1], d = image[x1, y1];
						Bgra8 p;
						p.B = Lerp(a.B, b.B, c.B, d.B, tx, ty);
						p.G = Lerp(a.G, b.G, c.G, d.G, tx, ty);
						p.R = Lerp(a.R, b.R, c.R, d.R, tx, ty);
						p.A = Lerp(a.A, b.A, c.A, d.A, tx, ty);
						result[x, y] = p;
					}
				}
				return result;
			}

			private static byte Lerp(byte a, byte b, byte c, byte d, double tx, double ty)
			{
				double top = a + (b - a) * tx;
				double bottom = c + (d - c) * tx;
				// Adding 0.5 before the byte cast rounds to the nearest value, and inputs of
				// 0..255 keep the result in range.
				return (byte)(top + (bottom - top) * ty + 0.5);
			}
		}
	}
}
