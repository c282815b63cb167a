/*
 * Enumerates the tiles of a level that an integer pixel rectangle touches, tagging each tile with
 * a fourth value from LevelOffset or IndexFromTile. The order begins at the view's middle tile and
 * moves outward. The view is clipped to the level's image size and converted to a block of column
 * and row indices capped at the level's grid, and SpiralIndicies walks that block.
 */
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public partial class TileManager {
    public IEnumerable<Tile> VisibleTilesAtLevel(int level, Int32Rect bounds) {
        Int32Size size = ImageSizeAtLevel(level);
        // Clip the view to the image at this level, as MultiScaleBitmap does, so a view starting
        // left of or above the image gives no negative columns or rows.
        bounds = bounds.Intersect(new Int32Rect(0, 0, size.Width, size.Height));
        int row = bounds.Y / TileHeight;
        int col = bounds.X / TileWidth;
        double width = Math.Ceiling((double)bounds.Right() / TileWidth);
        double height = Math.Ceiling((double)bounds.Bottom() / TileHeight);
        width = Math.Min(width, ColumnsAtLevel(level));
        height = Math.Min(height, RowsAtLevel(level));
        width = Math.Max(0, width - col);
        height = Math.Max(0, height - row);

        // When the view covers only the origin tile, this case passes LevelOffset(level) as the
        // fourth value instead of calling IndexFromTile.
        if (row == 0 && col == 0 && width == 1 && height == 1) {
            yield return new Tile(level, 0, 0, LevelOffset(level));
            yield break;
        }

        // The casts are exact, since the block edges are whole numbers and each centre is floored.
        foreach (Point p in SpiralIndicies(new Rect(col, row, width, height)))
            yield return new Tile(level, (int)p.X, (int)p.Y, IndexFromTile(level, (int)p.X, (int)p.Y));
    }

    private static IEnumerable<Point> SpiralIndicies(Rect bounds)
    {
        if (bounds.Width <= 0 || bounds.Height <= 0) yield break;

        Point center = new(bounds.X + bounds.Width * 0.5, bounds.Y + bounds.Height * 0.5);
        double x = Math.Floor(center.X);
        double y = Math.Floor(center.Y);
        yield return new Point(x, y);

        Rect[] quads = [
            new Rect(bounds.TopLeft, new Point(x, y + 1)),
            new Rect(bounds.TopRight, new Point(x, y)),
            new Rect(bounds.BottomLeft, new Point(x + 1, y + 1)),
            new Rect(bounds.BottomRight, new Point(x + 1, y))
        ];

        Queue<IEnumerator<Point>> _iterators = new();
        foreach (Rect quad in quads) _iterators.Enqueue(SpiralIndicies(quad).GetEnumerator());

        // Round robin: each pass takes one point from a quadrant and requeues that quadrant,
        // dropping any that are exhausted. The four regions therefore fill in alternately rather
        // than one after another.
        while (_iterators.Count > 0) {
            IEnumerator<Point>? iter = _iterators.Dequeue();
            if (iter.MoveNext()) {
                yield return iter.Current;
                _iterators.Enqueue(iter);
            }
        }
    }
}
