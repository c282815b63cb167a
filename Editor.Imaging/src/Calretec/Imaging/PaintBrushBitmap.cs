/*
 * Represents a bitmap of fixed size and format split into a grid of tiles, with per-tile state
 * kept in a dictionary keyed by row-major tile index. CopyPixelsCore creates an entry for each
 * tile a copy request touches the first time that tile is requested. SetVisibleTiles then marks
 * the existing entries visible when they fall inside a rectangle and invisible otherwise. One lock
 * object guards the dictionary for both paths.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Calretec.Imaging
{
	public class PaintBrushBitmap : CustomBitmap
	{
		private Object thisLock = new Object();

		private Int32 pixelWidth;
		private Int32 pixelHeight;
		private PixelFormat format;

		private Int32 tileWidth;
		private Int32 tileHeight;

		// Dictionary<TileIndex, Tile>;
		private Dictionary<Int32, CachedTile> pendingValues = new Dictionary<Int32, CachedTile>();
		private Int32 cacheSize;

		private Int32 numberOfTilesPerRow;
		private Int32 numberOfRows;
		private Int32 tileBytesPerRow;

		public PaintBrushBitmap(Int32 pixelWidth, Int32 pixelHeiht, PixelFormat format, Int32 tileWidth, Int32 tileHeight, Int32 cacheSize = 0)
		{
			this.pixelWidth = pixelWidth;
			this.pixelHeight = pixelHeiht;
			this.format = format;
			this.tileWidth = tileWidth;
			this.tileHeight = tileHeight;
			this.cacheSize = cacheSize;

			// Ceiling division: a width of 1000 with 256-pixel tiles gives (1000 + 255) / 256 = 4
			// tiles per row.
			numberOfTilesPerRow = (this.pixelWidth + tileWidth - 1) / tileWidth;
			numberOfRows = (this.pixelHeight + tileHeight - 1) / tileHeight;
			// The byte length of one pixel row within one tile; for example, 256 pixels at 4 bytes
			// each is 1024.
			tileBytesPerRow = tileWidth * format.BytesPerPixel();
		}

		public void SetVisibleTiles(Int32Rect sourceRect)
		{
			// Subtracting 1 from the far edge maps an edge that falls exactly on a tile boundary
			// to the tile before it; for example, 512 with 256-pixel tiles gives (512 - 1) / 256 =
			// 1, not 2.
			Int32 leftTile = sourceRect.X / TileWidth;
			Int32 rightTile = (sourceRect.Right() - 1) / TileWidth;
			Int32 topTile = sourceRect.Y / TileHeight;
			Int32 bottomTile = (sourceRect.Bottom() - 1) / TileHeight;

			lock (thisLock)
			{
				// Only tiles that already have an entry are updated; tiles that were never
				// requested stay absent from the dictionary.
				for (Int32 j = 0; j <= numberOfRows; ++j)
				{
					for (Int32 i = 0; i <= numberOfTilesPerRow; ++i)
					{
						Int32 tileIndex = j * numberOfTilesPerRow + i;
						CachedTile value = null;
						if (pendingValues.TryGetValue(tileIndex, out value))
						{
							value.IsVisible = (i >= leftTile && i <= rightTile && j >= topTile && j <= bottomTile);
						}
					}
				}
			}
		}

		/// <summary>
		/// Takes the lock once per tile rather than for the whole rectangle, so SetVisibleTiles can
		/// run between tile entries.
		/// </summary>
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, Int32 bufferSize, Int32 stride)
		{
			Int32 leftTile = sourceRect.X / TileWidth;
			Int32 rightTile = (sourceRect.Right() - 1) / TileWidth;
			Int32 topTile = sourceRect.Y / TileHeight;
			Int32 bottomTile = (sourceRect.Bottom() - 1) / TileHeight;

			for (Int32 j = topTile; j <= bottomTile; ++j)
			{
				for (Int32 i = leftTile; i <= rightTile; ++i)
				{
					// Row-major index: row 2, column 3 with 4 tiles per row gives 2 * 4 + 3 = 11.
					Int32 tileIndex = j * numberOfTilesPerRow + i;
					CachedTile value = null;
					lock (thisLock)
					{
						if (!pendingValues.TryGetValue(tileIndex, out value))
						{
							value = new CachedTile();
							pendingValues.Add(tileIndex, value);
						}
					}
				}
			}
		}

		public override PixelFormat Format
		{
			get { return format; }
		}

		public override Int32 PixelWidth
		{
			get { return pixelWidth; }
		}

		public override Int32 PixelHeight
		{
			get { return pixelHeight; }
		}

		public Int32 TileWidth
		{
			get { return tileWidth; }
		}

		public Int32 TileHeight
		{
			get { return tileHeight; }
		}

		/// <summary>
		/// Per-tile state stored in pendingValues; a new tile starts invisible, not dirty and with
		/// no value.
		/// </summary>
		public class CachedTile
		{
			private Boolean isVisible;
			private Boolean isDirty;
			private Single? value;

			public CachedTile()
			{
			}

			public Boolean IsVisible
			{
				get { return isVisible; }
				set { isVisible = value; }
			}

			public Boolean IsDirty
			{
				get { return isDirty; }
				set { isDirty = value; }
			}

			public Single? Value
			{
				get { return value; }
				set { this.value = value; }
			}
		}
	}
}
