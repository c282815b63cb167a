// Stand-in for XAML Map Control (NuGet XAML.MapControl.WinUI, namespaces MapControl and MapControl.Caching;
// not served here), used only when the build does not run on Windows (see WinUI.Stubs.targets). Only the
// types and members part 001 uses: the map shows no tiles and raises no viewport changes; the projection
// is Web Mercator in metres, as the library's default.
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace MapControl
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class BoundingBox
    {
        public BoundingBox(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            South = Math.Min(Math.Max(Math.Min(latitude1, latitude2), -90d), 90d);
            North = Math.Min(Math.Max(Math.Max(latitude1, latitude2), -90d), 90d);
            West = Math.Min(longitude1, longitude2);
            East = Math.Max(longitude1, longitude2);
        }

        public double South { get; }
        public double North { get; }
        public double West { get; }
        public double East { get; }
    }

    public class MapProjection
    {
        private const double Wgs84EquatorialRadius = 6378137d;

        public Point? LocationToMap(Location location) => new Point(
            Wgs84EquatorialRadius * location.Longitude * Math.PI / 180d,
            Wgs84EquatorialRadius * Math.Log(Math.Tan((90d + location.Latitude) * Math.PI / 360d)));
    }

    public class ViewportChangedEventArgs : EventArgs { }

    public class Map : Panel
    {
        public Location Center { get; set; } = new Location(0d, 0d);
        public Location TargetCenter { get; set; }
        public double ZoomLevel { get; set; } = 1d;
        public double MinZoomLevel { get; set; } = 1d;
        public double MaxZoomLevel { get; set; } = 20d;
        public double Heading { get; set; }
        public UIElement MapLayer { get; set; }
        public MapProjection MapProjection { get; } = new MapProjection();

        public event EventHandler<ViewportChangedEventArgs> ViewportChanged;

        /// <summary>
        /// This stub always gives null, whatever the point. The library converts the view point
        /// into the geographic location under it.
        /// </summary>
        public Location ViewToLocation(Point point) => null;
    }

    public class MapItemsControl : ListBox
    {
        public string LocationMemberPath { get; set; }
    }

    public class Pushpin : ContentControl { }

    public class TileSource
    {
        /// <summary>
        /// The template is ignored: the source returned holds no URI. The library's Parse builds a
        /// source that requests its tiles from that template.
        /// </summary>
        public static TileSource Parse(string uriTemplate) => new TileSource();
    }

    public class MapTileLayer : Panel
    {
        public TileSource TileSource { get; set; }
        public string SourceName { get; set; }
    }

    public static class TileImageLoader
    {
        public static IDistributedCache Cache { get; set; }

        public static string DefaultCacheFolder => System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MapControl", "TileCache");
    }
}

namespace MapControl.Caching
{
    public class ImageFileCacheOptions
    {
        public string Path { get; set; }
        public TimeSpan ExpirationScanFrequency { get; set; }
    }

    // Caches nothing.
    public class ImageFileCache : IDistributedCache
    {
        public ImageFileCache(ImageFileCacheOptions options) { }

        public byte[] Get(string key) => null;
        public Task<byte[]> GetAsync(string key, CancellationToken token = default) => Task.FromResult<byte[]>(null);
        public void Set(string key, byte[] value, DistributedCacheEntryOptions options) { }
        public Task SetAsync(string key, byte[] value, DistributedCacheEntryOptions options, CancellationToken token = default) => Task.CompletedTask;
        public void Refresh(string key) { }
        public Task RefreshAsync(string key, CancellationToken token = default) => Task.CompletedTask;
        public void Remove(string key) { }
        public Task RemoveAsync(string key, CancellationToken token = default) => Task.CompletedTask;
    }
}
