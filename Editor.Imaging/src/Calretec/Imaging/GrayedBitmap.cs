/*
 * Shows a source bitmap as grayscale by weighting its red, green and blue channels with the
 * constructor's three factors. The output format follows the source depth: 128-bit sources give
 * Gray32Float, 64-bit sources give Gray16, and all others give Gray8. CopyPixelsCore reads the
 * requested rectangle from the base chain into a temporary buffer in the source format and writes
 * one gray sample per pixel into the caller's buffer at its stride. CopyCore carries the weights
 * into clones.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging
{
	public class GrayedBitmap : ChainedBitmap
	{
		private float _rw, _gw, _bw;
		private PixelFormat _pixelFormat;
		private CodePath _codePath;

		protected GrayedBitmap()
		{
		}

		public GrayedBitmap(BitmapSource source, double r, double g, double b) : base(source)
		{
			this._rw = (float)r;
			this._gw = (float)g;
			this._bw = (float)b;

			if (source.Format.BitsPerPixel == 128) this._pixelFormat = PixelFormats.Gray32Float;
			else if (source.Format.BitsPerPixel == 64) this._pixelFormat = PixelFormats.Gray16;
			else this._pixelFormat = PixelFormats.Gray8;
		}

		public CodePath CodePath { get => this._codePath; set => this._codePath = value; }

		public override PixelFormat Format => this._pixelFormat;

		protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
		{
			int y;
			int x;

			// The temporary buffer holds the source-format pixels for the requested rectangle
			// only.
			AlignedBuffer2D sourceBuffer = new AlignedBuffer2D(sourceRect.Width, sourceRect.Height, base.Format.BytesPerPixel(), 16, 1, 1);
			base.CopyPixelsCore(sourceRect, sourceBuffer.DangerousGetHandle(), sourceBuffer.ByteLength, sourceBuffer.Stride);
			if (base.Format.BitsPerPixel == 32)
			{
				// B, G, R, A bytes weighted into Gray8.
				for (y = 0; y < sourceRect.Height; ++y)
				{
					PixelBgra32* sourceRow = (PixelBgra32*)(sourceBuffer.DangerousGetHandle() + y * sourceBuffer.Stride);
					byte* scan = (byte*)(buffer + y * stride);
					// The added 0.5 rounds and the clamp stops sums above 255 from wrapping. For
					// example, weights 0.3/0.59/0.11 on R100 G50 B200 give 81.5 + 0.5 = 82, and
					// weights summing to 1.2 on white give 306.5, clamped to 255.
					for (x = 0; x < sourceRect.Width; ++x, ++sourceRow)
					{
						*scan++ = (byte)Math.Clamp(sourceRow->R * this._rw + sourceRow->G * this._gw + sourceRow->B * this._bw + 0.5f, 0f, 255f);
					}
				}
				return;
			}
			if (base.Format.BitsPerPixel == 64)
			{
				// R, G, B, A 16-bit channels weighted into Gray16.
				for (y = 0; y < sourceRect.Height; ++y)
				{
					PixelRgba64* sourceRow = (PixelRgba64*)(sourceBuffer.DangerousGetHandle() + y * sourceBuffer.Stride);
					ushort* scan = (ushort*)(buffer + y * stride);
					// Same rounding, clamped to the 16-bit range.
					for (x = 0; x < sourceRect.Width; ++x, ++sourceRow)
					{
						*scan++ = (ushort)Math.Clamp(sourceRow->R * this._rw + sourceRow->G * this._gw + sourceRow->B * this._bw + 0.5f, 0f, 65535f);
					}
				}
				return;
			}
			// Beyond these, only 128-bit float sources are weighted here.
			if (base.Format.BitsPerPixel != 128) return;

			// The zero fourth weight drops alpha from the dot product; float output is neither
			// rounded nor clamped.
			float4 weights = new float4(this._rw, this._gw, this._bw, 0.0f);
			for (y = 0; y < sourceRect.Height; ++y)
			{
				float4* sourceRow = (float4*)(sourceBuffer.DangerousGetHandle() + y * sourceBuffer.Stride);
				float* scan = (float*)(buffer + y * stride);
				for (x = 0; x < sourceRect.Width; ++x)
				{
					*scan++ = (*sourceRow++).Dot(weights);
				}
			}
		}

		public new GrayedBitmap Clone()
		{
			// The base clone copies through CopyCore, so the result is cast back to this type.
			return (GrayedBitmap)base.Clone();
		}

		public new GrayedBitmap CloneCurrentValue()
		{
			return (GrayedBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// Copies the weights, output format and code path so clones keep the same conversion.
		/// </summary>
		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

			GrayedBitmap b = (GrayedBitmap)sourceBitmap;
			this._pixelFormat = b._pixelFormat;
			this._codePath = b._codePath;
			this._rw = b._rw;
			this._gw = b._gw;
			this._bw = b._bw;
		}
	}
}
