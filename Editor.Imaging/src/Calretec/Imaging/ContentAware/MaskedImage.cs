/*
 * Holds an image and a per-pixel mask as [x, y] arrays and offers the copies and size changes an
 * inpainting pass needs. Clone copies both arrays, CopyWithoutMask keeps the pixels with an
 * all-false mask, and Resize scales the pixels bilinearly with an empty mask. Downsample halves
 * the image and carries the mask down by a masked-fraction rule.
 */
using Calretec.Imaging.Utils;

namespace Calretec.Imaging.ContentAware
{
	public class MaskedImage
	{
		public readonly int Height;

		public readonly Bgra8[,] Image;

		public readonly bool[,] Mask;

		public readonly int Width;

		public MaskedImage(Bgra8[,] image, bool[,] mask)
		{
			this.Image = image;
			this.Mask = mask;
			// Width comes from dimension 0, so every array here is indexed [x, y].
			this.Width = image.GetLength(0);
			this.Height = image.GetLength(1);
		}

		/// <summary>
		/// All weights are 1, so Downsample takes a plain unweighted mean over its window.
		/// </summary>
		private static int[] kernel = new int[]
		{
			1,
			1,
			1,
			1
		};

		internal bool HasMask()
		{
			for (int i = this.Width - 1; i > -1; i--)
			{
				for (int j = this.Height - 1; j > -1; j--)
				{
					if (this.Mask[i, j])
					{
						return true;
					}
				}
			}
			return false;
		}

		internal MaskedImage Clone()
		{
			Bgra8[,] image = new Bgra8[this.Width, this.Height];
			bool[,] mask = new bool[this.Width, this.Height];
			for (int i = this.Width - 1; i > -1; i--)
			{
				for (int j = this.Height - 1; j > -1; j--)
				{
					image[i, j] = this.Image[i, j];
					mask[i, j] = this.Mask[i, j];
				}
			}
			return new MaskedImage(image, mask);
		}

		internal MaskedImage CopyWithoutMask()
		{
			Bgra8[,] image = new Bgra8[this.Width, this.Height];
			for (int i = this.Height - 1; i > -1; i--)
			{
				for (int j = this.Width - 1; j > -1; j--)
				{
					image[j, i] = this.Image[j, i];
				}
			}
			return new MaskedImage(image, new bool[this.Width, this.Height]);
		}

		/// <summary>
		/// Each output pixel reads source offsets -2 to +1 around the even coordinate (2x, 2y) and
		/// skips those outside the image. Masked pixels only raise totalCount. The result is masked
		/// when no unmasked pixel was found or more than 75% were masked: 13 of 16 exceeds 12 but
		/// 12 of 16 does not. Otherwise it is the rounded mean of the unmasked pixels.
		/// </summary>
		internal MaskedImage Downsample()
		{
			int halfWidth = this.Width / 2;
			int halfHeight = this.Height / 2;
			Bgra8[,] image = new Bgra8[halfWidth, halfHeight];
			bool[,] mask = new bool[halfWidth, halfHeight];
			int y = 0;
			int destY = 0;
			while (y < this.Height - 1)
			{
				int x = 0;
				int destX = 0;
				// Stepping by 2 while x < Width - 1 yields exactly Width / 2 columns; width 5
				// visits 0 and 2.
				while (x < this.Width - 1)
				{
					long sumR = 0L;
					long sumG = 0L;
					long sumB = 0L;
					long sumA = 0L;
					long weightSum = 0L;
					long maskedCount = 0L;
					long totalCount = 0L;
					for (int j = 0; j < MaskedImage.kernel.Length; j++)
					{
						int sourceY = y + j - 2;
						if (sourceY >= 0 && sourceY < this.Height)
						{
							for (int k = 0; k < MaskedImage.kernel.Length; k++)
							{
								int sourceX = x + k - 2;
								if (sourceX >= 0 && sourceX < this.Width)
								{
									totalCount += 1L;
									if (this.Mask[sourceX, sourceY])
									{
										maskedCount += 1L;
									}
									else
									{
										int weight = MaskedImage.kernel[k] * MaskedImage.kernel[j];
										Bgra8 pixel = this.Image[sourceX, sourceY];
										sumR += weight * pixel.R;
										sumG += weight * pixel.G;
										sumB += weight * pixel.B;
										sumA += weight * pixel.A;
										weightSum += weight;
									}
								}
							}
						}
					}
					if (weightSum == 0L || maskedCount > (long)(0.75 * totalCount))
					{
						mask[destX, destY] = true;
					}
					else
					{
						double total = weightSum;
						Bgra8 average;
						average.R = (byte)(sumR / total + 0.5);
						average.G = (byte)(sumG / total + 0.5);
						average.B = (byte)(sumB / total + 0.5);
						average.A = (byte)(sumA / total + 0.5);
						image[destX, destY] = average;
					}
					x += 2;
					destX++;
				}
				y += 2;
				destY++;
			}
			return new MaskedImage(image, mask);
		}

		internal MaskedImage Resize(int width, int height)
		{
			return new MaskedImage(PixelArray.Bilinear.Resize(this.Image, width, height), new bool[width, height]);
		}
	}
}
