/*
 * Yields the Calretec.Controls tiles of one level that a view rectangle in image coordinates
 * covers, with the middle tile first and the rest spiralling outward. VisibleTilesAtLevel converts
 * the clipped view into a block of column and row indices, and SpiralIndicies walks that block
 * cell by cell.
 */
using System.Windows;

namespace Calretec.Imaging.BitmapSources;

public partial class MultiScaleBitmap : ChainedBitmap, global::Calretec.Controls.IMultiScaleTileSource
{
    public IEnumerable<global::Calretec.Controls.Tile> VisibleTilesAtLevel(int level, Rect bounds)
    {
        Size size = ImageSizeAtLevel(level);
        // Rect.Intersect changes bounds in place. A view wholly outside the image becomes
        // Rect.Empty, whose infinite edges push width and height to 0, so nothing is yielded.
        bounds.Intersect(new Rect(0, 0, size.Width, size.Height));

        // Loop through all grid positions,
        //  may be upper left corners of tiles,
        //  or may be points within tiles,
        //  regardless, we need to convert it to a tile,
        //  which will auto-align it down to the TileWidth/TileHeight grid.
        double row = Math.Floor(bounds.Top / TileHeight);
        double col = Math.Floor(bounds.Left / TileWidth);
        double width = Math.Ceiling(bounds.Right / TileWidth);
        double height = Math.Ceiling(bounds.Bottom / TileHeight);
        width = Math.Min(width, ColumnsAtLevel(level));
        height = Math.Min(height, RowsAtLevel(level));
        width = Math.Max(0, width - col);
        height = Math.Max(0, height - row);

        if (row == 0 && col == 0 && width == 1 && height == 1) {
            yield return new global::Calretec.Controls.Tile(level, 0, 0);
            yield break;
        }

        foreach (Point p in SpiralIndicies(new Rect(col, row, width, height))) {
            yield return new global::Calretec.Controls.Tile(level, (int)p.X, (int)p.Y);
        }
    }
    private static IEnumerable<Point> SpiralIndicies(Rect bounds)
    {
        // Example for a 3x3 block at the origin: the centre (1,1) comes first, and each of the
        // four quadrants then holds two cells. A 1x1 quadrant yields its own cell, and its four
        // zero-area quadrants stop at this check, which ends the recursion.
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

        while (_iterators.Count > 0) {
            IEnumerator<Point>? iter = _iterators.Dequeue();
            if (iter.MoveNext()) {
                yield return iter.Current;
                _iterators.Enqueue(iter);
            }
        }
    }
}
