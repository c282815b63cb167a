/*
 * Serves a bitmap's pixels through a grid of overlapping tiles, each a frozen in-memory copy of a
 * cropped region of Source. Tiles live in a cache of at most 100 entries keyed by row-major index
 * and evicted in insertion order. OnLoad fills the cache in the constructor, OnDemand fills it as
 * CopyPixelsCore asks for tiles, and other options read uncached regions straight from Source.
 * CopyPixelsCore walks every tile a requested rectangle touches and copies each intersection to
 * its offset in the caller's buffer. Geometry helpers map between tile indices, grid positions and
 * overlapped source rectangles.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Controls;

namespace Calretec.Imaging.BitmapSources;

/// <summary>
/// Bitmap source split into overlapping tiles that are cached and copied per block.
/// </summary>
public class BlockBitmap : ChainedBitmap, ITileSource2
{
    /// <summary>
    /// Geometry and format are kept in fields filled by Init, so both the sizes-only constructor
    /// and CopyCore can reproduce them without reading a source.
    /// </summary>
    private int pixelWidth;
    private int pixelHeight;
    private double dpiX;
    private double dpiY;
    private PixelFormat pixelFormat;
    private BitmapPalette palette;
    private int tileWidth;
    private int tileHeight;
    private int tileOverlapX;
    private int tileOverlapY;
    private int columns;
    private int rows;

    /// <summary>
    /// Keyed by row * Columns + column; holds at most 100 tiles.
    /// </summary>
    private Dictionary<int, BitmapSource> tilesCache = new Dictionary<int, BitmapSource>();
    /// <summary>
    /// Records tile ids in insertion order; CacheTile evicts from its front.
    /// </summary>
    private readonly Queue<int> tilesCacheOrder = new Queue<int>(100);
	/// <summary>
	/// Static, so one lock serializes cache access for every BlockBitmap instance.
	/// </summary>
	private static readonly object _cacheLock = new();

	/// <summary>
	/// Used by CreateInstanceCore; CopyCore fills in the state afterwards.
	/// </summary>
	protected BlockBitmap() { }
	public BlockBitmap(BitmapSource source, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY, BitmapCacheOption cacheOption)
        : this(source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY, source.Format, source.Palette, tileWidth, tileHeight, tileOverlapX, tileOverlapY, cacheOption)
    {
        this.Source = source;

        // OnLoad fills the cache from every tile while Source is available, then the source is
        // dropped only if every tile stayed cached.
        if (CacheOption == BitmapCacheOption.OnLoad)
        {
            // For the full image, GetTiles yields exactly Columns by Rows grid origins, so each
            // tile is visited once.
            foreach (Tile2 tile in VisibleTiles(new Rect(0, 0, PixelWidth, PixelHeight)))
            {
                var tileSource = GetTileLayers(tile.Column, tile.Row);
                CacheTile(tile.Row * Columns + tile.Column, tileSource);
            }
        }

        // The cache holds at most 100 tiles, so a grid with more tiles, say 11 by 10, keeps
        // Source.
        if (CacheOption == BitmapCacheOption.OnLoad && tilesCache.Count == Columns * Rows) this.Source = null;
    }

    public BlockBitmap(BitmapSource source, int tileSize, int tileOverlap, BitmapCacheOption cacheOption)
        : this(source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY, source.Format, source.Palette, tileSize, tileSize, tileOverlap, tileOverlap, cacheOption)
    {
        this.Source = source;

        if (CacheOption == BitmapCacheOption.OnLoad)
        {
            foreach (Tile2 tile in VisibleTiles(new Rect(0, 0, PixelWidth, PixelHeight)))
            {
                var tileSource = GetTileLayers(tile.Column, tile.Row);
                CacheTile(tile.Row * Columns + tile.Column, tileSource);
            }
        }

        if (CacheOption == BitmapCacheOption.OnLoad && tilesCache.Count == Columns * Rows) this.Source = null;
    }

    public BlockBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY, BitmapCacheOption cacheOption)
    {
        // Source is left unset here; the other constructors assign it after this runs, and tiles
        // not yet cached are read from Source.
        this.CacheOption = cacheOption;

        Init(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, tileWidth, tileHeight, tileOverlapX, tileOverlapY);
    }

    public BitmapCacheOption CacheOption { get; set; } = BitmapCacheOption.None;

    private void Init(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int tileWidth, int tileHeight, int tileOverlapX, int tileOverlapY)
    {
        CopyFromSourceIfMissing = true;

        this.dpiX = dpiX;
        this.dpiY = dpiY;
        this.pixelFormat = pixelFormat;
        this.palette = palette;

        this.pixelWidth = pixelWidth;
        this.pixelHeight = pixelHeight;
        this.tileWidth = tileWidth;
        this.tileHeight = tileHeight;
        // Ceiling division: 1000 pixels with 256-pixel tiles gives 4 columns, the last one
        // partial.
        columns = (this.pixelWidth + this.tileWidth - 1) / this.tileWidth;
        rows = (this.pixelHeight + this.tileHeight - 1) / this.tileHeight;
        this.tileOverlapX = tileOverlapX;
        this.tileOverlapY = tileOverlapY;
        // Rounds bits up to whole bytes, so 32 bits gives 4 and 1 bit gives 1; CopyPixelsCore uses
        // it to turn pixel offsets into buffer offsets.
        BytesPerPixel = (pixelFormat.BitsPerPixel + 7) / 8;
    }

    /// <summary>
    /// If the id is already cached, the stored tile is returned and the passed source is discarded,
    /// so the return value is the tile actually kept.
    /// </summary>
    public BitmapSource CacheTile(int tileId, BitmapSource source)
    {
        lock (_cacheLock)
        {
            // The lookup runs inside the lock, so only one caller can miss and reach Add.
            if (tilesCache.ContainsKey(tileId)) return tilesCache[tileId];
            // At 100 entries the oldest inserted id is dropped, however recently it was read.
            if (tilesCacheOrder.Count >= 100)
            {
                var oldKey = tilesCacheOrder.Dequeue();
                tilesCache.Remove(oldKey);
            }

            tilesCacheOrder.Enqueue(tileId);
            tilesCache.Add(tileId, source);
        }

        return source;
    }

    private BitmapSource GetCachedTile(int tileId)
    {
        lock (_cacheLock)
        {
            if (tilesCache.ContainsKey(tileId)) return tilesCache[tileId];
        }
        return null;
    }

    /// <summary>
    /// Builds and caches the tile at the given column and row unless it is already cached.
    /// </summary>
    public void EnsureTile(int tileX, int tileY)
    {
        int tileId = tileY * Columns + tileX;

        if (GetCachedTile(tileId) != null) return;

        var tileBitmap = GetTileLayers(tileX, tileY);

        CacheTile(tileId, tileBitmap);
    }
	/// <summary>
	/// Same as above for a row-major index: with 4 columns, index 9 is column 1, row 2.
	/// </summary>
	public void EnsureTile(int tileIndex)
	{
		int tileY = tileIndex / Columns;
		int tileX = tileIndex % Columns;
        if (GetCachedTile(tileIndex) != null) return;

        var tileBitmap = GetTileLayers(tileX, tileY);

        CacheTile(tileIndex, tileBitmap);
	}

	/// <summary>
	/// Returns the cached tile, or else crops Source to the tile's overlapped rectangle and copies
	/// it into a frozen MemoryBitmap. This method never adds to the cache itself; callers do.
	/// </summary>
	public BitmapSource GetTileLayers(int tileX, int tileY)
    {
        var cachedTile = GetCachedTile(tileX + tileY * Columns);
		if (cachedTile != null)
			return cachedTile;

		var tileBitmap = new MemoryBitmap(new CroppedBitmap(Source, GetTileSourceRect(tileX, tileY)), 64);
        tileBitmap.Freeze();

        return tileBitmap;
    }

    [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        // The tile range comes from the grid without overlap: with TileWidth 256, a rect from x
        // 300 of width 300 covers columns 300/256 = 1 through 599/256 = 2.
        int columnStart = sourceRect.X / TileWidth;
        int columnEnd = (sourceRect.Right() - 1) / TileWidth;
        int rowStart = sourceRect.Y / TileHeight;
        int rowEnd = (sourceRect.Bottom() - 1) / TileHeight;

        for (int row = rowStart; row <= rowEnd; row++)
        {
            for (int col = columnStart; col <= columnEnd; col++)
            {
                int tileId = row * Columns + col;
                var tileSourceRect = GetTileSourceRect(col, row);
                // Each tile contributes only where its overlapped source rectangle meets the
                // request.
                var cropRect = sourceRect.Intersect(tileSourceRect);

                var tileRect = cropRect;
                // x and y locate the piece inside the caller's buffer, relative to the request's
                // origin.
                int x = tileRect.X - sourceRect.X;
                int y = tileRect.Y - sourceRect.Y;

                // Converts the piece to the tile's own coordinates: column 1 with overlap 8 starts
                // at 248, so image x 300 becomes tile x 52.
                tileRect.X -= tileSourceRect.X;
                tileRect.Y -= tileSourceRect.Y;

                nint displacedBuffer = buffer + x * BytesPerPixel + y * stride;
                var tileBitmap = GetCachedTile(tileId);
                // Only OnDemand builds missing tiles here; with other options a missing tile falls
                // back to Source.
                if (tileBitmap == null && CacheOption == BitmapCacheOption.OnDemand)
                {
                    tileBitmap = GetTileLayers(col, row);
                    CacheTile(tileId, tileBitmap);
                }

                if (tileBitmap == null)
                {
                    // cropRect is still in image coordinates, matching Source.
                    Source.CopyPixels(cropRect, displacedBuffer, bufferSize, stride);
                }
                else
                {
                    tileBitmap.CopyPixels(tileRect, displacedBuffer, bufferSize, stride);
                }
            }
        }
    }

    public bool CopyFromSourceIfMissing { get; set; }

	/// <summary>
	/// Row-major index, the same formula used for cache keys.
	/// </summary>
	public int GetTileIndex(Tile2 tile)
	{
		return Columns * tile.Row + tile.Column;
	}
	/// <summary>
	/// Inverse of GetTileIndex; Tile2 takes column first, then row.
	/// </summary>
	public Tile2 TileFromIndex(int index)
	{
		int row = index / Columns;

		return new Tile2(index - row * Columns, row);
	}

	public Point GetTilePosition(int column, int row)
    {
        // Tiles after the first column or row start TileOverlap pixels earlier, so neighbors share
        // a strip.
        int offsetX = column == 0 ? 0 : TileOverlapX;
        int offsetY = row == 0 ? 0 : TileOverlapY;
        
        return new Point(column * TileWidth - offsetX, row * TileHeight - offsetY);
    }

    /// <summary>
    /// Same rectangle as GetTileSourceRect, returned as a Rect.
    /// </summary>
    public Rect GetTileRect(int column, int row)
    {
        int offsetX = column == 0 ? 0 : TileOverlapX;
        int offsetY = row == 0 ? 0 : TileOverlapY;
        
        int x = column * TileWidth - offsetX;
        int y = row * TileHeight - offsetY;
        
        int width = Math.Min(PixelWidth - x, TileWidth + TileOverlapX);
        int height = Math.Min(PixelHeight - y, TileHeight + TileOverlapY);
        
        return new Rect(x, y, width, height);
    }

    public int TileWidth => tileWidth;
    public int TileHeight => tileHeight;
    public int Columns => columns;
    public int Rows => rows;
    public int TileOverlapX => tileOverlapX;
    public int TileOverlapY => tileOverlapY;
    public int BytesPerPixel { get; private set; }

    public override double DpiX => dpiX;
    public override double DpiY => dpiY;
    public override PixelFormat Format => pixelFormat;
    public override int PixelWidth => pixelWidth;
    public override int PixelHeight => pixelHeight;
    public override BitmapPalette Palette => null;

    /// <summary>
    /// Freezable cloning creates an empty instance here, and CopyCore then copies the state into
    /// it.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new BlockBitmap();
    }

    /// <summary>
    /// Hides the base Clone to return the typed copy.
    /// </summary>
    public new BlockBitmap Clone()
    {
        return (BlockBitmap)base.Clone();
    }

    public new BlockBitmap CloneCurrentValue()
    {
        return (BlockBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // CacheOption and the geometry are copied here; the cached tiles are not.
        var other = (BlockBitmap)sourceBitmap;
        CacheOption = other.CacheOption;
        Init(other.pixelWidth, other.pixelHeight, other.dpiX, other.dpiY, other.pixelFormat, other.palette, other.tileWidth, other.tileHeight, other.tileOverlapX, other.tileOverlapY);
        CopyFromSourceIfMissing = other.CopyFromSourceIfMissing;
    }

    public Int32Rect GetTileSourceRect(int column, int row)
    {
        int offsetX = column == 0 ? 0 : TileOverlapX;
        int offsetY = row == 0 ? 0 : TileOverlapY;
        
        int x = column * TileWidth - offsetX;
        int y = row * TileHeight - offsetY;
        
        // With PixelWidth 1000, TileWidth 256 and overlap 8, column 0 spans 0..264 and column 1
        // spans 248..512. Column 3 starts at 760 and is clamped to 240 wide.
        int width = Math.Min(PixelWidth - x, TileWidth + TileOverlapX);
        int height = Math.Min(PixelHeight - y, TileHeight + TileOverlapY);
        
        return new Int32Rect(x, y, width, height);
    }

	/// <summary>
	/// Maps each grid origin from GetTiles to a column and row by dividing by the tile size; the
	/// origins are multiples of the tile size, so the quotients are whole numbers.
	/// </summary>
	public IEnumerable<Tile2> VisibleTiles(Rect rectangle)
	{
		foreach (Point point in GetTiles(rectangle))
		{
			yield return new Tile2((int)Math.Round(point.X / TileWidth), (int)Math.Round(point.Y / TileHeight));
		}
	}

	/// <summary>
	/// Snaps the left and top edges to the tile grid with FloorToInt and steps one tile at a time
	/// until past Right and Bottom. With TileWidth 256, a rect spanning x 300..700 yields x 256 and
	/// 512. Results are not clipped to the image.
	/// </summary>
	private IEnumerable<Point> GetTiles(Rect rectangle)
	{
		int left = System.MathHelper.FloorToInt(rectangle.Left / TileWidth) * TileWidth;
		int top = System.MathHelper.FloorToInt(rectangle.Top / TileHeight) * TileHeight;

		for (var y = top; y < rectangle.Bottom; y += TileHeight)
		{
			for (var x = left; x < rectangle.Right; x += TileWidth)
			{
				yield return new Point(x, y);
			}
		}
	}
}
