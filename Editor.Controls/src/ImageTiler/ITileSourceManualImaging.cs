using System.Windows;
using Calretec.Controls;

namespace ImageTiler
{
    /// <summary>
    /// The part of a tile source the image tile loader asks: the tiles covering a rectangle and
    /// their indexes. Every IMultiScaleTileSource is one.
    /// </summary>
    public interface ITileSourceManualImaging
    {
        IEnumerable<Tile> VisibleTilesUntilFill(Rect rect, int startingLevel);

        int GetTileIndex(Tile tile);
    }
}
