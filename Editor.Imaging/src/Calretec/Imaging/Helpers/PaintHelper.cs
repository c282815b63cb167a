/*
 * Clips paint placements to bitmap bounds and performs clone-stamp blends from a tiled source
 * image into a WriteableBitmap's back buffer under a brush. CheckOutOfRange and FixOutOfRange form
 * a validate-then-clip pair used before raw buffer writes. Both CloneStamp overloads trim the
 * brush footprint so every access stays inside its image. They lock the destination through the
 * shared isLocked flag, mark the touched area dirty, and unlock only when told to.
 */
using Calretec.Imaging.BitmapSources;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Imaging.Helpers;

public static class PaintHelper
{
	/// <summary>
	/// Returns true when the placement already fits. That needs a non-negative source origin, a
	/// size no larger than the destination, a destination position keeping the whole rectangle
	/// inside, a non-zero buffer and a stride of at least one.
	/// </summary>
	public static bool CheckOutOfRange(int destinationPixelWidth, int destinationPixelHeight, Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
	{
		return sourceRect.X >= 0 && sourceRect.Y >= 0 && sourceRect.Width >= 0 && sourceRect.Width <= destinationPixelWidth && sourceRect.Height >= 0 && sourceRect.Height <= destinationPixelHeight && destinationX >= 0 && destinationX <= destinationPixelWidth - sourceRect.Width && destinationY >= 0 && destinationY <= destinationPixelHeight - sourceRect.Height && sourceBuffer != IntPtr.Zero && sourceBufferStride >= 1;
	}

	/// <summary>
	/// Clips in place and returns whether a non-empty area remains. A negative destination
	/// coordinate advances the source origin and shrinks the size by the same amount: destinationX
	/// -5 with source X 0 and width 20 becomes source X 5, width 15, at destinationX 0.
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
		int right = destinationX + result.Width;
		int bottom = destinationY + result.Height;
		if (right > destinationPixelWidth)
		{
			result.Width -= right - destinationPixelWidth;
		}
		if (bottom > destinationPixelHeight)
		{
			result.Height -= bottom - destinationPixelHeight;
		}
		sourceRect = result;
		if (sourceRect.Width > 0)
		{
			return sourceRect.Height > 0;
		}
		return false;
	}

