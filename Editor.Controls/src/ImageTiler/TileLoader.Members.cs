using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using Calretec.Controls;

namespace ImageTiler
{
    /// <summary>
    /// The members of TileLoader that the tiled image uses: the tile count, the position of an
    /// item, and a refresh that makes the items control take the tiles again.
    /// </summary>
    internal sealed partial class TileLoader : INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// The number of tiles of the whole picture.
        /// </summary>
        public int Count => _tileSource.VisibleTiles(new Rect(0, 0, _tileSource.PixelWidth, _tileSource.PixelHeight)).Count();

        int IList.IndexOf(object value)
        {
            return -1;
        }

        /// <summary>
        /// Tells the items control to realize the tiles again.
        /// </summary>
        public void RefreshVisibleItems()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private bool Count300()
        {
            lock (SyncLock)
            {
                return _imageCache.Count >= 300;
            }
        }
    }
}
