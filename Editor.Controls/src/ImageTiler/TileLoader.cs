using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Calretec.Controls;
using Calretec.Controls.Threading;

namespace ImageTiler
{
    /// <summary>
    /// Provides data that is bound to <see cref="VirtualizingTilesControl"/>.
    /// </summary>
    internal sealed partial class TileLoader : IList
    {
        /// <summary>
        /// Guards the cache and the eviction queue, which the loads change from worker threads.
        /// </summary>
        private static readonly object SyncLock = new object();

        /// <summary>
        /// Maps a tile's ToString() text to its loaded image; two tiles with equal text share one
        /// cache entry.
        /// </summary>
        private readonly Dictionary<string, BitmapSource> _imageCache = new Dictionary<string, BitmapSource>();
        /// <summary>
        /// Keys in insertion order, so eviction drops the oldest image first; each key is enqueued
        /// once, when it first enters the cache.
        /// </summary>
        private readonly Queue<string> _garbageQueue = new Queue<string>(300);
        /// <summary>
        /// Never cancelled here, so pending loads are not stopped when the loader goes away.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// At most one tile load or eviction runs per processor at a time, however many tiles are
        /// requested.
        /// </summary>
        private readonly LimitedConcurrencyLevelTaskScheduler _scheduler = new LimitedConcurrencyLevelTaskScheduler(Environment.ProcessorCount);
        private readonly ITileSource2 _tileSource;

        public TileLoader(ITileSource2 tileSource)
        {
            _tileSource = tileSource;
        }

        /// <summary>
        /// Gets or sets the <see cref="Object"/> with the specified index.
        /// </summary>
        public Object this[int index]
        {
            get
            {
                // The full picture rectangle is passed, so the index refers to every tile of the
                // image, not just those in the viewport; the list is rebuilt on every access.
                var visibleTiles = new List<Tile2>(
                    _tileSource.VisibleTiles(new Rect(0, 0, _tileSource.PixelWidth, _tileSource.PixelHeight)));

                // Throws ArgumentOutOfRangeException if the index is outside the tile list.
                var tile = visibleTiles[index];
                string tileId = tile.ToString();

                // If the tile exists in the cache return the tile
                lock (SyncLock)
                {
                    if (_imageCache.ContainsKey(tileId))
                    {
                        // A cache hit gets a fresh VisualTile2 with the image already set, and no
                        // load is started.
                        return new VisualTile2(tile, _tileSource, _imageCache[tileId]);
                    }
                }

                // otherwise create a new visual tile and load the image asynchronously
                var visualTile = new VisualTile2(tile, _tileSource);

                // Each miss starts its own load; requesting the same tile twice before it arrives
                // loads it twice, and the later result overwrites the cache entry.
                Task.Factory.StartNew(() => _tileSource.GetTileLayers(tile.Column, tile.Row), _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, _scheduler)
                .ContinueWith(tl =>
                {
                    // At 300 entries or more, eviction runs first on the limited scheduler, and
                    // the image is applied only after it completes, back on the caller's
                    // synchronization context.
                    if (Count300())
                    {
                        // FromCurrentSynchronizationContext is evaluated inside this continuation,
                        // so it captures the context of whatever thread runs the continuation, not
                        // the indexer's caller.
                        Task.Factory.StartNew(GarbageCollection, _cancellationTokenSource.Token, TaskCreationOptions.LongRunning, _scheduler)
                            .ContinueWith(a => ExecuteReplaceImageCommand(visualTile, tl.Result, tileId),
                                _cancellationTokenSource.Token,
                                    TaskContinuationOptions.OnlyOnRanToCompletion,
                                        TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        // Below the limit the image is stored from the continuation's thread; the
                        // image is frozen there, so the UI thread can use it.
                        ExecuteReplaceImageCommand(visualTile, tl.Result, tileId);
                    }
                }, TaskContinuationOptions.OnlyOnRanToCompletion);

                // Returned at once with no image; the Image property is filled in when the load
                // completes.
                return visualTile;
            }
            // Writes are ignored; the list is read-only in practice.
            set { }
        }

        /// <summary>
        /// Replaces the image source of the <paramref name="tile"/> with the specified <paramref name="image"/>.
        /// </summary>
        private void ExecuteReplaceImageCommand(VisualTile2 tile, BitmapSource image, string key)
        {
            if (image != null && image.CanFreeze && !image.IsFrozen)
                image.Freeze();
            lock (SyncLock)
            {
                // Only new keys are queued, so replacing an existing image does not make it
                // appear twice in the eviction order.
                if (!_imageCache.ContainsKey(key))
                    _garbageQueue.Enqueue(key);

                // store the image in the cache
                _imageCache[key] = image;
            }

            // update the visual tile image
            tile.Source = image;
        }

        /// <summary>
        /// Performs garbage collection.
        /// </summary>
        private void GarbageCollection()
        {
            // Removes oldest keys until the count drops below 300; with 300 entries exactly one is
            // removed, leaving 299. Stops early if the queue is empty.
            lock (SyncLock)
            {
                while (_imageCache.Count >= 300 && _garbageQueue.Count > 0)
                {
                    _imageCache.Remove(_garbageQueue.Dequeue());
                }
            }
        }

        /// <summary>
        /// Returns the indices of the tiles that are visible in the specified rectangle.
        /// </summary>
        private IEnumerable<int> GetVisibleTileIndices(Rect rectangle)
        {
            // Lazily enumerated; the tile source is queried only when the caller iterates.
            foreach (Tile2 tile in _tileSource.VisibleTiles(rectangle))
            {
                yield return _tileSource.GetTileIndex(tile);
            }
        }

        #region IList pseudo members

        /// <summary>
        /// The IList members below are no-ops or return defaults: the list cannot be changed
        /// through them and reports nothing about its items.
        /// </summary>
        int IList.Add(Object value)
        {
            return default(int);
        }

        void IList.Clear()
        {
        }

        bool IList.Contains(Object value)
        {
            return default(bool);
        }

        void IList.Insert(int index, object? value)
        {
        }

        bool IList.IsFixedSize
        {
            get { return default(bool); }
        }

        bool IList.IsReadOnly
        {
            get { return default(bool); }
        }

        void IList.Remove(Object value)
        {
        }

        void IList.RemoveAt(int index)
        {
        }

        bool ICollection.IsSynchronized {
            get { return default(bool); }
        }

        object ICollection.SyncRoot {
            get { return default(Object); }
        }

        void ICollection.CopyTo(Array dest, int index)
        {
        }

        /// <summary>
        /// Enumerating yields nothing, so only indexed access returns tiles.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            yield break;
        }

        #endregion
    }
}
