/*
 * Writes mask-style source data from a raw buffer into a destination bitmap at a given position.
 * Each entry point first validates the placement with PaintHelper.CheckOutOfRange and, if that
 * fails, clips it with PaintHelper.FixOutOfRange, giving up when nothing is left. The
 * BufferedBitmap overload combines source and destination bytes through a 256 by 256 blend table.
 * The WriteableBitmap overloads threshold the source at 128 and handle Lock, AddDirtyRect and
 * Unlock around their writes.
 */
using Calretec.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Helpers;

public static class MaskHelper
{
	/// <summary>
	/// Combines the clipped source area into bitmap.Buffer. It returns the destination rectangle it
	/// touched, or Int32Rect.Empty when clipping leaves nothing. This overload neither locks nor
	/// marks a dirty region.
	/// </summary>
	public static unsafe Int32Rect Paint(BufferedBitmap bitmap, Color color, Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, bool subtract)
	{
		// CheckOutOfRange returns true when the placement already fits, so only a misfit reaches
		// FixOutOfRange, which clips sourceRect and the destination coordinates in place.
		if (!PaintHelper.CheckOutOfRange(bitmap.PixelWidth, bitmap.PixelHeight, sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY))
		{
			if (!PaintHelper.FixOutOfRange(bitmap.PixelWidth, bitmap.PixelHeight, ref sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, ref destinationX, ref destinationY))
			{
				return Int32Rect.Empty;
			}
		}
		int bytesPerPixel = bitmap.Format.BytesPerPixel();
		int bufferStride = bitmap.BufferStride();
		int i;
		int y;
		// Subtract reads the Multiply table and the other branch reads the Screen table. Both walk
		// sourceRect.Width bytes per row, one byte per pixel step, with each row start taken from
		// that buffer's own stride.
		if (subtract)
		{
			byte[] lut = BlendHelper.GetLut(BlendMode.Multiply);
			for (i = 0; i < sourceRect.Height; i++)
			{
				byte* destination = (byte*)IntPtr.Add(bitmap.Buffer, destinationX * bytesPerPixel + (destinationY + i) * bufferStride);
				byte* source = (byte*)IntPtr.Add(sourceBuffer, sourceRect.X * bytesPerPixel + (sourceRect.Y + i) * sourceBufferStride);
				// The lookup puts the destination byte in the low byte of the index and the source
				// byte in the high byte. For example, destination 200 with source 10 reads entry
				// 200 + 10 * 256 = 2760, and that entry overwrites the destination byte.
				for (y = 0; y < sourceRect.Width; y++)
				{
					*destination = lut[*destination + (*source << 8)];
					destination++;
					source++;
				}
			}
		}
		else
		{
			byte[] lut = BlendHelper.GetLut(BlendMode.Screen);
			for (y = 0; y < sourceRect.Height; y++)
			{
				byte* destination = (byte*)IntPtr.Add(bitmap.Buffer, destinationX * bytesPerPixel + (destinationY + y) * bufferStride);
				byte* source = (byte*)IntPtr.Add(sourceBuffer, sourceRect.X * bytesPerPixel + (sourceRect.Y + y) * sourceBufferStride);
				for (i = 0; i < sourceRect.Width; i++)
				{
					*destination = lut[*destination + (*source << 8)];
					destination++;
					source++;
				}
			}
		}
		return new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
	}