	/// <summary>
	/// Stamps one brush footprint from srcBitmap at sourcePosition onto dstBitmap at
	/// destinationPosition. brushBitmap supplies one float coverage value per pixel. Returns the
	/// trimmed destination rectangle, or Int32Rect.Empty when nothing remains.
	/// </summary>
	public static unsafe Int32Rect CloneStamp(TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> srcBitmap, TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> flowBitmap, WriteableBitmap dstBitmap, IppImage brushBitmap, Int32Point sourcePosition, Int32Point destinationPosition, double opacity, double flow, byte[] blendLut, ref bool isLocked, bool unlock)
	{
		int brushWidth = brushBitmap.Width;
		int brushHeight = brushBitmap.Height;
		Int32Rect sourceRect = new Int32Rect(sourcePosition.X, sourcePosition.Y, brushWidth, brushHeight);
		Int32Rect destinationRect = new Int32Rect(destinationPosition.X, destinationPosition.Y, brushWidth, brushHeight);
		Int32Rect brushRect = new Int32Rect(0, 0, brushWidth, brushHeight);
		// Each side takes the larger trim of source and destination, both measured against
		// srcBitmap's size, so one trimmed size fits all three images. A 10-pixel brush with
		// source X -3 and destination X 2 trims 3 on the left, giving source X 0 and destination X
		// 5, both width 7, and reading brush columns 3 to 9.
		int trimLeft = Math.Max(Math.Max(0 - sourceRect.X, 0 - destinationRect.X), 0);
		int trimTop = Math.Max(Math.Max(0 - sourceRect.Y, 0 - destinationRect.Y), 0);
		int trimRight = Math.Max(Math.Max(sourceRect.X, destinationRect.X) + brushWidth - srcBitmap.PixelWidth, 0);
		int trimBottom = Math.Max(Math.Max(sourceRect.Y, destinationRect.Y) + brushHeight - srcBitmap.PixelHeight, 0);
		if (trimLeft + trimRight >= brushWidth || trimTop + trimBottom >= brushHeight)
		{
			return Int32Rect.Empty;
		}
		Int32Rect trimmedSourceRect = sourceRect.Inflate(-trimLeft, -trimTop, -trimRight, -trimBottom);
		Int32Rect trimmedDestinationRect = destinationRect.Inflate(-trimLeft, -trimTop, -trimRight, -trimBottom);
		Int32Rect inflatedRect = brushRect.Inflate(-trimLeft, -trimTop, -trimRight, -trimBottom);
		int bytesPerPixel = dstBitmap.Format.BytesPerPixel();
		int channelCount = dstBitmap.Format.ChannelCount();
		int brushOffset = inflatedRect.X * brushBitmap.BytesPerPixel + inflatedRect.Y * brushBitmap.Stride;
		int destinationOffset = trimmedDestinationRect.X * bytesPerPixel + trimmedDestinationRect.Y * dstBitmap.BackBufferStride;
		// This overload locks as soon as trimming succeeds, whether or not any pixel ends up
		// changing.
		if (!isLocked)
		{
			dstBitmap.Lock();
			isLocked = true;
		}
		IppImage srcImage = new IppImage(srcBitmap, trimmedSourceRect);
		IppImage brushImage = new IppImage(inflatedRect.Width, inflatedRect.Height, brushBitmap.Format, IntPtr.Add(brushBitmap.Buffer, brushOffset), brushBitmap.Stride, new Int32Thickness());
		IppImage dstImage = new IppImage(trimmedDestinationRect.Width, trimmedDestinationRect.Height, IppFormat.ippFormat_8u_C1, IntPtr.Add(dstBitmap.BackBuffer, destinationOffset), dstBitmap.BackBufferStride, new Int32Thickness());
		float opacityValue = (float)opacity;
		float oneMinusOpacity = 1f - opacityValue;
		float flowValue = (float)flow;
		if (DoubleExtensions.IsClose(flow, 1.0))
		{
			// With full flow and full opacity, each channel moves from its current value toward
			// the blend table entry for destination and source, by the brush coverage, and is
			// rounded to the nearest byte.
			if (DoubleExtensions.IsClose(opacity, 1.0))
			{
				for (int i = 0; i < inflatedRect.Height; i++)
				{
					byte* sourcePixel = (byte*)srcImage.GetBuffer(0, i);
					float* coveragePixel = (float*)brushImage.GetBuffer(0, i);
					byte* destinationPixel = (byte*)dstImage.GetBuffer(0, i);
					for (int j = 0; j < inflatedRect.Width; j++)
					{
						float coverage = *coveragePixel;
						for (int k = 0; k < channelCount; k++)
						{
							float blended = MathHelper.Lerp(*destinationPixel, blendLut[*destinationPixel + (*sourcePixel << 8)], coverage);
							*destinationPixel = (byte)(blended + 0.5);
							sourcePixel++;
							destinationPixel++;
						}
						coveragePixel++;
					}
				}
			}
			else
			{
				// Here the clone is first mixed by opacity with the srcBitmap pixel lying under
				// the destination, then mixed by coverage with the current destination. Source
				// 200, base 100, opacity 0.5 and coverage 0.5 over destination 0 gives 150 * 0.5 +
				// 0.5, stored as 75.
				IppImage baseImage = new IppImage(srcBitmap, trimmedDestinationRect);
				for (int l = 0; l < inflatedRect.Height; l++)
				{
					byte* basePixel = (byte*)baseImage.GetBuffer(0, l);
					byte* sourcePixel = (byte*)srcImage.GetBuffer(0, l);
					float* coveragePixel = (float*)brushImage.GetBuffer(0, l);
					byte* destinationPixel = (byte*)dstImage.GetBuffer(0, l);
					for (int m = 0; m < inflatedRect.Width; m++)
					{
						float coverage = *coveragePixel;
						float oneMinusCoverage = 1f - coverage;
						for (int n = 0; n < channelCount; n++)
						{
							*destinationPixel = (byte)(((double)*sourcePixel * opacityValue + (double)*basePixel * oneMinusOpacity) * coverage + (double)*destinationPixel * oneMinusCoverage + 0.5);
							destinationPixel++;
							basePixel++;
							sourcePixel++;
						}
						coveragePixel++;
					}
				}
				baseImage.Dispose();
			}
		}
		else
		{
			// Partial flow keeps a per-pixel strength in flowBitmap across dabs. Each dab moves
			// that strength toward opacity by the fraction flow, scaled by coverage: from 0 with
			// flow 0.5, opacity 1 and full coverage it becomes 0.5, then 0.75. The destination is
			// then base and source mixed by that strength.
			IppImage baseImage = new IppImage(srcBitmap, trimmedDestinationRect);
			IppImage strengthImage = new IppImage(flowBitmap, trimmedDestinationRect);
			for (int i = 0; i < inflatedRect.Height; i++)
			{
				byte* basePixel = (byte*)baseImage.GetBuffer(0, i);
				byte* sourcePixel = (byte*)srcImage.GetBuffer(0, i);
				byte* destinationPixel = (byte*)dstImage.GetBuffer(0, i);
				float* coveragePixel = (float*)brushImage.GetBuffer(0, i);
				float* strengthPixel = (float*)strengthImage.GetBuffer(0, i);
				for (int j = 0; j < inflatedRect.Width; j++)
				{
					float oldStrength = *strengthPixel;
					float coverage = *coveragePixel;
					float strength = MathHelper.Lerp(oldStrength, (float)(oldStrength * (1.0 - flowValue) + (double)opacityValue * flowValue), coverage);
					*strengthPixel = strength;
					for (int k = 0; k < channelCount; k++)
					{
						float blended = (float)(*basePixel * (1.0 - strength) + (double)*sourcePixel * strength);
						*destinationPixel = (byte)(blended + 0.5);
						sourcePixel++;
						basePixel++;
						destinationPixel++;
					}
					coveragePixel++;
					strengthPixel++;
				}
			}
			baseImage.Dispose();
			// The updated strengths are written back, so the next dab of the stroke continues from
			// them.
			flowBitmap.WritePixels(strengthImage.Bounds, strengthImage.Buffer, strengthImage.BufferSize, strengthImage.Stride, trimmedDestinationRect.X, trimmedDestinationRect.Y);
			strengthImage.Dispose();
		}
		dstImage.Dispose();
		brushImage.Dispose();
		srcImage.Dispose();
		dstBitmap.AddDirtyRect(trimmedDestinationRect);
		// With unlock false the lock stays held and isLocked remains true for the caller's next
		// call.
		if (unlock)
		{
			dstBitmap.Unlock();
		}
		return trimmedDestinationRect;
	}

