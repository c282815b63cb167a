/*
 * Keeps an image in a padded Bgra32 memory buffer whose alpha bytes serve as mask flags and whose
 * colour bytes hold the picture. Constructors copy a BitmapSource and clear or keep its alpha,
 * take flags from a separate mask bitmap, or allocate a blank buffer for Downscale and Resize.
 * Each constructor fills the padding with the border colour when padding is positive, and derived
 * images inherit padding and border colour.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Primitives;

namespace Calretec.Imaging.ContentAware
{
	public class MaskedImageNew : MemoryBitmap
	{
		private int padding;

		private uint borderColor;

		/// <summary>
		/// Allocates an image of the given size; the interior is left for the caller to fill.
		/// </summary>
		private MaskedImageNew(int width, int height, int o, uint borderObserver)
			: base(width, height, PixelFormats.Bgra32, 16, new Int32Size(1, 1), new Int32Size(o, o))
		{
			this.padding = o;
			this.borderColor = borderObserver;
			if (o <= 0)
			{
				return;
			}
			Int32Size size = this.Size;
			SSE.ImageSetBorder_Bgra32(this.Buffer, this.Stride, ref size, this.padding, borderObserver);
		}

		/// <summary>
		/// When clearMask is true the alpha bytes are cleared in Initialize(); otherwise the
		/// source alpha, and so its mask flags, is kept.
		/// </summary>
		public MaskedImageNew(BitmapSource image, int border, uint borderValue, bool clearMask = true)
			: base(image, new Int32Rect { X = 0, Y = 0, Width = image.PixelWidth, Height = image.PixelHeight }, 16, new Int32Size(1, 1), new Int32Size(border, border))
		{
			this.padding = border;
			this.borderColor = borderValue;
			if (clearMask)
			{
				this.Initialize();
			}
			if (border <= 0)
			{
				return;
			}
			this.ClearBorder(this.borderColor);
		}

		public MaskedImageNew(BitmapSource image, WriteableBitmap mask, int border, uint borderValue)
			: base(image, new Int32Rect { X = 0, Y = 0, Width = image.PixelWidth, Height = image.PixelHeight }, 16, new Int32Size(1, 1), new Int32Size(border, border))
		{
			this.padding = border;
			this.borderColor = borderValue;
			this.Initialize(mask);
			if (border <= 0)
			{
				return;
			}
			this.ClearBorder(this.borderColor);
		}

		private static int[] kernel = new int[]
		{
			1,
			1,
			1,
			1
		};

		/// <summary>
		/// Stores the colour too, so later Copy, Downscale and Resize results get the same border.
		/// </summary>
		public void ClearBorder(uint borderValue)
		{
			this.borderColor = borderValue;
			Int32Size size = this.Size;
			SSE.ImageSetBorder_Bgra32(this.Buffer, this.Stride, ref size, this.padding, borderValue);
		}

		/// <summary>
		/// Precondition: the mask holds one byte per pixel and covers this image's width and
		/// height. Bytes above 127 overwrite the whole pixel with a fixed value whose alpha byte is
		/// full, discarding its colour; other pixels keep their colour with alpha cleared.
		/// </summary>
		private unsafe void Initialize(WriteableBitmap mask)
		{
			for (int i = 0; i < base.PixelHeight; i++)
			{
				uint* ptr = (uint*)(this.Buffer + i * this.Stride);
				byte* maskPtr = (byte*)(mask.BackBuffer + i * mask.BackBufferStride);
				for (int j = 0; j < base.PixelWidth; j++)
				{
					if (*(maskPtr++) > 127)
					{
						*(ptr++) = 4278255360u;
						continue;
					}
					*(ptr++) &= 16777215u;
				}
			}
		}

		private unsafe void Initialize()
		{
			for (int i = 0; i < base.PixelHeight; i++)
			{
				uint* ptr = (uint*)(this.Buffer + i * this.Stride);
				for (int j = 0; j < base.PixelWidth; j++)
				{
					*(ptr++) &= 16777215u;
				}
			}
		}

		/// <summary>
		/// Flags every pixel as masked by setting all alpha bits, leaving colour untouched.
		/// </summary>
		public unsafe void SetMask()
		{
			for (int i = 0; i < base.PixelHeight; i++)
			{
				uint* ptr = (uint*)(this.Buffer + i * this.Stride);
				for (int j = 0; j < base.PixelWidth; j++)
				{
					*(ptr++) |= 4278190080u;
				}
			}
		}

		/// <summary>
		/// Pixels whose alpha exceeds threshold get the same fixed value Initialize(mask) writes;
		/// the rest have alpha cleared.
		/// </summary>
		private unsafe void SetMask(int threshold)
		{
			for (int i = 0; i < base.PixelHeight; i++)
			{
				uint* ptr = (uint*)(this.Buffer + i * this.Stride);
				for (int j = 0; j < base.PixelWidth; j++)
				{
					if ((long)((ulong)((*ptr & 4278190080u) >> 24)) > threshold)
					{
						*(ptr++) = 4278255360u;
						continue;
					}
					*(ptr++) &= 16777215u;
				}
			}
		}

		/// <summary>
		/// Returns at the first alpha above 127; an empty image or one with all alphas cleared
		/// gives false.
		/// </summary>
		public unsafe bool IsMasked()
		{
			for (int i = 0; i < base.PixelHeight; i++)
			{
				byte* ptr = (byte*)(this.Buffer + i * this.Stride);
				for (int j = 0; j < base.PixelWidth; j++)
				{
					if (ptr[3] > 127)
					{
						return true;
					}
					ptr += 4;
				}
			}
			return false;
		}

		public Int32Rect Rect
		{
			get
			{
				return new Int32Rect(0, 0, base.PixelWidth, base.PixelHeight);
			}
		}

		public Int32Size Size
		{
			get
			{
				return new Int32Size(base.PixelWidth, base.PixelHeight);
			}
		}

		public int Padding
		{
			get
			{
				return this.padding;
			}
		}

		/// <summary>
		/// Alpha of 127 or more counts as masked. There is no bounds check, so x and y must lie
		/// inside the image.
		/// </summary>
		public unsafe bool GetMask(int x, int y)
		{
			return *(byte*)(this.Buffer + y * this.Stride + (x << 2) + 3) >= 127;
		}

		public unsafe void SetMask(int x, int y, bool value)
		{
			*(sbyte*)(this.Buffer + y * this.Stride + (x << 2) + 3) = (sbyte)(value ? -1 : 0);
		}

		public unsafe PixelBgra32 GetPixel(int x, int y)
		{
			// Alpha is forced to 255 in the returned copy, so callers get an opaque colour
			// whatever the mask flag.
			PixelBgra32 result = ((PixelBgra32*)(this.Buffer + y * this.Stride))[x];
			result.A = 255;
			return result;
		}

		/// <summary>
		/// Writes only blue, green and red, so the mask flag is kept.
		/// </summary>
		public unsafe void SetPixel(int x, int y, PixelBgra32 value)
		{
			byte* ptr = (byte*)(this.Buffer + y * this.Stride + (x << 2));
			*ptr = value.B;
			ptr[1] = value.G;
			ptr[2] = value.R;
		}

		/// <summary>
		/// Copy keeps the mask flags; CopyUnmasked clears them.
		/// </summary>
		internal MaskedImageNew Copy()
		{
			return new MaskedImageNew(this, this.padding, this.borderColor, false);
		}

		internal MaskedImageNew CopyUnmasked()
		{
			return new MaskedImageNew(this, this.padding, this.borderColor, true);
		}

		/// <summary>
		/// Integer halving drops an odd last row or column: 101x51 gives 50x25.
		/// </summary>
		internal MaskedImageNew Downscale()
		{
			MaskedImageNew result = new MaskedImageNew(base.PixelWidth / 2, base.PixelHeight / 2, this.padding, this.borderColor);
			Int32Size size = this.Size;
			Int32Size resultSize = result.Size;
			SSE.ImageDownscaleMasked4x4_Bgra32(this.Buffer, this.Stride, ref size, result.Buffer, result.Stride, ref resultSize);
			return result;
		}

		internal MaskedImageNew Resize(int destWidth, int destHeight)
		{
			MaskedImageNew result = new MaskedImageNew(destWidth, destHeight, this.padding, this.borderColor);
			Int32Size size = this.Size;
			Int32Size resultSize = result.Size;
			SSE.ImageResize_Bgra32(this.Buffer, this.Stride, ref size, result.Buffer, result.Stride, ref resultSize);
			return result;
		}
	}
}
