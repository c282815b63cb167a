/*
 * Contract for an image of PixelWidth by PixelHeight pixels split into Columns by Rows tiles. It
 * lists the tiles that meet a rectangle, maps tiles to and from integer indices, and gives each
 * tile's position, bounds and image layers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Controls
{
    public interface ITileSource2
    {
        int PixelWidth { get; }
        int PixelHeight { get; }
        int Columns { get; }
        int Rows { get; }

        IEnumerable<Tile2> VisibleTiles(Rect rectangle);
        BitmapSource GetTileLayers(int tilePositionX, int tilePositionY);
        int GetTileIndex(Tile2 tile);
        Tile2 TileFromIndex(int index);
        Point GetTilePosition(int column, int row);
        Rect GetTileRect(int column, int row);
    }
}