	/// <summary>
	/// Starts unlocked and asks for unlock, so the bitmap is locked only if some pixel changes and
	/// is unlocked again before returning.
	/// </summary>
	public static int Paint(WriteableBitmap bitmap, Color color, Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
	{
		bool isLocked = false;
		return MaskHelper.Paint(bitmap, color, sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY, ref isLocked, unlock: true);
	}

	/// <summary>
	/// Paints the red component of a color wherever the source mask is at least half set.
	/// </summary>
	/// <param name="bitmap">Destination image; locked on the first change if not locked yet.</param>
	/// <param name="color">Paint color.</param>
	/// <param name="sourceRect">Source area.</param>
	/// <param name="sourceBuffer">Source buffer.</param>
	/// <param name="sourceBufferSize">Size of the source buffer, in bytes.</param>
	/// <param name="sourceBufferStride">Actual row length of the source buffer, in bytes.</param>
	/// <param name="destinationX">Destination horizontal coordinate.</param>
	/// <param name="destinationY">Destination vertical coordinate.</param>
	/// <returns>Number of changed pixels.</returns>
	public static unsafe int Paint(WriteableBitmap bitmap, Color color, Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, ref bool isLocked, bool unlock)
	{
		if (!PaintHelper.CheckOutOfRange(bitmap.PixelWidth, bitmap.PixelHeight, sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY) &&
			!PaintHelper.FixOutOfRange(bitmap.PixelWidth, bitmap.PixelHeight, ref sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, ref destinationX, ref destinationY))
		{
			return 0;
		}
		byte r = color.R;
		int bytesPerPixel = bitmap.Format.BytesPerPixel();
		int bufferStride = bitmap.BufferStride();
		int changedCount = 0;
		for (int i = 0; i < sourceRect.Height; i++)
		{
			byte* destination = (byte*)IntPtr.Add(bitmap.BackBuffer, destinationX * bytesPerPixel + (destinationY + i) * bufferStride);
			byte* source = (byte*)IntPtr.Add(sourceBuffer, sourceRect.X * bytesPerPixel + (sourceRect.Y + i) * sourceBufferStride);
			// While the bitmap is unlocked, each qualifying pixel checks the flag and locks on the
			// first real change, so a call that changes nothing never locks. Once locked, later
			// rows take the loop below without that check.
			if (!isLocked)
			{
				for (int j = 0; j < sourceRect.Width; j++)
				{
					// A source byte of exactly 128 counts as set. With r 255, source bytes 200,
					// 50, 128 and destination bytes 0, 0, 255, only the first pixel changes: the
					// second is below 128 and the third already equals r.
					if (*source >= 128 && *destination != r)
					{
						if (!isLocked)
						{
							bitmap.Lock();
							isLocked = true;
						}
						*destination = r;
						changedCount++;
					}
					destination++;
					source++;
				}
				continue;
			}
			for (int k = 0; k < sourceRect.Width; k++)
			{
				if (*source >= 128 && *destination != r)
				{
					*destination = r;
					changedCount++;
				}
				destination++;
				source++;
			}
		}
		// A nonzero count means a lock was taken, so AddDirtyRect runs while locked. The rectangle
		// covers the whole clipped area, not just the changed pixels.
		if (changedCount != 0)
		{
			bitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
		}
		// With unlock false the lock is kept and isLocked stays true, so a caller can batch
		// several calls and unlock once.
		if (isLocked && unlock)
		{
			bitmap.Unlock();
		}
		return changedCount;
	}

	/// <summary>
	/// BlendMode.Source hands the whole clipped area to WriteableBitmap.WritePixels. Every other
	/// mode copies only the bytes whose source value is at least 128 and leaves the remaining
	/// destination bytes as they were.
	/// </summary>
	public static unsafe void WritePixels(WriteableBitmap bitmap, Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY, BlendMode mode)
	{
		if (!PaintHelper.CheckOutOfRange(bitmap.PixelWidth, bitmap.PixelHeight, sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY) &&
			!PaintHelper.FixOutOfRange(bitmap.PixelWidth, bitmap.PixelHeight, ref sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, ref destinationX, ref destinationY))
		{
			return;
		}
		switch (mode)
		{
			case BlendMode.Source:
				bitmap.WritePixels(sourceRect, sourceBuffer, sourceBufferSize, sourceBufferStride, destinationX, destinationY);
				return;
			default:
				{
					bitmap.Lock();
					int bytesPerPixel = bitmap.Format.BytesPerPixel();
					int bufferStride = bitmap.BufferStride();
					for (int j = 0; j < sourceRect.Height; j++)
					{
						byte* destination = (byte*)IntPtr.Add(bitmap.BackBuffer, destinationX * bytesPerPixel + (destinationY + j) * bufferStride);
						byte* source = (byte*)IntPtr.Add(sourceBuffer, sourceRect.X * bytesPerPixel + (sourceRect.Y + j) * sourceBufferStride);
						for (int k = 0; k < sourceRect.Width; k++)
						{
							// The threshold is tested byte by byte, so within a multi-byte pixel
							// some channels can be copied while others keep their old value.
							for (int i = 0; i < bytesPerPixel; i++)
							{
								if (*source >= 128)
								{
									*destination = *source;
								}
								destination++;
								source++;
							}
						}
					}
					bitmap.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));
					bitmap.Unlock();
					break;
				}
		}
	}
}
