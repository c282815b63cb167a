/*
 * Maps an image onto a pyramid of levels, with level MaxLevel at full size and each lower level at
 * half the scale, and gives every tile of every level one global index. Both constructors fix the
 * per-level sizes, then Initialize walks the levels upward to cache rows, columns and scale and to
 * record where each level's indexes start. TileFromIndex and IndexFromTile convert between that
 * index and a level, column and row using those caches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace Calretec.Imaging.BitmapSources;
public partial class TileManager
{
    /// <summary>
    /// Image size per level, indexed by level; once a constructor sets it, ImageSizeAtLevel reads
    /// sizes from here instead of computing them.
    /// </summary>
    private List<Int32Size> usingTilesList;

    /// <summary>
    /// Start index of each level: the tile count of all lower levels, so 0 for level 0.
    /// </summary>
    private List<int> levelOffsets = new();

    /// <summary>
    /// This and the next two lists are caches; the *AtLevel methods read them once a level is
    /// present and compute the value otherwise.
    /// </summary>
    private List<int> rowsPerLevel = new();

    private List<int> columnsPerLevel = new();

    private List<double> scalesPerLevel = new();

    private int tileCount;

    public int TileOverlapX
    {
        get;
        private set;
    }

    public int TileOverlapY
    {
        get;
        private set;
    }

    public int Width
    {
        get;
        private set;
    }

    public int Height
    {
        get;
        private set;
    }

    public int TileWidth
    {
        get;
        private set;
    }

    public int TileHeight
    {
        get;
        private set;
    }

    public int MaxLevel
    {
        get;
        private set;
    }

    public int LevelCount => MaxLevel + 1;

    public int TileCount => tileCount;

    /// <summary>
    /// At level i each list holds i entries, so the *AtLevel calls compute the value before it is
    /// cached; levels must therefore go in increasing order.
    /// </summary>
    private void Initialize()
    {
        int offset = 0;
        for (int i = 0; i <= MaxLevel; i++)
        {
            levelOffsets.Add(offset);
            scalesPerLevel.Add(ScaleAtLevel(i));
            rowsPerLevel.Add(RowsAtLevel(i));
            columnsPerLevel.Add(ColumnsAtLevel(i));
            offset += TilesAtLevel(i);
        }
        tileCount = offset;
    }

    /// <summary>
    /// usingTilesList is still null here, so ImageSizeAtLevel computes sizes from the scale:
    /// 1000x600 gives MaxLevel 10, level 9 at 500x300 and level 0 at 1x1. A tileHeight of 0 or less
    /// means square tiles.
    /// </summary>
    public TileManager(int width, int height, int tileWidth, int tileHeight = 0, int tileOverlapX = 0, int tileOverlapY = 0)
    {
        Width = width;
        Height = height;
        TileWidth = tileWidth;
        TileHeight = ((tileHeight > 0) ? tileHeight : tileWidth);
        TileOverlapX = tileOverlapX;
        TileOverlapY = tileOverlapY;
        MaxLevel = GetMaximumLevel(width, height);
        List<Int32Size> sizes = new(MaxLevel + 1);
        for (int i = 0; i <= MaxLevel; i++)
        {
            sizes.Add(ImageSizeAtLevel(i));
        }
        usingTilesList = sizes;
        Initialize();
    }

    /// <summary>
    /// Sizes come lowest level first and the last one gives Width and Height, so at least one is
    /// needed; scales still halve per level, independent of these sizes.
    /// </summary>
    public TileManager(IList<Int32Size> sizes, int tileWidth, int tileHeight = 0, int tileOverlapX = 0, int tileOverlapY = 0)
    {
        usingTilesList = new(sizes);
        MaxLevel = sizes.Count - 1;
        Width = sizes[MaxLevel].Width;
        Height = sizes[MaxLevel].Height;
        TileWidth = tileWidth;
        TileHeight = ((tileHeight > 0) ? tileHeight : tileWidth);
        TileOverlapX = tileOverlapX;
        TileOverlapY = tileOverlapY;
        Initialize();
        for (int i = 0; i < tileCount; i++)
        {
            Tile tile = TileFromIndex(i);
            IndexFromTile(tile.Level, tile.Column, tile.Row);
        }
    }

    public Int32Size ImageSizeAtLevel(int level)
    {
        if (usingTilesList != null)
        {
            return new(usingTilesList[level].Width, usingTilesList[level].Height);
        }
        double scale = ScaleAtLevel(level);
        return new((int)Math.Ceiling(Width * scale), (int)Math.Ceiling(Height * scale));
    }

    public double ScaleAtLevel(int level)
    {
        if (scalesPerLevel.Count > level)
        {
            return scalesPerLevel[level];
        }
        return Math.Pow(0.5, MaxLevel - level);
    }

    /// <summary>
    /// Rounds up so the edge gets a partial tile: 1000 pixels at TileWidth 256 is 3.9, so 4
    /// columns.
    /// </summary>
    public int ColumnsAtLevel(int level)
    {
        if (columnsPerLevel.Count > level)
        {
            return columnsPerLevel[level];
        }
        return (int)Math.Ceiling(ImageSizeAtLevel(level).Width / (double)TileWidth);
    }

    public int RowsAtLevel(int level)
    {
        if (rowsPerLevel.Count > level)
        {
            return rowsPerLevel[level];
        }
        return (int)Math.Ceiling(ImageSizeAtLevel(level).Height / (double)TileHeight);
    }

    public int TilesAtLevel(int level)
    {
        return ColumnsAtLevel(level) * RowsAtLevel(level);
    }

    /// <summary>
    /// The log2 is truncated toward zero, so zoom 0.3 (about -1.74) gives MaxLevel - 1 before the
    /// sum goes to IntHelper.Clamp with bounds 0 and MaxLevel.
    /// </summary>
    public int GetLevel(double zoomFactor)
    {
        return IntHelper.Clamp(
            MaxLevel 
            + (int)Math.Log(zoomFactor, 2.0)
            , 0, MaxLevel);
    }

    /// <summary>
    /// Takes the highest level whose start is not above the index, with level 0 as the fallback.
    /// For 1000x600 with 256-pixel tiles, levels 0 to 9 start at 0 to 9 and level 10 at 13, so
    /// index 14 is level 10.
    /// </summary>
    public int LevelFromIndex(int index)
    {
        int level;
        for (level = levelOffsets.Count - 1; level > 0 && levelOffsets[level] > index; level--)
        {
        }
        return level;
    }

    /// <summary>
    /// 1000 gives log2 9.97, rounded up to 10; a 1x1 image gives 0.
    /// </summary>
    public static int GetMaximumLevel(int pixelWidth, int pixelHeight)
    {
        return (int)Math.Ceiling(Math.Log(Math.Max(pixelWidth, pixelHeight), 2.0));
    }

    /// <summary>
    /// Cuts the tile at the level's right and bottom edges: at width 1000, column 3 starts at 768
    /// and is 232 wide. With overlap and clipToBounds, a negative X or Y moves to 0, the size
    /// shrinks by the same amount, and the far edges are cut again.
    /// </summary>
    public Int32Rect GetTileRect(int tileLevel, int tx, int ty, bool withOverlap, bool clipToBounds = true)
    {
        Int32Size levelSize = ImageSizeAtLevel(tileLevel);
        _ = 1.0 / ScaleAtLevel(tileLevel);
        Int32Rect result = new(tx * TileWidth, ty * TileHeight, TileWidth, TileHeight);
        result.Width = Math.Min(result.Width, levelSize.Width - result.X);
        result.Height = Math.Min(result.Height, levelSize.Height - result.Y);
        if (withOverlap)
        {
            result = result.Inflate(TileOverlapX, TileOverlapY, TileOverlapX, TileOverlapY);
            if (clipToBounds)
            {
                int clippedX = Math.Max(result.X, 0);
                int clippedY = Math.Max(result.Y, 0);
                result.Width -= clippedX - result.X;
                result.Height -= clippedY - result.Y;
                result.X = clippedX;
                result.Y = clippedY;
                result.Width = Math.Min(result.Width, levelSize.Width - result.X);
                result.Height = Math.Min(result.Height, levelSize.Height - result.Y);
            }
        }
        return result;
    }

    /// <summary>
    /// With clipToBounds, SafeInflate gets the level's full rectangle and reports the border it
    /// used; otherwise the desired border is reported as is.
    /// </summary>
    public Int32Rect GetTileRect(int tileLevel, int tx, int ty, Int32Thickness desiredBorderSize, out Int32Thickness actualBorderSize, bool clipToBounds = true)
    {
        Int32Size levelSize = ImageSizeAtLevel(tileLevel);
        _ = 1.0 / ScaleAtLevel(tileLevel);
        Int32Rect tileRect = new(tx * TileWidth, ty * TileHeight, TileWidth, TileHeight);
        tileRect.Width = Math.Min(tileRect.Width, levelSize.Width - tileRect.X);
        tileRect.Height = Math.Min(tileRect.Height, levelSize.Height - tileRect.Y);
        Int32Rect result;
        if (clipToBounds)
        {
            result = tileRect.SafeInflate(desiredBorderSize, levelSize.AsRect(), out actualBorderSize);
        }
        else
        {
            result = tileRect.Inflate(desiredBorderSize);
            actualBorderSize = desiredBorderSize;
        }
        return result;
    }

    /// <summary>
    /// A level with more columns than rows is numbered row by row, otherwise column by column.
    /// Index 14 is local index 1 at level 10 (4 columns, 3 rows), so row 0, column 1; at level 9 (2
    /// by 2), local index 1 is column 0, row 1.
    /// </summary>
    public Tile TileFromIndex(int index)
    {
        int tileIndex = index;
        int level = LevelFromIndex(index);
        int levelOffset = LevelOffset(level);
        int noOfRows = RowsAtLevel(level);
        int noOfColumns = ColumnsAtLevel(level);
        index -= levelOffset;
        int row, column;
        if (noOfColumns > noOfRows)
        {
            row = index / noOfColumns;
            column = index - row * noOfColumns;
        }
        else
        {
            column = index / noOfRows;
            row = index - column * noOfRows;
        }
        return new Tile(level, column, row, tileIndex);
    }

    public int LevelOffset(int level)
    {
        return levelOffsets[level];
    }

    /// <summary>
    /// Uses the same ordering test as TileFromIndex, so the two stay inverses.
    /// </summary>
    public int IndexFromTile(int level, int column, int row)
    {
        int noOfRows = RowsAtLevel(level);
        int noOfColumns = ColumnsAtLevel(level);
        if (noOfColumns > noOfRows)
        {
            return LevelOffset(level) + row * noOfColumns + column;
        }
        return LevelOffset(level) + column * noOfRows + row;
    }

    public class Tile
    {
        public int Level
        {
            get;
            private set;
        }

        public int Column
        {
            get;
            private set;
        }

        public int Row
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }

        public Tile(int level, int column, int row, int index = -1)
        {
            Level = level;
            Row = row;
            Column = column;
            Index = index;
        }

        /// <summary>
        /// Prints row before column, though the constructor takes column first.
        /// </summary>
        public override string ToString()
        {
            return Level.ToString() + "-" + Row + "-" + Column;
        }
    }

    /// <summary>
    /// Divides the area by the level's scale, steps through it in unit steps, and turns each point
    /// into a column and row by the tile size; points past the level's grid are dropped, and Index
    /// stays -1.
    /// </summary>
    public IEnumerable<Tile> VisibleTiles(int level, Int32Rect area)
    {
        foreach (Point item in imageTilesFromBounds(new(area.X / ScaleAtLevel(level), area.Y / ScaleAtLevel(level), area.Width / ScaleAtLevel(level), area.Height / ScaleAtLevel(level))))
        {
            Tile tile = new(level, (int)(item.X / TileWidth), (int)(item.Y / TileHeight));
            if (tile.Row < RowsAtLevel(level) && tile.Column < ColumnsAtLevel(level))
            {
                yield return tile;
            }
        }
    }

    /// <summary>
    /// Both ends are included: X 0 and width 2 yields x = 0, 1 and 2.
    /// </summary>
    private static IEnumerable<Point> imageTilesFromBounds(Rect b)
    {
        for (double x = b.X; x <= b.Right; x++)
        {
            for (double y = b.Y; y <= b.Bottom; y++)
            {
                yield return new(x, y);
            }
        }
    }
}
