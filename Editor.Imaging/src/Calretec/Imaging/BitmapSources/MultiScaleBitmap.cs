/*
 * Serves one image as a pyramid of tiles for multi-scale display. Level ZoomLimitLevel is full
 * resolution and each lower level halves it; when a list of images is supplied, each level is
 * instead the image at that index, ordered coarse to fine. Initialize fixes the top level, and
 * Reset walks the levels once to cache each level's scale, row and column counts and the index
 * where its tiles start, so tiles are numbered from 0 across the whole pyramid. VisibleTiles and
 * VisibleTilesUntilFill turn a view rectangle into tile coordinates, GetTileBitmap builds a tile's
 * pixels, and Export writes every tile as a JPEG file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media.Effects;
using Calretec.Controls;
using System.Collections;

namespace Calretec.Imaging.BitmapSources;

public partial class MultiScaleBitmap : ChainedBitmap, IMultiScaleTileSource
{
    const string TileFileNameFormat = "TILE_FILE_NAME_FORMAT";

    /// <summary>
    /// Per-level tables filled by Reset, indexed by level. _levelOffsets holds the global index of
    /// each level's first tile.
    /// </summary>
    List<int> _levelOffsets = new List<int>();
    List<int> _rowsAtLevel = new List<int>();
    List<int> _columnsAtLevel = new List<int>();
    List<double> _scales = new List<double>();

    /// <summary>
    /// Tiles looked up by global index in Export before a new one is generated.
    /// </summary>
    Dictionary<int, BitmapSource> _tiles = new Dictionary<int, BitmapSource>();

    int _tileWidth;
    int _tileHeight;
    int _totalTiles;

    int _tileOverlapX;
    int _tileOverlapY;

    double _dpiX;
    double _dpiY;

    int _maximumLevel;

    List<BitmapSource> _imageFiles;

    bool _currentLevelOnly;

    protected MultiScaleBitmap() : base()
    {
    }
    public double DpiX
    {
        get { return _dpiX; }
        set { _dpiX = value; }
    }
    public double DpiY
    {
        get { return _dpiY; }
        set { _dpiY = value; }
    }

    /// <summary>
    /// The last source becomes the chained base image, so the list has to end with the
    /// full-resolution image. Level n then reads sources[n].
    /// </summary>
    public MultiScaleBitmap(IEnumerable<BitmapSource> sources, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY) : base(sources.Last())
    {
        _tileWidth = tileWidth;
        _tileHeight = tileHeight;
        _tileOverlapX = tileOverlapX;
        _tileOverlapY = tileOverlapY;

        _imageFiles = new List<BitmapSource>(sources);

        Initialize();
    }

    public MultiScaleBitmap(BitmapSource source, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY) : base(source)
    {
        _tileWidth = tileWidth;
        _tileHeight = tileHeight;
        _tileOverlapX = tileOverlapX;
        _tileOverlapY = tileOverlapY;

        Initialize();
    }

    /// <summary>
    /// A pyramid of 512-pixel tiles overlapping by 1 pixel over one bitmap.
    /// </summary>
    public static MultiScaleBitmap Create(BitmapSource source) => new MultiScaleBitmap(source, 512, 512, 1, 1);

    /// <summary>
    /// Number of halvings until the longer side fits in one pixel, rounded up. For 1000 × 600 this
    /// is ⌈log₂ 1000⌉ = 10, so the levels run from 0 to 10.
    /// </summary>
    public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
    {
        return (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2));
    }

    /// <summary>
    /// With an image list, the sizes are the images' own. Otherwise they are the full size times
    /// the level scale, rounded up, so a non-empty image is never smaller than 1 × 1 at any level;
    /// level 9 of 1000 × 600 is 500 × 300.
    /// </summary>
    public Size ImageSizeAtLevel(int level)
    {
        if (_imageFiles != null)
        {
            return new Size(_imageFiles[level].PixelWidth, _imageFiles[level].PixelHeight); 
        }
        else
        {
            var scale = ScaleAtLevel(level);
            return new Size(Math.Ceiling(PixelWidth * scale), Math.Ceiling(PixelHeight * scale));
        }
    }

    /// <summary>
    /// Cached values are used once Reset has stored them. Before that, and for levels beyond the
    /// cache, the scale is 0.5 raised to the number of levels below the top, so two levels down
    /// gives 0.25.
    /// </summary>
    public double ScaleAtLevel(int level)
    {
        return _scales.Count > level ? _scales[level] : Math.Pow(0.5, (_maximumLevel - level));
    }

    /// <summary>
    /// Reset depends on this fallback: while it fills the tables, each level is one past the cache,
    /// so the counts are computed from ImageSizeAtLevel and the tile size. At full size, ⌈1000 /
    /// 512⌉ gives 2 columns.
    /// </summary>
    public int ColumnsAtLevel(int level)
    {
        return _columnsAtLevel.Count > level ? _columnsAtLevel[level] : (int)Math.Ceiling(ImageSizeAtLevel(level).Width / TileWidth);
    }

    public int RowsAtLevel(int level)
    {
        return _rowsAtLevel.Count > level ? _rowsAtLevel[level] : (int)Math.Ceiling(ImageSizeAtLevel(level).Height / TileHeight);
    }

    public int TilesAtLevel(int level)
    {
        return ColumnsAtLevel(level) * RowsAtLevel(level);
    }

    /// <summary>
    /// Adds the whole number of doublings in the zoom factor, truncated toward zero, to the top
    /// level, then clamps the result. With top level 10, zoom 0.3 gives log₂ ≈ −1.74, truncated to
    /// −1, so level 9. Zoom 2 gives 11, which is clamped to 10.
    /// </summary>
    public int GetLevel(double zoomFactor)
    {
        return IntHelper.Clamp(_maximumLevel + (int)Math.Log(zoomFactor, 2), 0, ZoomLimitLevel);
    }

    /// <summary>
    /// Finds the lowest level that covers the viewport along the side that limits fitting; a
    /// viewport relatively wider than the image is limited by height. For an image of 1000 × 600
    /// and a viewport of 400 × 100, the viewport is wider, so the level climbs until the height
    /// reaches 100. Level 7 is 125 × 75 and level 8 is 250 × 150, giving 8.
    /// </summary>
    public int GetLevel(double viewportWidth, double viewportHeight)
    {
        var imageAspectRatio = ImageSize.Width / ImageSize.Height;
        var viewportAspectRatio = (double)viewportWidth / viewportHeight;

        int level = 0;
        if (viewportAspectRatio > imageAspectRatio)
        {
            while (ImageSizeAtLevel(level).Height < viewportHeight && level < ZoomLimitLevel)
            {
                level++;
            }
        }
        else
        {
            while (ImageSizeAtLevel(level).Width < viewportWidth && level < ZoomLimitLevel)
            {
                level++;
            }
        }

        return level;
    }

    /// <summary>
    /// Scans the levels from the top down and returns the first whose starting index is at or below
    /// index, with level 0 as the fallback. With 1000 × 600 and 512-pixel tiles, levels 0 to 9 hold
    /// one tile each (offsets 0 to 9) and level 10 starts at 10, so index 12 maps to level 10.
    /// </summary>
    public int LevelFromIndex(int index)
    {
        for (int i = _levelOffsets.Count - 1; i > 0; i--)
        {
            if (_levelOffsets[i] <= index)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Top-left corner of a tile in level pixels, pulled back by the overlap except in the first
    /// column or row. Column 1 with 512-pixel tiles and overlap 1 starts at 511, while column 0
    /// starts at 0.
    /// </summary>
    public Point GetTilePosition(int column, int row)
    {
        var sx = column == 0 ? 0 : TileOverlapX;
        var sy = row == 0 ? 0 : TileOverlapY;

        return new Point(column * TileWidth - sx, row * TileHeight - sy);
    }

    /// <summary>
    /// Reverses GetTileIndex. Index 12 in the example is 2 within level 10; with 2 columns and 2
    /// rows the numbering is column by column, giving column 1, row 0.
    /// </summary>
    public Tile TileFromIndex(int index)
    {
        var tileLevel = LevelFromIndex(index);

        var levelOffset = LevelOffset(tileLevel);
        var rows = RowsAtLevel(tileLevel);
        var columns = ColumnsAtLevel(tileLevel);

        index = index - levelOffset;
        int row, column;

        if (columns > rows)
        {
            row = index / columns;
            column = index - row * columns;
        }
        else
        {
            column = index / rows;
            row = index - column * rows;
        }

        return new Tile(tileLevel, column, row);
    }

    public int LevelOffset(int level)
    {

        return _levelOffsets[level];
    }

    /// <summary>
    /// The top level is the last image index, or the count of halvings for a single source. Reset
    /// needs this value set first.
    /// </summary>
    void Initialize()
    {
        _maximumLevel = _imageFiles != null ? _imageFiles.Count - 1 : GetMaximumLevel(PixelWidth, PixelHeight);
        Reset();
    }

    /// <summary>
    /// The tables start empty on each new instance and get one entry per level. The scale is stored
    /// before rows and columns are computed, so those use the cached scale. The offset then moves
    /// past this level's tiles, and the final sum is the total tile count, 14 in the example.
    /// </summary>
    void Reset()
    {
        var offset = 0;
        for (int level = 0; level <= _maximumLevel; level++)
        {
            _levelOffsets.Add(offset);
            _scales.Add(ScaleAtLevel(level));
            _rowsAtLevel.Add(RowsAtLevel(level));
            _columnsAtLevel.Add(ColumnsAtLevel(level));
            offset += TilesAtLevel(level);
        }

        _totalTiles = offset;
    }

    public int TotalTileCount
    {
        get
        {
            return _totalTiles;
        }
    }

    public int ZoomLimitLevel
    {
        get
        {
            return _maximumLevel;
        }
    }

    public int TileWidth
    {
        get
        {
            return _tileWidth;
        }
    }

    public int TileHeight
    {
        get
        {
            return _tileHeight;
        }
    }


    public int TileOverlapX
    {
        get
        {
            return _tileOverlapX;
        }
    }

    public int TileOverlapY
    {
        get
        {
            return _tileOverlapY;
        }
    }

    #region Overriden Methods
    /// <summary>
    /// Returns the empty instance that Freezable cloning fills.
    /// </summary>
    protected override System.Windows.Freezable CreateInstanceCore()
    {
        return new MultiScaleBitmap();
    }
    #endregion

    public new MultiScaleBitmap Clone()
    {
        return (MultiScaleBitmap)base.Clone();
    }

    public new MultiScaleBitmap CloneCurrentValue()
    {
        return (MultiScaleBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// The copy shares the image list with the original and rebuilds its level tables from the
    /// copied settings instead of copying the tables.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        var source = (MultiScaleBitmap)sourceBitmap;
        _tileWidth = source._tileWidth;
        _tileHeight = source._tileHeight;
        _tileOverlapX = source._tileOverlapX;
        _tileOverlapY = source._tileOverlapY;
        _dpiX = source._dpiX;
        _dpiY = source._dpiY;
        _imageFiles = source._imageFiles;
        _currentLevelOnly = source._currentLevelOnly;
        Initialize();
    }

    /// <summary>
    /// The global index is the level's offset plus the position within the level. Tiles are
    /// numbered row by row when columns outnumber rows, and column by column otherwise.
    /// </summary>
    public int GetTileIndex(Tile tile)
    {
        int rows = RowsAtLevel(tile.Level);
        int columns = ColumnsAtLevel(tile.Level);

        int levelOffset = LevelOffset(tile.Level);

        if (columns > rows)
        {
            return levelOffset + columns * tile.Row + tile.Column;
        }
        else
        {
            return levelOffset + rows * tile.Column + tile.Row;
        }
    }

    /// <summary>
    /// Tile area in the level's own pixel grid, enlarged by the overlap unless ignoreOverlap is
    /// set, then limited to the level size.
    /// </summary>
    public Int32Rect GetTileRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap = false)
    {
        var sizeAtLevel = ImageSizeAtLevel(tileLevel);
        var scale = 1.0 / ScaleAtLevel(tileLevel);

        var rect = new Int32Rect(tilePositionX * TileWidth, tilePositionY * TileHeight, TileWidth, TileHeight);
        if (!ignoreOverlap)
        {
            rect = rect.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
        }

        return rect.Intersect(new Int32Rect(0, 0, (int)sizeAtLevel.Width, (int)sizeAtLevel.Height));
    }

    /// <summary>
    /// Same area as GetTileRect, but returned in full-resolution source pixels.
    /// </summary>
    public Int32Rect GetTileSourceRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap = false)
    {
        var sizeAtLevel = ImageSizeAtLevel(tileLevel);
        var scale = 1.0 / ScaleAtLevel(tileLevel);

        // Create the tile area
        var uncheckedRect = new Int32Rect(tilePositionX * TileWidth,
                                tilePositionY * TileHeight,
                                TileWidth,
                                TileHeight);
        if (!ignoreOverlap)
        {
            uncheckedRect = uncheckedRect.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
        }

        // Get the intersection of the tile and the level size so we don't go out of bounds
        var insideRect = uncheckedRect.Intersect(new Int32Rect(0, 0, (int)sizeAtLevel.Width, (int)sizeAtLevel.Height));

        // Calculate the correct location based on the scaling factor
        var X = PixelWidth / sizeAtLevel.Width;
        // Maps the level rectangle to full-resolution pixels by the ratio of full size to level
        // size, rounding the result. At level 9 of a 1000-pixel width the ratio is 2, so a
        // rectangle at x 511 starts at 1022.
        var Y = PixelHeight / sizeAtLevel.Height;

        return new Rect(insideRect.X * X, insideRect.Y * Y, insideRect.Width * X, insideRect.Height * Y).AsInt32RectRound();
    }

    /// <summary>
    /// Row and column ranges are inclusive, and both branches yield tiles row by row. The
    /// enumeration is lazy, so it only runs when iterated.
    /// </summary>
    public IEnumerable<Tile> VisibleTiles(Rect rect, int level)
    {
        int rows = RowsAtLevel(level);
        int columns = ColumnsAtLevel(level);

        int offset = LevelOffset(level);

        if (columns > rows)
        {
            var c0 = (int)MathHelper.Clamp(Math.Floor(rect.X / TileWidth), 0, columns - 1);
            // Columns and rows are clamped to the level, so a view starting left of or above the
            // image starts at tile 0; the upper ones are rounded up, so a partly covered edge tile
            // is included.
            var c1 = (int)MathHelper.Clamp(Math.Ceiling(rect.Right / TileWidth), 0, columns - 1);

            var r0 = (int)MathHelper.Clamp(Math.Floor(rect.Top / TileHeight), 0, rows - 1);
            var r1 = (int)MathHelper.Clamp(Math.Ceiling(rect.Bottom / TileHeight), 0, rows - 1);

            for (int row = r0; row <= r1; row++)
            {
                for (int column = c0; column <= c1; column++)
                {
                    yield return new Tile(level, column, row);
                }
            }
        }
        else
        {
            var r0 = (int)MathHelper.Clamp(Math.Floor(rect.Top / TileHeight), 0, rows - 1);
            var r1 = (int)MathHelper.Clamp(Math.Ceiling(rect.Bottom / TileHeight), 0, rows - 1);

            var c0 = (int)MathHelper.Clamp(Math.Floor(rect.X / TileWidth), 0, columns - 1);
            var c1 = (int)MathHelper.Clamp(Math.Ceiling(rect.Right / TileWidth), 0, columns - 1);

            for (int row = r0; row <= r1; row++)
            {
                for (int column = c0; column <= c1; column++)
                {
                    yield return new Tile(level, column, row);
                }
            }
        }
    }

    public bool CurrentLevelOnly
    {
        get
        {
            return _currentLevelOnly;
        }
        set
        {
            _currentLevelOnly = value;
        }
    }

    /// <summary>
    /// rect is given in full-resolution pixels. When CurrentLevelOnly is set, only tiles of the
    /// starting level are listed.
    /// </summary>
    public IEnumerable<Tile> VisibleTilesUntilFill(Rect rect, int startingLevel)
    {
        if (CurrentLevelOnly)
        {
            double scale = ScaleAtLevel(startingLevel);
            return VisibleTiles(new Rect(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale), startingLevel);
        }
        else
        {
            // Level 0 up to the starting level, coarse first, so lower levels fill gaps before
            // finer tiles arrive. Each level gets the rectangle scaled to its own size.
            var levels = Enumerable.Range(0, startingLevel + 1);
            return levels.SelectMany( level =>
            {
                double scale = ScaleAtLevel(level);
                return VisibleTiles(new Rect(rect.X * scale, rect.Y * scale, rect.Width * scale, rect.Height * scale), level);
            });
        }
    }

    /// <summary>
    /// Crops original to insideBounds when that is not the whole image, then scales the result to
    /// the size of outsideBounds. When neither step is needed, original is returned unchanged. Both
    /// bounds are only read. For a level-9 tile 500 pixels wide cut from a 1000-pixel area, the
    /// scale is 0.5.
    /// </summary>
    BitmapSource ScaleCrop(ref Int32Rect outsideBounds, ref Int32Rect insideBounds, BitmapSource original)
    {
        var scale = outsideBounds.Width != insideBounds.Width || outsideBounds.Height != insideBounds.Height;
        var crop = insideBounds.X != 0 || insideBounds.Y != 0 || insideBounds.Width != original.PixelWidth || insideBounds.Height != original.PixelHeight;

        var current = original;

        if (crop)
        {
            current = new CroppedBitmap(current, insideBounds);
        }

        if (scale)
        {
            var transform = new ScaleTransform((double)outsideBounds.Width / insideBounds.Width, (double)outsideBounds.Height / insideBounds.Height);
            current = new TransformedBitmap(current, transform);
        }

        return current;
    }

    /// <summary>
    /// The tile is frozen, so it can be handed to other threads.
    /// </summary>
    public BitmapSource GetTileLayers(int level, int tilePositionX, int tilePositionY)
    {
        var clone = GetTileBitmap(new Tile(level, tilePositionX, tilePositionY));
        clone.Freeze();
        return clone;
    }

    public BitmapSource GetImageAtLevel(int level)
    {
        return _imageFiles[level];
    }

    /// <summary>
    /// With an image list, the tile is copied at level coordinates from that level's own image into
    /// a MemoryBitmap with 64-byte alignment and 32 × 32 tiling. Otherwise the full-resolution
    /// source is cropped to the mapped area and scaled to the tile size.
    /// </summary>
    public BitmapSource GetTileBitmap(Tile tile)
    {
        var rect = GetTileRect(tile.Level, tile.Column, tile.Row);
        var sourceRect = GetTileSourceRect(tile.Level, tile.Column, tile.Row);


        if (_imageFiles != null)
        {
            return new MemoryBitmap(_imageFiles[tile.Level], rect, 64, new Int32Size(32, 32));
        }


        return ScaleCrop(ref rect, ref sourceRect, Source);
    }

    public Size ImageSize
    {
        get
        {
            return new Size(PixelWidth, PixelHeight);
        }
    }

    /// <summary>
    /// Walks every tile of every level, coarse first, and writes each as a JPEG under a subfolder
    /// named after its level, with the file name formatted from column and row. A tile already in
    /// _tiles is reused; any other is cropped and scaled from the full-resolution source. If
    /// CurrentLevelOnly is set, only the top level is written.
    /// </summary>
    public void Export(string folderPath)
    {
        Directory.CreateDirectory(folderPath);

        foreach (var tile in VisibleTilesUntilFill(new Rect(0, 0, PixelWidth, PixelHeight), ZoomLimitLevel))
        {
            var tileIndex = GetTileIndex(tile);

            var levelFolder = Path.Combine(folderPath, tile.Level.ToString());
            Directory.CreateDirectory(levelFolder);

            var filePath = Path.Combine(levelFolder, string.Format(TileFileNameFormat, tile.Column, tile.Row));

            BitmapSource bitmap;
            if (!_tiles.TryGetValue(tileIndex, out bitmap))
            {
                var rect = GetTileRect(tile.Level, tile.Column, tile.Row);
                var sourceRect = GetTileSourceRect(tile.Level, tile.Column, tile.Row);
                bitmap = ScaleCrop(ref rect, ref sourceRect, Source);
            }

            using (var stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            {
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
            }

            GC.Collect();
            GC.Collect();
        }
    }
}
