using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Calretec.Controls;

/// <summary>
/// The loading half of TileCollection: tiles are read from the source on the scheduler, cached
/// (the 300 most recent), and handed to their visual tile on the thread that owns it.
/// </summary>
internal sealed partial class TileCollection : IDisposable
{
    private const int CacheSize = 300;
    private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

    public event EventHandler CollectionChanged
    {
        add { this.tilesChanged += value; }
        remove { this.tilesChanged -= value; }
    }

    public IMultiScaleTileSource Source => this.TileSource;

    /// <summary>
    /// True while tiles are still being loaded.
    /// </summary>
    public bool IsBusy => Volatile.Read(ref this.pendingTileCount) > 0;

    /// <summary>
    /// The indexes of the tiles that cover the rectangle, from the given level down until it is
    /// filled.
    /// </summary>
    public IEnumerable<int> GetVisibleItems(Rect rect, int level)
    {
        foreach (Tile tile in this.TileSource.VisibleTilesUntilFill(rect, level))
            yield return this.TileSource.GetTileIndex(tile);
    }

    /// <summary>
    /// Takes a new source of the same size: pending loads are cancelled, the cache is dropped and
    /// the visible tiles are loaded again from the new source.
    /// </summary>
    public void SetSource(IMultiScaleTileSource source, IEnumerable<int> visibleItems)
    {
        this.CancelLoading();
        this.TileSource = source;
        lock (CacheLock)
        {
            this.cache.Clear();
            this.cacheOrder.Clear();
        }
        Interlocked.Increment(ref GenerationCounter);
        this.VisualTiles.Clear();
        for (int i = 0; i < source.TotalTileCount; i++)
            this.VisualTiles.Add(new VisualTile(source.TileFromIndex(i), source));
        foreach (int index in visibleItems)
        {
            if (index >= 0 && index < this.VisualTiles.Count)
            {
                object unused = this[index];
            }
        }
        this.tilesChanged?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        this.CancelLoading();
        this.isCancelled = true;
    }

    private void CancelLoading()
    {
        CancellationTokenSource old = this.cancellation;
        this.cancellation = new CancellationTokenSource();
        old.Cancel();
        old.Dispose();
    }

    /// <summary>
    /// Runs on the scheduler: reads the tile (or takes it from the cache) and sets it on the
    /// visual tile on the dispatcher thread, unless the collection moved on in the meantime.
    /// </summary>
    private void LoadTile(int index, Tile tile, VisualTile visualTile)
    {
        if (this.isCancelled)
            return;
        IMultiScaleTileSource source = this.TileSource;
        string key = tile.ToString();
        int generation = Volatile.Read(ref GenerationCounter);
        Interlocked.Increment(ref this.pendingTileCount);
        this.isLoading = true;
        try
        {
            BitmapSource bitmap;
            lock (CacheLock)
            {
                this.cache.TryGetValue(key, out bitmap);
            }

            if (bitmap == null)
            {
                bitmap = source.GetTileLayers(tile.Level, tile.Column, tile.Row);
                if (bitmap == null)
                    return;
                if (bitmap.CanFreeze && !bitmap.IsFrozen)
                    bitmap.Freeze();
                lock (CacheLock)
                {
                    if (!this.cache.ContainsKey(key))
                    {
                        this.cache[key] = bitmap;
                        this.cacheOrder.Enqueue(key);
                        while (this.cacheOrder.Count > CacheSize)
                            this.cache.Remove(this.cacheOrder.Dequeue());
                    }
                }
            }

            if (this.isCancelled || generation != Volatile.Read(ref GenerationCounter) || !ReferenceEquals(source, this.TileSource))
                return;
            BitmapSource loaded = bitmap;
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                if (ReferenceEquals(source, this.TileSource))
                    visualTile.Source = loaded;
            }));
            Interlocked.Increment(ref this.loadedTileCount);
        }
        finally
        {
            if (Interlocked.Decrement(ref this.pendingTileCount) == 0)
            {
                this.isLoading = false;
                this.dispatcher.BeginInvoke(new Action(() => this.tilesChanged?.Invoke(this, EventArgs.Empty)));
            }
        }
    }
}
