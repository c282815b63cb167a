using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging
{
	/// <summary>
	/// A bitmap that wraps another existing BitmapSource and can
	/// overlay a watermark on top of it.
	/// </summary>
	public class OverlayBitmap : ChainedBitmap
	{
		private BitmapSource stamp;
		private Int32 destinationX;
		private Int32 destinationY;
		private Color color;

		protected OverlayBitmap()
		{
		}

		/// <summary>
		/// The watermark is treated as per-pixel coverage that blends the source towards the given
		/// colour at the offset (destinationX, destinationY).
		/// </summary>
		public OverlayBitmap(BitmapSource source, BitmapSource watermark, Int32 destinationX, Int32 destinationY, Color color)
			: base(source)
		{
			// The blend reads the stamp's buffer, so any other bitmap source is copied into one.
			this.stamp = watermark as BufferedBitmap ?? new BufferedBitmap(watermark);
			this.destinationX = destinationX;
			this.destinationY = destinationY;
			this.color = color;
		}

		protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, Int32 bufferSize, Int32 stride)
		{
			// The source pixels are copied first, then the stamp is blended over the requested
			// area only.
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

			Int32Rect destinationRect = new Int32Rect(destinationX, destinationY, stamp.PixelWidth, stamp.PixelHeight);
			Int32Rect copyRect = Int32RectExtensions.Intersect(destinationRect, sourceRect);

			if (copyRect.IsEmpty)
			{
				return;
			}

			// x1,y1 locate the overlap in the output buffer; x2,y2 locate it in the stamp.
			Int32 x1 = copyRect.X - sourceRect.X;
			Int32 y1 = copyRect.Y - sourceRect.Y;
			Int32 x2 = (copyRect.X - destinationRect.X);
			Int32 y2 = (copyRect.Y - destinationRect.Y);

			Int32 bytesPerPixel = Format.BytesPerPixel();
			// Gray level times ScA/255 is the blend weight, e.g. level 255 with alpha 1 blends
			// fully to the colour.
			Single divideByAlpha = color.ScA / 255.0f;
			float4 value = new float4((Single)color.ScR, (Single)color.ScG, (Single)color.ScB, 1);

			// Only Gray8 stamps are applied; other formats leave the source unchanged.
			if (stamp.Format == PixelFormats.Gray8)
			{
				Byte* stampBuffer = (Byte*)(((BufferedBitmap)(object)stamp).Buffer);
				Int32 stampStride = ((BufferedBitmap)(object)stamp).Stride;

				for (Int32 i = 0; i < copyRect.Height; ++i)
				{
					Byte* linePtr = stampBuffer + ((i + y2) * stampStride + x2);
					// Assumes 16 bytes per output pixel (one float4), whatever BytesPerPixel
					// returned.
					float4* line = (float4*)(buffer + ((i + y1) * stride) + (x1 * 16));
					for (Int32 k = 0; k < copyRect.Width; ++k)
					{
						*line = (*line).Lerp(value, *linePtr++ * divideByAlpha);
						line++;
					}
				}
			}
		}

		/// <summary>
		/// Copies the stamp, its offset and colour, so a clone renders the same result as its
		/// source.
		/// </summary>
		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

			OverlayBitmap value = (OverlayBitmap)sourceBitmap;
			stamp = value.stamp;
			destinationX = value.destinationX;
			destinationY = value.destinationY;
			color = value.color;
		}
	}
}
