/*
 * Builds GrabCut masks for a tiled resolution pyramid from one hint mask given at a single level.
 * Each level has a full-size 8-bit buffer, and tiles are numbered globally, with per-level offsets
 * stored in _levels. When pixels are requested for another level, the hint mask is scaled to that
 * level. Each visible tile that is not yet filled gets the scaled mask plus GrabCut, under that
 * tile's own lock, and is marked in _levelFilled. Requests at the mask's own level copy the mask
 * directly, and without a mask everything is foreground. InitCache and ClearCache reset the filled
 * flags so that tiles are recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Controls;

namespace Calretec.Imaging.BitmapSources;

public partial class GrabCutCache
{
    /// <summary>
    /// Lookup tables shared by all instances and built once in the static constructor.
    /// </summary>
    private static readonly byte[] GrabMask;
    private static readonly byte[] FirstMask;
    private static readonly byte[] SecondMask;
    private static readonly byte[] FinMask;

    // values for mask
    public const byte GC_BGD    = 0;  // Black pixel - background
    public const byte GC_FGD    = 1;  // White pixel - foreground
    public const byte GC_PR_BGD = 2;  // probable background
    public const byte GC_PR_FGD = 3;  // probable foreground

    /// <summary>
    /// One lock per tile across all levels.
    /// </summary>
    private readonly object[] _objs;

    /// <summary>
    /// Guards the mask reference, the mask level and the replacement of _levelFilled.
    /// CopyPixels_8u_C1R holds it for its whole body.
    /// </summary>
    private readonly object                 _lock = new();
    /// <summary>
    /// Level at which _maskBitmap is given; -1 after ClearCache, which matches no level.
    /// </summary>
    private          int                    _maskLevel;
    private readonly int                    _tileImageWidth;
    private readonly int                    _tileImageHeight;
    private          int                    _zoomLimitLevel;
    private          int                    _tileCount;        //Anzahl der Tiles in der Pyramide
    private          IppMemoryBitmap        _maskBitmap;
    /// <summary>
    /// Colour source per level, indexed by level number and used as GrabCut input for that level's
    /// tiles.
    /// </summary>
    private readonly IppMemoryBitmap[]      _imageBitmap;
    /// <summary>
    /// Full-size label buffer per level; filled tiles stay valid in it until the flags are reset.
    /// </summary>
    private readonly IppImage[]             _levelBitmap;
    /// <summary>
    /// Indexed by global tile index; a true entry means that tile of _levelBitmap already holds its
    /// final mask.
    /// </summary>
    private          bool[]                 _levelFilled = [];
    /// <summary>
    /// Per-level caches filled by InitCachesPerLevel: the first global tile index, rows, columns
    /// and scale for each level.
    /// </summary>
    private readonly List<int>              _levels         = [];
    private readonly List<int>              _rows           = [];
    private readonly List<int>              _columns        = [];
    private readonly List<double>           _levelScales    = [];

    static GrabCutCache() {
      GrabMask  = new byte[0x100];
      FirstMask = new byte[0x100];
      SecondMask = new byte[0x100];
      FinMask   = new byte[0x100];
      for (var i = 0x00; i < 0x100; ++i)
      {
        GrabMask[i]   = (i & 1) == 0 ? GC_BGD : (byte)0xFF; // foreground (odd values) -> 255, else 0
        FirstMask[i]  = i < 0x80     ? (i == 0x00 ? GC_BGD : GC_PR_BGD) : i != 0xFF ? GC_PR_FGD : GC_FGD;
        SecondMask[i] = i < 4        ? (byte)i : GC_PR_FGD; // fin mask with GC_PR_FGD
        FinMask[i]    = i < 4        ? (byte)i : GC_PR_BGD; // fin mask with GC_PR_BGD
      }
    }


    public GrabCutCache(int width, int height, IppMemoryBitmap[] sources, int tileWidth = 256, int tileHeight = 256)
    {
      _imageBitmap      = sources;
      Width             = width;
      Height            = height;
      _tileImageWidth   = tileWidth;
      _tileImageHeight  = tileHeight;
      // For a 3000 x 2000 image, ceil(log2 3000) = 12, so levels 0..12 exist and level 12 is full
      // size.
      _zoomLimitLevel   = GetMaximumLevel(width, height);
      _levelBitmap      = new IppImage[_zoomLimitLevel + 1];

      for (var level = 0; level <= _zoomLimitLevel; level++)
      {
        var size = ImageSizeAtLevel(level);
        _levelBitmap[level] = new IppImage(size.Width, size.Height, IppFormat.ippFormat_8u_C1);
      }
      // Must run before _objs is sized, because it computes _tileCount.
      InitCachesPerLevel();
      _objs = new object[_tileCount];
      for (var i = 0; i < _tileCount; i++)
        _objs[i] = new object();
    }

    public void ClearCache() {
      lock (_lock)
      {
        // A fresh array marks every tile unfilled, and disposing the mask drops it, so later
        // requests return all-255.
        _levelFilled = new bool[_tileCount];
        _maskLevel = -1;
        _maskBitmap?.Dispose();
        _maskBitmap = null;
      }
    }

    /// <summary>
    /// Stores the mask without copying it; this cache disposes it on the next ClearCache.
    /// </summary>
    public void InitCache(int level, IppMemoryBitmap mask) {
      lock (_lock)
      {
        _levelFilled = new bool[_tileCount];
        _maskLevel   = level;
        _maskBitmap  = mask;
        var size = ImageSizeAtLevel(level);
        var cols = TilesAtLevel(level);
        var ofs  = LevelOffset(level);
      }
    }

    public void CopyPixels_8u_C1R(int level, Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        IppMemoryBitmap maskCache = null;
        lock (_lock)
        {
            maskCache = _maskBitmap;

        // Without a mask every pixel is foreground.
        if (maskCache is null)
        {
            var roi = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            IPP.Set_8u_C1R(255, buffer, stride, roi);
        }
        else if (level == _maskLevel)
        {
            // At the mask's own level the pixels are copied straight from it, at one byte per
            // pixel.
            var offset = sourceRect.X + sourceRect.Y * maskCache.Stride;
            var rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            IPP.Copy_8u_C1R(maskCache.Buffer + offset, maskCache.Stride, buffer, stride, rect);
        }
        else
        {
            var maskLevelSize = new Size(maskCache.PixelWidth, maskCache.PixelHeight);
            var currentLevelSize = ImageSizeAtLevel(level);
            // Example: a 1500 x 1000 mask read at a 3000 x 2000 level gives scale factors of 2.
            var xScale = currentLevelSize.Width / maskLevelSize.Width;
            var yScale = currentLevelSize.Height / maskLevelSize.Height;
            var maskBmp = new TransformedBitmap(maskCache, new ScaleTransform(xScale, yScale));
            var levelBuffer = _levelBitmap[level];
            var maskBuffer = new IppImage(TileWidth, TileHeight, IppFormat.ippFormat_8u_C1);

            var tiles = VisibleTiles(sourceRect, level);
            foreach (Tile tile in tiles)
            {
                var tileIndex = GetTileIndex(tile);
                var sourceTileRect = GetTileRect(tile.Level, tile.Column, tile.Row, false);

                // The per-tile lock lets different tiles be filled at the same time while a single
                // tile is computed only once.
                lock(_objs[tileIndex])
                {
                    if (!_levelFilled[tileIndex])
                    {
                        var bufOffset = sourceTileRect.X + sourceTileRect.Y * levelBuffer.Stride;
                        maskBmp.CopyPixels(sourceTileRect, levelBuffer.Buffer + bufOffset,
                            levelBuffer.BufferSize,
                            levelBuffer.Stride);
                        // GrabCut is limited to this tile's rectangle with four iterations, using
                        // the source bitmap of the same level.
                        ApplyGrabCut(levelBuffer, _imageBitmap[level], sourceTileRect, 4);
                        _levelFilled[tileIndex] = true;
                    }
                }
            }
            maskBuffer.Dispose();

            // The requested rectangle is copied from the level buffer after its tiles have been
            // ensured.
            var offset = sourceRect.X + sourceRect.Y * levelBuffer.Stride;

            var rect = new Int32Rect(0, 0, sourceRect.Width, sourceRect.Height);
            IPP.Copy_8u_C1R(levelBuffer.Buffer + offset, levelBuffer.Stride, buffer, stride, rect);
        }
        }
    }

    /// <summary>
    /// Converts gray mask values in roi into GrabCut labels, decides from their histogram whether
    /// GrabCut must run, and leaves 0/255 in the image.
    /// </summary>
    private void ApplyGrabCut(IppImage image, IppMemoryBitmap sourceBitmap, Int32Rect roi, int iterations) {
      // image muss einkanalig sein
      this.MapPixels(image, FirstMask, roi);

      int[] hist = new int[4];
      var histGcHandle = GCHandle.Alloc(hist, GCHandleType.Pinned);
      IPP.Histogram_8u_C1R(image, image.Stride, roi, histGcHandle.AddrOfPinnedObject(), nint.Zero, 5, 0.0f, 4.0f, true);
      histGcHandle.Free();

      int sum = roi.Width * roi.Height;
      var useGrabCut = true;
      // This branch only acts on values outside 0–3; the rules for picking the fill label match
      // GrabCutBitmap.
      if (hist.Sum() != sum) {
        if (hist[GC_BGD] == 0 && hist[GC_FGD] == 0)
        {
          useGrabCut = false;
        }
        else if (hist[GC_BGD] > hist[GC_FGD])
          this.MapPixels(image, SecondMask, roi);
        else
          this.MapPixels(image, FinMask, roi);

        hist = new int[4];
        histGcHandle = GCHandle.Alloc(hist, GCHandleType.Pinned);
        IPP.Histogram_8u_C1R(image, image.Stride, roi,
                             histGcHandle.AddrOfPinnedObject(), nint.Zero,
                             5, 0.0f, 4.0f, true);
        histGcHandle.Free();
      }

      // Nearly all background within 5 pixels: the roi is zeroed when probable labels exist, and
      // GrabCut is skipped.
      if (hist[GC_BGD] + hist[GC_PR_BGD] >= sum - 5)
      {
        if (hist[GC_PR_BGD] != 0 || hist[GC_PR_FGD] != 0)
          IPP.Set_8u_C1R(GC_BGD, image, image.Stride, roi);
        useGrabCut = false;
      }
      else if (hist[GC_FGD] + hist[GC_PR_FGD] >= sum - 5)
      {
        // Nearly all foreground: the roi becomes 255.
        IPP.Set_8u_C1R(255, image, image.Stride, roi);
        useGrabCut = false;
      }
      else if (hist[GC_BGD] + hist[GC_FGD] == sum) {
        // With only definite labels, they are mapped directly to 0/255 without GrabCut.
        this.MapPixels(image, GrabMask, roi);
        useGrabCut = false;
      }
      if (!useGrabCut)
          return;

      // An Rgb24 source is segmented directly, from its own buffer.
      if (sourceBitmap.Format == PixelFormats.Rgb24)
      {
          CV.GrabCut_8u_C3C1R(sourceBitmap.Buffer, sourceBitmap.Stride, image.Buffer, image.Stride, roi, iterations);
          this.MapPixels(image, GrabMask, roi);
          return;
      }

        var tempSource = new IppImage(roi.Width, roi.Height, IppFormat.ippFormat_8u_C3);
        // Other sources are addressed as four bytes per pixel; the mask is addressed as one byte
        // per pixel.
        var bitmapOffset = roi.X * 4 + roi.Y * sourceBitmap.Stride;
        var imageOffset = roi.X + roi.Y * image.Stride;

        var tmpRoi = new Int32Rect(0, 0, roi.Width, roi.Height);

        // Copies the first three channels of each pixel into a tightly packed temporary image
        // whose origin is the roi.
        IPP.Copy_8u_AC4C3R(sourceBitmap.Buffer + bitmapOffset, sourceBitmap.Stride, tempSource, tempSource.Stride, tmpRoi);

        //schnittmaske (um Hintergrund zu entfernen)
        CV.GrabCut_8u_C3C1R(tempSource, tempSource.Stride, image.Buffer + imageOffset, image.Stride, tmpRoi, iterations);
        // The temporary image is released before the labels are mapped to 0/255.
        tempSource.Dispose();
        this.MapPixels(image, GrabMask, roi);
    }
    public bool IsEmpty => _maskBitmap is null;

    /// <summary>
    /// Number of halvings needed to bring the larger side down to one pixel, rounded up.
    /// </summary>
    public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
        => (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2));

    /// <summary>
    /// Uses the cached scale once InitCachesPerLevel has filled it; until then each level halves
    /// the size: 0.5^(zoomLimit - level).
    /// </summary>
    public double ScaleAtLevel(int level)
    {
        if (_levelScales.Count > level)
            return _levelScales[level];

        return Math.Pow(0.5, _zoomLimitLevel - level);
    }

    public Int32Size ImageSizeAtLevel(int level)
    {
        var scale = ScaleAtLevel(level);
        return new Int32Size((int)Math.Ceiling(Width * scale),
                    (int)Math.Ceiling(Height * scale));
    }

    /// <summary>
    /// The column and row counts fall back to computing from the level size until the caches hold
    /// that level.
    /// </summary>
    public int ColumnsAtLevel(int level)
    {
        if (_columns.Count > level)
            return _columns[level];

        return (int)Math.Ceiling(ImageSizeAtLevel(level).Width / (double)TileWidth);
    }

    public int RowsAtLevel(int level)
    {
        if (_rows.Count > level)
            return _rows[level];

        return (int)Math.Ceiling(ImageSizeAtLevel(level).Height / (double)TileHeight);
    }

    public int TilesAtLevel(int level)
        => ColumnsAtLevel(level) * RowsAtLevel(level);

    /// <summary>
    /// Example with level limit 12: zoom 0.25 gives 12 + (-2) = 10; zoom 0.3 gives log2 of -1.74,
    /// truncated to -1, so level 11.
    /// </summary>
    public int GetLevel(double zoomFactor)
    {
        return int.Clamp(_zoomLimitLevel + (int)Math.Log(zoomFactor, 2), 0, this.ZoomLimitLevel);
    }

    /// <summary>
    /// Walks down from the top level to the first one whose start offset is not above index. With
    /// offsets 0, 1, 2, 6, index 4 gives level 2; negative indices give 0.
    /// </summary>
    public int LevelFromIndex(int index)
    {
        int level;
        for (level = _levels.Count - 1; level > 0 && _levels[level] > index; level--)
        {
        }
        return level;
    }

    public Point GetTilePosition(int column, int row)
    {
        // The overlap is subtracted only away from the first column or row; with the zero overlaps
        // below, positions are plain multiples of the tile size.
        var overlapX = column == 0 ? 0 : TileOverlapX;
        var overlapY = row    == 0 ? 0 : TileOverlapY;
        return new Point(column * TileWidth - overlapX, row * TileHeight - overlapY);
    }

    /// <summary>
    /// Inverse of GetTileIndex, using the same row-major or column-major choice.
    /// </summary>
    public Tile TileFromIndex(int index)
    {
        var level = LevelFromIndex(index);
        var rows = RowsAtLevel(level);
        var columns = ColumnsAtLevel(level);
        var offset = LevelOffset(level);
        int row;
        int column;
        index -= offset;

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
        return new Tile(level, column, row);
    }

    public int LevelOffset(int level)
        => _levels[level];

    /// <summary>
    /// Levels are added in order, so each ScaleAtLevel, RowsAtLevel and ColumnsAtLevel call
    /// computes before its cache entry exists.
    /// </summary>
    private void InitCachesPerLevel()
    {
      var total = 0;
        for (var i = 0; i <= _zoomLimitLevel; i++)
        {
            _levels.Add(total);
            _levelScales.Add(ScaleAtLevel(i));
            _rows.Add(RowsAtLevel(i));
            _columns.Add(ColumnsAtLevel(i));
            total += TilesAtLevel(i);
        }
        _tileCount = total;
    }

    public int TotalTileCount
        => _tileCount;

    public int ZoomLimitLevel
        => _zoomLimitLevel;

    /// <summary>
    /// Row-major when a level has more columns than rows, else column-major. Example: 3 columns, 2
    /// rows and offset 10 put column 2, row 1 at 10 + 3 * 1 + 2 = 15.
    /// </summary>
    public int GetTileIndex(Tile tile)
    {
        var rowCount    = RowsAtLevel(tile.Level);
        var columnCount = ColumnsAtLevel(tile.Level);
        var offset      = LevelOffset(tile.Level);
        return columnCount > rowCount
            ? offset + columnCount * tile.Row + tile.Column
            : offset + rowCount * tile.Column + tile.Row;
    }

    /// <summary>
    /// Rectangles are clipped at the level's right and bottom edges. Example: at level width 600
    /// with 256-pixel tiles, tx 2 starts at 512 and is 88 wide.
    /// </summary>
    public Int32Rect GetTileRect(int tileLevel, int tx, int ty, bool ignoreOverlap = false)
    {
        var levelSize = ImageSizeAtLevel(tileLevel);
        var scale     = 1.0 / ScaleAtLevel(tileLevel);

        var roi = new Int32Rect(tx * TileWidth, ty * TileHeight, TileWidth, TileHeight);
        if (!ignoreOverlap) roi = roi.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
        roi.Width  = Math.Min(roi.Width,  levelSize.Width  - roi.X);
        roi.Height = Math.Min(roi.Height, levelSize.Height - roi.Y);
        return roi;
    }

    /// <summary>
    /// Größe der Kacheln
    /// </summary>
    public int TileWidth => _tileImageWidth;

    /// <summary>
    /// Größe der Kacheln
    /// </summary>
    public int TileHeight => _tileImageHeight;

    /// <summary>
    /// Sourcebreite in Pixel
    /// </summary>
    public int Width { get; private set; }

    /// <summary>
    /// Sourcehöhe in Pixel
    /// </summary>
    public int Height { get; private set; }

    /// <summary>
    /// Overlap is fixed at zero, so inflating by it leaves tile rectangles unchanged.
    /// </summary>
    public int TileOverlapX => 0;

    public int TileOverlapY => 0;

    public IEnumerable<Tile> VisibleTiles(Int32Rect rect, int level)
    {
        // The rect is already in pixels of this level; origin, width and height are kept.
        foreach (var p in GetTiles(new Rect(rect.X, rect.Y, rect.Width, rect.Height)))
        {
            yield return new Tile(level, (int)p.X, (int)p.Y);
        }
    }

    /// <summary>
    /// The end column and row are rounded up and exclusive. Example: X 200, width 100 on 256-pixel
    /// tiles gives floor(200/256) = 0 to ceil(300/256) = 2, so columns 0 and 1.
    /// </summary>
    private IEnumerable<Point> GetTiles(Rect b)
    {
        var firstCol = (int)(b.Left / TileWidth);
        var lastCol  = (int)Math.Ceiling(b.Right / TileWidth);
        var firstRow = (int)(b.Top / TileHeight);
        var lastRow  = (int)Math.Ceiling(b.Bottom / TileHeight);

        for (var row = firstRow; row < lastRow; row++)
        {
            for (var col = firstCol; col < lastCol; col++)
                yield return (new Point(col, row));
        }
    }

    /// <summary>
    /// An empty default roi maps the whole image rather than nothing.
    /// </summary>
    private unsafe void MapPixels(IppImage image, byte[] lut, Int32Rect roi = default)
    {
        if (roi == default)
            roi = image.Bounds;
        for (int y = 0; y < roi.Height; y++)
        {
            byte* ptrImg = (byte*)image.GetBuffer(roi.X, roi.Y + y);
            for (int x = 0; x < roi.Width; x++, ptrImg++)
            {
                *ptrImg = lut[*ptrImg];
            }
        }
    }
    private unsafe void MapPixels(IppImage source, IppImage target, byte[] lut, Int32Rect roi = default)
    {
      if (roi == default)
        roi = source.Bounds;
      for (var y = 0; y < roi.Height; y++) {
        var ptrSrc = (byte*)source.GetBuffer(roi.X, roi.Y + y);
        var ptrTrg = (byte*)target.GetBuffer(roi.X, roi.Y + y);
        for (var x = 0; x < roi.Width; x++)
          *ptrTrg++ = lut[*ptrSrc++];
      }
    }
}
