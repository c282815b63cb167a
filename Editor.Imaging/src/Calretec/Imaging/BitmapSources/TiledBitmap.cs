/*
 * Presents a bitmap as a row-major grid of tiles made by a factory, with edge tiles cut to the
 * image size. Tiles start unloaded. EnsureTiles and WritePixels load each tile a rectangle touches
 * before use. CopyPixelsCore reads loaded tiles and, when CopyFromSourceIfMissing is set, covers
 * unloaded ones from Source or by passing 0 to IPP.Set_8u_C1R. recreate builds the grid and needs
 * factory set first; the constructors and CopyCore each assign factory and then call it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Calretec.Imaging.Helpers;

namespace Calretec.Imaging.BitmapSources;

public class TiledBitmap<Tile, TileFactory> : ChainedBitmap where Tile : IBitmapTile where TileFactory : IBitmapTileFactory<Tile>
{
    /// <summary>
    /// Row-major: the tile at column x, row y sits at x + y * TilesX.
    /// </summary>
    private Tile[] tiles;

    private int pixelWidth;

    private int pixelHeight;

    private double dpiX;

    private double dpiY;

    private int tileWidth;

    private int tileHeight;

    private int tileRows;

    private int tileColumns;

    private TileFactory factory;

    private PixelFormat pixelFormat;

    private BitmapPalette palette;

    private bool copyFromSourceIfMissing;

    /// <summary>
    /// Rounded up from bits per pixel in recreate; CopyPixelsCore uses it to turn pixel offsets
    /// into byte offsets.
    /// </summary>
    private int bytesPerPixel;

    private int stride;

    /// <summary>
    /// recreate sets this to true, so by default CopyPixelsCore covers unloaded tiles.
    /// </summary>
    public bool CopyFromSourceIfMissing
    {
        get
        {
            return copyFromSourceIfMissing;
        }
        set
        {
            copyFromSourceIfMissing = value;
        }
    }

    protected TiledBitmap()
    {
    }

    /// <summary>
    /// Size, DPI, format and palette are taken from source, which is then kept as Source for
    /// filling tiles; a tileSizeY of 0 means square tiles.
    /// </summary>
    public TiledBitmap(TileFactory factory, BitmapSource source, int tileSizeX = 256, int tileSizeY = 0, BitmapPalette palette = null)
        : this(factory, source.PixelWidth, source.PixelHeight, source.DpiX, source.DpiY, source.Format, source.Palette, tileSizeX, tileSizeY)
    {
        this.palette = Palette;
        Source = source;
    }

    public TiledBitmap(TileFactory factory, int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int tileWidth = 256, int tileHeight = 0)
    {
        this.factory = factory;
        recreate(pixelWidth, pixelHeight, dpiX, dpiY, pixelFormat, palette, tileWidth, (tileHeight == 0) ? tileWidth : tileHeight);
    }

    /// <summary>
    /// The first tile comes from the left or top edge and the last from the right or bottom edge
    /// minus one, so X 200 with width 100 covers columns 0 and 1 with 256-pixel tiles (299 / 256 =
    /// 1).
    /// </summary>
    public void EnsureTiles(Int32Rect sourceRect)
    {
        int firstColumn = sourceRect.X / TileWidth;
        int lastColumn = (sourceRect.Right() - 1) / TileWidth;
        int firstRow = sourceRect.Y / TileHeight;
        int lastRow = (sourceRect.Bottom() - 1) / TileHeight;
        for (int i = firstRow; i <= lastRow; i++)
        {
            for (int j = firstColumn; j <= lastColumn; j++)
            {
                Tile tile = GetTile(j, i);
                if (!tile.IsLoaded)
                {
                    // A tile is filled from the source only when one exists; any BitmapSource
                    // serves, a WriteableBitmap is read from its back buffer.
                    tile.Load(Source == null);
                    if (Source != null)
                    {
                        tile.WritePixels(tile.SourceRect, Source, 0, 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The stride parameter shadows the stride field, so the caller's row pitch is used for every
    /// write. Each overlap is moved to tile-local coordinates for reading, while its offset from
    /// sourceRect picks the spot in buffer: a tile at X 256 read for sourceRect X 200 at 4 bytes
    /// per pixel starts 224 bytes in. When CopyFromSourceIfMissing is off, unloaded tiles leave
    /// their part of buffer untouched.
    /// </summary>
    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        int firstColumn = sourceRect.X / TileWidth;
        int lastColumn = (sourceRect.Right() - 1) / TileWidth;
        int firstRow = sourceRect.Y / TileHeight;
        int lastRow = (sourceRect.Bottom() - 1) / TileHeight;
        for (int i = firstRow; i <= lastRow; i++)
        {
            for (int j = firstColumn; j <= lastColumn; j++)
            {
                Tile tile = GetTile(j, i);
                Int32Rect intersection = Int32RectExtensions.Intersect(sourceRect, tile.SourceRect);
                Int32Rect rect = intersection;
                int offsetX = rect.X - sourceRect.X;
                int offsetY = rect.Y - sourceRect.Y;
                rect.X -= tile.SourceRect.X;
                rect.Y -= tile.SourceRect.Y;
                nint destinationBuffer = nint.Add(buffer, offsetX * BytesPerPixel + offsetY * stride);
                if (tile.IsLoaded)
                {
                    tile.CopyPixels(rect, destinationBuffer, bufferSize, stride);
                }
                else if (CopyFromSourceIfMissing)
                {
                    if (Source != null)
                    {
                        Source.CopyPixels(intersection, destinationBuffer, bufferSize, stride);
                    }
                    else
                    {
                        // The pointer already sits at the overlap's start, so the region is given
                        // in bytes: intersection.Width * BytesPerPixel wide and
                        // intersection.Height rows.
                        IPP.Set_8u_C1R(0, destinationBuffer, stride, new Int32Rect(0, 0, intersection.Width * BytesPerPixel, intersection.Height));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only sourceRect's width and height are read. bufferRect becomes each overlap's offset from
    /// (destinationX, destinationY) and rect its offset inside the tile. Writing 300 wide at X 300
    /// with 256-pixel tiles touches columns 1 and 2; column 2 gets bufferRect.X 212 and rect.X 0.
    /// </summary>
    public void WritePixels(Int32Rect sourceRect, nint sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
    {
        Int32Rect destinationRect = new(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
        int firstColumn = destinationRect.X / TileWidth;
        int lastColumn = (destinationRect.Right() - 1) / TileWidth;
        int firstRow = destinationRect.Y / TileHeight;
        int lastRow = (destinationRect.Bottom() - 1) / TileHeight;
        for (int i = firstRow; i <= lastRow; i++)
        {
            for (int j = firstColumn; j <= lastColumn; j++)
            {
                Tile tile = GetTile(j, i);
                Int32Rect bufferRect = Int32RectExtensions.Intersect(destinationRect, tile.SourceRect);
                Int32Rect rect = bufferRect;
                bufferRect.X = rect.X - destinationRect.X;
                bufferRect.Y = rect.Y - destinationRect.Y;
                rect.X -= tile.SourceRect.X;
                rect.Y -= tile.SourceRect.Y;
                if (!tile.IsLoaded)
                {
                    // Filled from the source as EnsureTiles does; only without one is it zeroed.
                    tile.Load(Source == null);
                    if (Source != null)
                    {
                        tile.WritePixels(tile.SourceRect, Source, 0, 0);
                    }
                }
                tile.WritePixels(new Int32Rect(bufferRect.X, bufferRect.Y, bufferRect.Width, bufferRect.Height), sourceBuffer, sourceBufferSize, sourceBufferStride, rect.X, rect.Y);
            }
        }
    }

    /// <summary>
    /// Column 2, row 1 with 4 columns is tiles[6].
    /// </summary>
    public Tile GetTile(int x, int y)
    {
        return tiles[x + y * TilesX];
    }

    public int TileWidth
    {
        get
        {
            return tileWidth;
        }
    }

    public int TileHeight
    {
        get
        {
            return tileHeight;
        }
    }

    public int TilesX
    {
        get
        {
            return tileColumns;
        }
    }

    public int TilesY
    {
        get
        {
            return tileRows;
        }
    }

    public int BytesPerPixel
    {
        get
        {
            return bytesPerPixel;
        }
        set
        {
            bytesPerPixel = value;
        }
    }

    public int Stride
    {
        get
        {
            return stride;
        }
        set
        {
            stride = value;
        }
    }

    public override double DpiX => dpiX;

    public override double DpiY => dpiY;

    public override PixelFormat Format => pixelFormat;

    public override int PixelWidth => pixelWidth;

    public override int PixelHeight => pixelHeight;

    public override BitmapPalette Palette => palette;

    /// <summary>
    /// The new instance has no tiles until CopyCore runs recreate on it.
    /// </summary>
    protected override Freezable CreateInstanceCore()
    {
        return new TiledBitmap<Tile, TileFactory>();
    }

    public new TiledBitmap<Tile, TileFactory> Clone()
    {
        return (TiledBitmap<Tile, TileFactory>)base.Clone();
    }

    public new TiledBitmap<Tile, TileFactory> CloneCurrentValue()
    {
        return (TiledBitmap<Tile, TileFactory>)base.CloneCurrentValue();
    }

    /// <summary>
    /// original must be this same generic type or the cast throws. recreate resets
    /// CopyFromSourceIfMissing to true, so the original's value is restored afterwards. Tiles
    /// unloaded in the original stay unloaded in the copy.
    /// </summary>
    protected override void CopyCore(CustomBitmap original, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(original, useCurrentValue, willBeFrozen);
        var bitmap = (TiledBitmap<Tile, TileFactory>)original;
        // The copy gets its own tiles from the same factory, and each loaded tile's pixels, so a
        // write to either bitmap leaves the other as it was.
        factory = bitmap.factory;
        recreate(bitmap.pixelWidth, bitmap.pixelHeight, bitmap.dpiX, bitmap.dpiY, bitmap.pixelFormat, bitmap.palette, bitmap.tileWidth, bitmap.tileHeight);
        copyFromSourceIfMissing = bitmap.copyFromSourceIfMissing;
        stride = bitmap.stride;
        for (int i = 0; i < tiles.Length; i++)
        {
            Tile tile = bitmap.tiles[i];
            if (tile.IsLoaded)
            {
                tiles[i].Load();
                tiles[i].WritePixels(new Int32Rect(0, 0, tile.SourceRectWithOverlap.Width, tile.SourceRectWithOverlap.Height), tile, 0, 0);
            }
        }
    }

    /// <summary>
    /// Column and row counts round up: 1000 pixels at 256 gives (1000 + 255) / 256 = 4 columns, the
    /// last 232 wide. BytesPerPixel also rounds up, so 32 bits gives 4 and 1 bit gives 1.
    /// </summary>
    private void recreate(int newPixelWidth, int newPixelHeight, double newDpiX, double newDpiY, PixelFormat newPixelFormat, BitmapPalette newPalette, int newTileWidth, int newTileHeight)
    {
        CopyFromSourceIfMissing = true;
        dpiX = newDpiX;
        dpiY = newDpiY;
        pixelFormat = newPixelFormat;
        palette = newPalette;
        pixelWidth = newPixelWidth;
        pixelHeight = newPixelHeight;
        tileWidth = newTileWidth;
        tileHeight = newTileHeight;

        tileColumns = (pixelWidth + tileWidth - 1) / tileWidth;
        tileRows = (pixelHeight + tileHeight - 1) / tileHeight;
        tiles = new Tile[tileColumns * tileRows];
        BytesPerPixel = (newPixelFormat.BitsPerPixel + 7) / 8;

        for (int i = 0; i < tileRows; i++)
        {
            for (int j = 0; j < tileColumns; j++)
            {
                Int32Rect rect = new(j * TileWidth, i * TileHeight, TileWidth, TileHeight);
                rect.Width = Math.Min(rect.Width, newPixelWidth - rect.X);
                rect.Height = Math.Min(rect.Height, newPixelHeight - rect.Y);
                tiles[j + tileColumns * i] = factory.Create(rect, pixelFormat, palette);
            }
        }
    }

    /// <summary>
    /// Gets the parts of the given rectangle that are covered by loaded tiles.
    /// </summary>
    public List<Int32Rect> GetClippedTileRects(Int32Rect sourceRect)
    {
        // Holds one rectangle per loaded tile the range touches, in row-major order; the list is
        // empty when none of them is loaded.
        List<Int32Rect> list = new();
        int firstColumn = sourceRect.X / TileWidth;
        int lastColumn = (sourceRect.Right() - 1) / TileWidth;
        int firstRow = sourceRect.Y / TileHeight;
        int lastRow = (sourceRect.Bottom() - 1) / TileHeight;
        for (int i = firstRow; i <= lastRow; i++)
        {
            for (int j = firstColumn; j <= lastColumn; j++)
            {
                Tile tile = GetTile(j, i);
                if (tile.IsLoaded)
                {
                    Int32Rect value = sourceRect.Intersect(tile.SourceRect);
                    list.Add(value);
                }
            }
        }
        return list;
    }
}
