using Calretec.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Helpers;

public static class PaintHelper
{
	/// <summary>
	/// True only when the whole source rectangle fits at the destination position and the buffer
	/// pointer and stride are usable. sourceBufferSize is not checked.
	/// </summary>
	public static bool CheckOutOfRange(int destinationPixelWidth, int destinationPixelHeight, Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
	{
		return sourceRect.X >= 0 && sourceRect.Y >= 0 && sourceRect.Width >= 0 && sourceRect.Width <= destinationPixelWidth && sourceRect.Height >= 0 && sourceRect.Height <= destinationPixelHeight && destinationX >= 0 && destinationX <= destinationPixelWidth - sourceRect.Width && destinationY >= 0 && destinationY <= destinationPixelHeight - sourceRect.Height && sourceBuffer != IntPtr.Zero && sourceBufferStride >= 1;
	}

	/// <summary>
	/// Clips a placement that runs off the destination by trimming the source rectangle, shifting
	/// it when the destination start is negative. Returns false when nothing remains.
	/// </summary>
	public static bool FixOutOfRange(int destinationPixelWidth, int destinationPixelHeight, ref Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, ref int destinationX, ref int destinationY)
	{
		Int32Rect result = sourceRect;
		if (destinationX < 0)
		{
			result.X += -destinationX;
			result.Width -= -destinationX;
			destinationX = 0;
		}
		if (destinationY < 0)
		{
			result.Y += -destinationY;
			result.Height -= -destinationY;
			destinationY = 0;
		}
		// The right and bottom limits are measured from the destination position alone, so only
		// the destination overflow is trimmed.
		int num = destinationX + result.Width;
		int num2 = destinationY + result.Height;
		if (num > destinationPixelWidth)
		{
			result.Width -= num - destinationPixelWidth;
		}
		if (num2 > destinationPixelHeight)
		{
			result.Height -= num2 - destinationPixelHeight;
		}
		sourceRect = result;
		if (sourceRect.Width > 0)
		{
			return sourceRect.Height > 0;
		}
		return false;
	}

	/// <summary>
	/// Stamps the brush footprint from the source onto the destination. The brush image holds one
	/// float coverage value per pixel, and the destination is addressed as 8-bit single-channel.
	/// </summary>
	public static unsafe Int32Rect CloneStamp(TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> srcBitmap, TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> flowBitmap, WriteableBitmap dstBitmap, IppImage brushBitmap, Int32Point sourcePosition, Int32Point destinationPosition, double opacity, double flow, byte[] blendLut, ref bool isLocked, bool unlock)
	{
		int num = brushBitmap.Width;
		int num2 = brushBitmap.Height;
		Int32Rect int32Rect = new Int32Rect(sourcePosition.X, sourcePosition.Y, num, num2);
		Int32Rect int32Rect2 = new Int32Rect(destinationPosition.X, destinationPosition.Y, num, num2);
		Int32Rect rect = new Int32Rect(0, 0, num, num2);
		// Cuts from each side the larger overhang of the source and destination rectangles, so
		// both keep the same size and stay aligned with the brush.
		int num3 = Math.Max(Math.Max(0 - int32Rect.X, 0 - int32Rect2.X), 0);
		int num4 = Math.Max(Math.Max(0 - int32Rect.Y, 0 - int32Rect2.Y), 0);
		// The far-side limits use the source bitmap's size for the destination as well, so both
		// images must share its dimensions.
		int num5 = Math.Max(Math.Max(int32Rect.X, int32Rect2.X) + num - srcBitmap.PixelWidth, 0);
		int num6 = Math.Max(Math.Max(int32Rect.Y, int32Rect2.Y) + num2 - srcBitmap.PixelHeight, 0);
		// Returns Int32Rect.Empty when the trimming removes the whole width or height.
		if (num3 + num5 >= num || num4 + num6 >= num2)
		{
			return Int32Rect.Empty;
		}
		Int32Rect rect2 = int32Rect.Inflate(-num3, -num4, -num5, -num6);
		Int32Rect int32Rect3 = int32Rect2.Inflate(-num3, -num4, -num5, -num6);
		Int32Rect inflatedRect = rect.Inflate(-num3, -num4, -num5, -num6);
		int bytesPerPixel = dstBitmap.Format.BytesPerPixel();
		int channelCount = dstBitmap.Format.ChannelCount();
		int num7 = inflatedRect.X * brushBitmap.BytesPerPixel + inflatedRect.Y * brushBitmap.Stride;
		int num8 = int32Rect3.X * bytesPerPixel + int32Rect3.Y * dstBitmap.BackBufferStride;
		if (!isLocked)
		{
			dstBitmap.Lock();
			isLocked = true;
		}
		IppImage srcImage = new IppImage(srcBitmap, rect2);
		IppImage srcImage2 = new IppImage(inflatedRect.Width, inflatedRect.Height, brushBitmap.Format, IntPtr.Add(brushBitmap.Buffer, num7), brushBitmap.Stride, new Int32Thickness());
		IppImage dstImage = new IppImage(int32Rect3.Width, int32Rect3.Height, IppFormat.ippFormat_8u_C1, IntPtr.Add(dstBitmap.BackBuffer, num8), dstBitmap.BackBufferStride, new Int32Thickness());
		float val = (float)opacity;
		float num9 = 1f - val;
		float num10 = (float)flow;
		// Three paths: full flow and opacity blend through the table, weighted by coverage; full
		// flow with partial opacity mixes source and base, then blends by coverage; partial flow
		// builds up per-pixel strength in flowBitmap.
		if (DoubleExtensions.IsClose(flow, 1.0))
		{
			if (DoubleExtensions.IsClose(opacity, 1.0))
			{
				for (int i = 0; i < inflatedRect.Height; i++)
				{
					byte* buffer = (byte*)srcImage.GetBuffer(0, i);
					float* buffer2 = (float*)srcImage2.GetBuffer(0, i);
					byte* buffer3 = (byte*)dstImage.GetBuffer(0, i);
					for (int j = 0; j < inflatedRect.Width; j++)
					{
						float val2 = *buffer2;
						for (int k = 0; k < channelCount; k++)
						{
							// Coverage runs from 0 to 1: 0 keeps the destination, 1 takes the
							// table blend of destination and source.
							float num11 = MathHelper.Lerp(*buffer3, blendLut[*buffer3 + (*buffer << 8)], val2);
							*buffer3 = (byte)(num11 + 0.5);
							buffer++;
							buffer3++;
						}
						buffer2++;
					}
				}
			}
			else
			{
				// The base image is read at destination coordinates, so each stroke is blended
				// against the unpainted base and not against paint already laid down.
				IppImage ippImage = new IppImage(srcBitmap, int32Rect3);
				for (int l = 0; l < inflatedRect.Height; l++)
				{
					byte* buffer4 = (byte*)ippImage.GetBuffer(0, l);
					byte* buffer5 = (byte*)srcImage.GetBuffer(0, l);
					float* buffer6 = (float*)srcImage2.GetBuffer(0, l);
					byte* buffer7 = (byte*)dstImage.GetBuffer(0, l);
					for (int m = 0; m < inflatedRect.Width; m++)
					{
						float num12 = *buffer6;
						float num13 = 1f - num12;
						for (int n = 0; n < channelCount; n++)
						{
							*buffer7 = (byte)(((double)*buffer5 * val + (double)*buffer4 * num9) * num12 + (double)*buffer7 * num13 + 0.5);
							buffer7++;
							buffer4++;
							buffer5++;
						}
						buffer6++;
					}
				}
				ippImage.Dispose();
			}
		}
		else
		{
			IppImage ippImage2 = new IppImage(srcBitmap, int32Rect3);
			IppImage ippImage3 = new IppImage(flowBitmap, int32Rect3);
			for (int num14 = 0; num14 < inflatedRect.Height; num14++)
			{
				byte* buffer8 = (byte*)ippImage2.GetBuffer(0, num14);
				byte* buffer9 = (byte*)srcImage.GetBuffer(0, num14);
				byte* buffer10 = (byte*)dstImage.GetBuffer(0, num14);
				float* buffer11 = (float*)srcImage2.GetBuffer(0, num14);
				float* buffer12 = (float*)ippImage3.GetBuffer(0, num14);
				for (int num15 = 0; num15 < inflatedRect.Width; num15++)
				{
					float num16 = *buffer12;
					float num17 = *buffer11;
					// Each dab moves the stored strength toward (old*(1-flow) + opacity*flow) by
					// the coverage. With flow 0.5, opacity 1 and full coverage, 0 becomes 0.5,
					// then 0.75.
					float val3 = MathHelper.Lerp(num16, (float)(num16 * (1.0 - num10) + (double)val * num10), num17);
					*buffer12 = val3;
					for (int num18 = 0; num18 < channelCount; num18++)
					{
						float num19 = (float)(*buffer8 * (1.0 - val3) + (double)*buffer9 * val3);
						*buffer10 = (byte)(num19 + 0.5);
						buffer9++;
						buffer8++;
						buffer10++;
					}
					buffer11++;
					buffer12++;
				}
			}
			ippImage2.Dispose();
			flowBitmap.WritePixels(ippImage3.Bounds, ippImage3.Buffer, ippImage3.BufferSize, ippImage3.Stride, int32Rect3.X, int32Rect3.Y);
			ippImage3.Dispose();
		}
		dstImage.Dispose();
		srcImage2.Dispose();
		srcImage.Dispose();
		dstBitmap.AddDirtyRect(int32Rect3);
		if (unlock)
		{
			dstBitmap.Unlock();
		}
		return int32Rect3;
	}

	/// <summary>
	/// Clips to the source, destination and brush and then paints tile by tile; tiles that are not
	/// loaded are skipped and their area is left unchanged.
	/// </summary>
	public static unsafe Int32Rect CloneStamp(TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> source, WriteableBitmap current, IppMemoryBitmap brush, Int32Point destinationPosition, Int32Point sourcePosition, Int32Point brushPosition, int width, int height, ref bool isLocked, bool dontUnlock)
	{
		WriteableBitmap dstBitmap = current;
		// One negative start shifts all three origins by the same amount so their pixels remain
		// aligned.
		int num = Math.Min(sourcePosition.X, Math.Min(destinationPosition.X, brushPosition.X));
		if (num < 0)
		{
			sourcePosition.X += -num;
			destinationPosition.X += -num;
			brushPosition.X += -num;
			width -= -num;
		}
		int num2 = Math.Min(sourcePosition.Y, Math.Min(destinationPosition.Y, brushPosition.Y));
		if (num2 < 0)
		{
			sourcePosition.Y += -num2;
			destinationPosition.Y += -num2;
			brushPosition.Y += -num2;
			height -= -num2;
		}
		// Source and destination are measured against the destination bitmap's size, and the brush
		// against its own.
		int num3 = Math.Max(Math.Max(0, sourcePosition.X + width - current.PixelWidth), Math.Max(Math.Max(0, destinationPosition.X + width - current.PixelWidth), Math.Max(0, brushPosition.X + width - brush.PixelWidth)));
		if (num3 > 0)
		{
			width -= num3;
		}
		int num4 = Math.Max(Math.Max(0, sourcePosition.Y + height - current.PixelHeight), Math.Max(Math.Max(0, destinationPosition.Y + height - dstBitmap.PixelHeight), Math.Max(0, brushPosition.Y + height - brush.PixelHeight)));
		if (num4 > 0)
		{
			height -= num4;
		}
		if (width <= 0 || height <= 0)
		{
			return Int32Rect.Empty;
		}
		int bytesPerPixel = source.Format.BytesPerPixel();
		int num5 = dstBitmap.Format.BytesPerPixel();
		Lut lut = new Lut(BlendHelper.GetLut(BlendMode.Add));
		Lut lut2 = new Lut(BlendHelper.GetLut(BlendMode.Multiply));
		Lut lut3 = new Lut(BlendHelper.GetLut(BlendMode.Lighten));
		if (!isLocked)
		{
			current.Lock();
			isLocked = true;
		}
		IntPtr intPtr = dstBitmap.BackBuffer;
		IntPtr intPtr2 = brush.Buffer;
		int backBufferStride = dstBitmap.BackBufferStride;
		int stride = brush.Stride;
		IntPtr ptr = IntPtr.Add(intPtr, destinationPosition.X * num5 + destinationPosition.Y * backBufferStride);
		// The brush offset has no bytes-per-pixel factor; the brush has one byte per pixel and is
		// read once per pixel for every channel.
		IntPtr ptr2 = IntPtr.Add(intPtr2, brushPosition.X + brushPosition.Y * stride);
		Int32Rect int32Rect = new Int32Rect(sourcePosition.X, sourcePosition.Y, width, height);
		int num6 = int32Rect.X / source.TileWidth;
		int num7 = (int32Rect.Right() - 1) / source.TileWidth;
		int num8 = int32Rect.Y / source.TileHeight;
		int num9 = (int32Rect.Bottom() - 1) / source.TileHeight;
		for (int i = num8; i <= num9; i++)
		{
			for (int j = num6; j <= num7; j++)
			{
				WriteableBitmapTile writeableBitmapTile = source.GetTile(j, i);
				Int32Rect int32Rect3 = int32Rect.Intersect(writeableBitmapTile.SourceRect);
				int num10 = int32Rect3.X - int32Rect.X;
				int num11 = int32Rect3.Y - int32Rect.Y;
				int32Rect3.X -= writeableBitmapTile.SourceRect.X;
				int32Rect3.Y -= writeableBitmapTile.SourceRect.Y;
				int num12 = num10 * num5 + num11 * backBufferStride;
				int num13 = num10 + num11 * stride;
				IntPtr intPtr3 = IntPtr.Add(ptr, num12);
				IntPtr intPtr4 = IntPtr.Add(ptr2, num13);
				if (!writeableBitmapTile.IsLoaded)
				{
					continue;
				}
				WriteableBitmap source2 = writeableBitmapTile.Source;
				for (int k = 0; k < int32Rect3.Height; k++)
				{
					byte* ptr3 = (byte*)IntPtr.Add(source2.BackBuffer, int32Rect3.X * bytesPerPixel + (int32Rect3.Y + k) * source2.BackBufferStride);
					byte* ptr4 = (byte*)IntPtr.Add(intPtr3, k * backBufferStride);
					byte* ptr5 = (byte*)IntPtr.Add(intPtr4, k * stride);
					for (int l = 0; l < int32Rect3.Width; l++)
					{
						for (int m = 0; m < num5; m++)
						{
							*ptr4 = lut.Get(lut2.Get(*ptr3, *ptr5), lut3.Get(*ptr4, *ptr5));
							ptr4++;
							ptr3++;
						}
						ptr5++;
					}
				}
			}
		}
		Int32Rect int32Rect4 = new Int32Rect(destinationPosition.X, destinationPosition.Y, width, height);
		current.AddDirtyRect(int32Rect4);
		if (!dontUnlock)
		{
			current.Unlock();
		}
		return int32Rect4;
	}
}