	/// <summary>
	/// Combines the source pixels with what is already in current through a one-byte-per-pixel
	/// brush mask at brushPosition. It reads the source tile by tile and returns the rectangle it
	/// marked dirty. dontUnlock keeps the lock held.
	/// </summary>
	public static unsafe Int32Rect CloneStamp(TiledBitmap<WriteableBitmapTile, WriteableBitmapTileFactory> source, WriteableBitmap current, IppMemoryBitmap brush, Int32Point destinationPosition, Int32Point sourcePosition, Int32Point brushPosition, int width, int height, ref bool isLocked, bool dontUnlock)
	{
		WriteableBitmap dstBitmap = current;
		// All three positions shift together by the most negative coordinate so none starts below
		// zero. For example, destination X -4, source X 10 and brush X 0 become 0, 14 and 4, and
		// width shrinks by 4.
		int minX = Math.Min(sourcePosition.X, Math.Min(destinationPosition.X, brushPosition.X));
		if (minX < 0)
		{
			sourcePosition.X += -minX;
			destinationPosition.X += -minX;
			brushPosition.X += -minX;
			width -= -minX;
		}
		int minY = Math.Min(sourcePosition.Y, Math.Min(destinationPosition.Y, brushPosition.Y));
		if (minY < 0)
		{
			sourcePosition.Y += -minY;
			destinationPosition.Y += -minY;
			brushPosition.Y += -minY;
			height -= -minY;
		}
		// Source and destination overhang are measured against current's size and brush overhang
		// against the brush. The largest overhang is removed.
		int overflowX = Math.Max(Math.Max(0, sourcePosition.X + width - current.PixelWidth), Math.Max(Math.Max(0, destinationPosition.X + width - current.PixelWidth), Math.Max(0, brushPosition.X + width - brush.PixelWidth)));
		if (overflowX > 0)
		{
			width -= overflowX;
		}
		int overflowY = Math.Max(Math.Max(0, sourcePosition.Y + height - current.PixelHeight), Math.Max(Math.Max(0, destinationPosition.Y + height - dstBitmap.PixelHeight), Math.Max(0, brushPosition.Y + height - brush.PixelHeight)));
		if (overflowY > 0)
		{
			height -= overflowY;
		}
		if (width <= 0 || height <= 0)
		{
			return Int32Rect.Empty;
		}
		int bytesPerPixel = source.Format.BytesPerPixel();
		int dstBytesPerPixel = dstBitmap.Format.BytesPerPixel();
		Lut addLut = new Lut(BlendHelper.GetLut(BlendMode.Add));
		Lut multiplyLut = new Lut(BlendHelper.GetLut(BlendMode.Multiply));
		Lut lightenLut = new Lut(BlendHelper.GetLut(BlendMode.Lighten));
		if (!isLocked)
		{
			current.Lock();
			isLocked = true;
		}
		IntPtr dstBuffer = dstBitmap.BackBuffer;
		IntPtr brushBuffer = brush.Buffer;
		int backBufferStride = dstBitmap.BackBufferStride;
		int brushStride = brush.Stride;
		IntPtr dstOrigin = IntPtr.Add(dstBuffer, destinationPosition.X * dstBytesPerPixel + destinationPosition.Y * backBufferStride);
		IntPtr brushOrigin = IntPtr.Add(brushBuffer, brushPosition.X + brushPosition.Y * brushStride);
		Int32Rect sourceRect = new Int32Rect(sourcePosition.X, sourcePosition.Y, width, height);
		// Tile indices come from integer division: with 256-pixel tiles, a source area at X 200 of
		// width 100 spans columns 200 / 256 = 0 through 299 / 256 = 1.
		int firstTileX = sourceRect.X / source.TileWidth;
		int lastTileX = (sourceRect.Right() - 1) / source.TileWidth;
		int firstTileY = sourceRect.Y / source.TileHeight;
		int lastTileY = (sourceRect.Bottom() - 1) / source.TileHeight;
		for (int i = firstTileY; i <= lastTileY; i++)
		{
			for (int j = firstTileX; j <= lastTileX; j++)
			{
				WriteableBitmapTile tile = source.GetTile(j, i);
				// Each tile contributes only its intersection with the source area. offsetX and
				// offsetY place that part within the destination and the brush, and tileRect is
				// then made relative to the tile's own bitmap.
				Int32Rect tileRect = sourceRect.Intersect(tile.SourceRect);
				int offsetX = tileRect.X - sourceRect.X;
				int offsetY = tileRect.Y - sourceRect.Y;
				tileRect.X -= tile.SourceRect.X;
				tileRect.Y -= tile.SourceRect.Y;
				int dstOffset = offsetX * dstBytesPerPixel + offsetY * backBufferStride;
				int brushOffset = offsetX + offsetY * brushStride;
				IntPtr dstStart = IntPtr.Add(dstOrigin, dstOffset);
				IntPtr brushStart = IntPtr.Add(brushOrigin, brushOffset);
				// Tiles that are not loaded are skipped, leaving the matching destination pixels
				// unchanged.
				if (!tile.IsLoaded)
				{
					continue;
				}
				WriteableBitmap tileBitmap = tile.Source;
				for (int k = 0; k < tileRect.Height; k++)
				{
					byte* sourcePixel = (byte*)IntPtr.Add(tileBitmap.BackBuffer, tileRect.X * bytesPerPixel + (tileRect.Y + k) * tileBitmap.BackBufferStride);
					byte* destinationPixel = (byte*)IntPtr.Add(dstStart, k * backBufferStride);
					byte* brushPixel = (byte*)IntPtr.Add(brushStart, k * brushStride);
					for (int l = 0; l < tileRect.Width; l++)
					{
						// Each destination byte becomes Add(Multiply(source, brush),
						// Lighten(destination, brush)) through the three tables, with one brush
						// byte shared by all channels of the pixel.
						for (int m = 0; m < dstBytesPerPixel; m++)
						{
							*destinationPixel = addLut.Get(multiplyLut.Get(*sourcePixel, *brushPixel), lightenLut.Get(*destinationPixel, *brushPixel));
							destinationPixel++;
							sourcePixel++;
						}
						brushPixel++;
					}
				}
			}
		}
		Int32Rect dirtyRect = new Int32Rect(destinationPosition.X, destinationPosition.Y, width, height);
		current.AddDirtyRect(dirtyRect);
		if (!dontUnlock)
		{
			current.Unlock();
		}
		return dirtyRect;
	}
}
