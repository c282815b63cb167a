/*
 * Public contracts the controls program against: drag-source and drop-target checks that share
 * DragDropOptions, a pull-style iterator pair, read-only license state, a directory and entry tree
 * for file listing, and a multi-resolution tile source addressed by level, column and row. Callers
 * depend only on these shapes, not on the implementing classes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Calretec.Controls
{
    public interface IDragSource
    {
        bool CanDrag(DragDropOptions options);

        void OnDragInfo(DragDropOptions options);
    }

    public interface IDropTarget
    {
        bool CanDrop(DragDropOptions options);

        void OnDropInfo(DragDropOptions options);
    }

    public interface IIterable<T>
    {
        IIterator<T> First();
    }

    public interface IIterator<T>
    {
        T Current { get; }

        bool HasCurrent { get; }

        bool MoveNext();

        /// <summary>
        /// Returns the items through the out array and reports a count as an unsigned integer.
        /// </summary>
        uint GetMany(out T[] items);
    }

    public interface ILicenseInformation
    {
        DateTimeOffset ExpirationDate { get; }

        bool IsActive { get; }

        bool IsTrial { get; }
    }

    /// <summary>
    /// A directory is itself an entry, so it also has a name, icon and flags. Parent walks up the
    /// tree, and Refresh is the only method here that asks the implementation to reload its child
    /// collections.
    /// </summary>
    public interface IListerDirectory : IListerEntry
    {
        IListerDirectory Parent { get; }

        ListerDirectoryCollection Directories { get; }

        ListerEntryCollection Files { get; }

        ListerEntryCollection Entries { get; }

        void Refresh();
    }

    public interface IListerEntry
    {
        string FullName { get; }

        string Name { get; }

        string DisplayName { get; }

        bool IsDirectory { get; }

        object Icon { get; }

        object Thumbnail { get; }

        string Description { get; }

        uint Flags { get; }

        object Tag { get; set; }
    }

    /// <summary>
    /// Extends the ImageTiler manual-imaging tile source. Most queries take a level index, and the
    /// two GetLevel overloads turn either a zoom factor or a viewport size into such a level.
    /// </summary>
    public interface IMultiScaleTileSource : ImageTiler.ITileSourceManualImaging
    {
        Size ImageSize { get; }

        int TotalTileCount { get; }

        int ZoomLimitLevel { get; }

        Size ImageSizeAtLevel(int level);

        double ScaleAtLevel(int level);

        int ColumnsAtLevel(int level);

        int RowsAtLevel(int level);

        int TilesAtLevel(int level);

        Point GetTilePosition(int column, int row);

        Tile TileFromIndex(int index);

        IEnumerable<Tile> VisibleTilesUntilFill(Rect rect, int startingLevel);

        BitmapSource GetTileLayers(int level, int tilePositionX, int tilePositionY);

        int GetTileIndex(Tile tile);

        int GetLevel(double zoomFactor);

        int GetLevel(double viewportWidth, double viewportHeight);

        /// <summary>
        /// This and GetTileSourceRect both take a level, a tile column and a tile row plus
        /// ignoreOverlap, and return whole-pixel Int32Rect values.
        /// </summary>
        Int32Rect GetTileRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap);

        Int32Rect GetTileSourceRect(int tileLevel, int tilePositionX, int tilePositionY, bool ignoreOverlap);
    }
}
