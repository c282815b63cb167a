/*
 * Presents the tiles of a multi-scale tile source as a fixed list for a UI control. The
 * constructor builds one VisualTile per source tile, and reading an index returns that tile at
 * once while queueing its image load on the supplied scheduler, after applying any image already
 * cached. Changing members throw NotSupportedException, and an attached GenerationId property lets
 * elements carry an integer tag.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

using Calretec.Controls;

#endregion

/// <summary>
/// A virtual list of visual tiles whose images are loaded in the background.
/// </summary>
internal sealed partial class TileCollection : IList, ICollection, IEnumerable
{
    internal IMultiScaleTileSource TileSource;
    private TaskScheduler scheduler;
    private int id;
    private int pendingTileCount;
    public static int GenerationCounter;
    private int loadedTileCount;
    private bool isLoading;
    private bool isCancelled;
    private EventHandler tilesChanged;
    /// <summary>
    /// Maps tile.ToString() keys to loaded images; the indexer reads it to show an image before the
    /// background load finishes.
    /// </summary>
    private readonly Dictionary<string, BitmapSource> cache = new Dictionary<string, BitmapSource>();
    private readonly Queue<string> cacheOrder = new Queue<string>(CacheSize);
    /// <summary>
    /// Its token is passed to every load task the indexer starts, so cancelling it keeps loads that
    /// have not yet started from running.
    /// </summary>
    private CancellationTokenSource cancellation = new CancellationTokenSource();
    internal List<VisualTile> VisualTiles = new List<VisualTile>();

    public TileCollection(IMultiScaleTileSource tileSource, TaskScheduler scheduler)
    {
        this.scheduler = scheduler;
        this.TileSource = tileSource;
        this.id = nextId++;
        // VisualTiles is filled once here from TotalTileCount, while Count reads the source each
        // time, so indexer calls stay in range only while the source's count matches its value at
        // construction.
        for (int i = 0; i < tileSource.TotalTileCount; i++)
        {
            this.VisualTiles.Add(new VisualTile(this.TileSource.TileFromIndex(i), tileSource));
        }
    }

    private static readonly object CacheLock = new object();
    private static int nextId = 1;

    /// <summary>
    /// Attached int property with default 0, registered on TileCollection so any DependencyObject
    /// can carry it; read and written through GetGenerationId and SetGenerationId.
    /// </summary>
    public static readonly DependencyProperty GenerationIdProperty = DependencyProperty.RegisterAttached(StringDecoder.Decode(411684272), typeof(int), typeof(TileCollection), new UIPropertyMetadata(0));

    public int Add(object value)
    {
        throw new NotSupportedException();
    }

    public void Clear()
    {
    }

    public bool Contains(object value)
    {
        throw new NotSupportedException();
    }

    public int IndexOf(object value)
    {
        return 0;
    }

    public void Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    public bool IsFixedSize
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public bool IsReadOnly
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public void Remove(object value)
    {
        throw new NotSupportedException();
    }

    public void RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    public static int GetGenerationId(DependencyObject element)
    {
        return (int)element.GetValue(GenerationIdProperty);
    }

    public static void SetGenerationId(DependencyObject element, int value)
    {
        element.SetValue(GenerationIdProperty, value);
    }

    public object this[int index]
    {
        get
        {
            // Source tile and VisualTile are looked up by the same index, pairing tile i with the
            // VisualTile the constructor built from TileFromIndex(i).
            Tile tile = this.TileSource.TileFromIndex(index);
            string key = tile.ToString();
            VisualTile visualTile = this.VisualTiles[index];
            // A cache hit only sets Source early; the load task below is still queued, so reading
            // index 5 twice queues two loads for tile 5.
            if (this.cache.ContainsKey(key))
            {
                visualTile.Source = this.cache[key];
            }

            // Queued as LongRunning on the given scheduler without waiting, so the caller gets the
            // VisualTile before LoadTile runs.
            Task.Factory.StartNew(() => this.LoadTile(index, tile, visualTile), this.cancellation.Token, TaskCreationOptions.LongRunning, this.scheduler);
            return visualTile;
        }
        set
        {
            throw new NotSupportedException();
        }
    }

    public void CopyTo(Array array, int index)
    {
        throw new NotSupportedException();
    }

    public int Count
    {
        get
        {
            return this.TileSource.TotalTileCount;
        }
    }

    public bool IsSynchronized
    {
        get
        {
            return false;
        }
    }

    public object SyncRoot
    {
        get
        {
            return null;
        }
    }

    public IEnumerator GetEnumerator()
    {
        yield break;
    }
}
