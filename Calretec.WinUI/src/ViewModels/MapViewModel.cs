/*
 * Turns photos with GPS metadata into map markers, groups them into pushpin clusters on a Web
 * Mercator grid whose cell size follows the zoom level, and keeps the bound Pushpins collection in
 * step with the visible map. LoadPhotos fills Markers and runs the first UpdatePushpins. After
 * SubscribeToViewport, each pause in viewport changes runs UpdatePushpins again. UpdatePushpins
 * asks BuildClusters for clusters, keeps those centred in view, and edits Pushpins only where
 * member sets differ, using _curKey to skip unchanged views. ZoomToPhotos centres the map on the
 * densest area of markers.
 */
using System.Reactive;
using System.Reactive.Linq;
using MapControl;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.GeoApi;
using Windows.Foundation;
using Microsoft.UI.Xaml;

namespace Calretec.WinUI.ViewModels
{
    public class MapViewModel : ContextViewModel
    {
        public MapViewModel()
        {
        }

        /// <summary>
        /// Null when View is not a Map, so every member that reads Control needs the map view
        /// attached first.
        /// </summary>
        Map Control => View as Map;

        /// <summary>
        /// UpdatePushpins edits this in place, so clusters whose members did not change keep their
        /// instance.
        /// </summary>
        public ObservableCollectionEx<Cluster> Pushpins { get; } = new ObservableCollectionEx<Cluster>();

        // список изображений без кластеризации
        internal List<PictureRecord> Markers;

        // масштаб DPI для расчета области отображения
        internal double DpiScale = 1d;

        // подписка на событие изменения viewport для обновления кластеров
        internal void SubscribeToViewport()
        {
            // FromEventPattern attaches the handler through OnViewportChanged on subscribe and
            // detaches it through OffViewportChanged on dispose. Throttle lets a value through
            // only after 200 ms with no further viewport change, so a pan or zoom gesture triggers
            // one recluster at its end. Its timer emits off the caller's thread, and ObserveOnUI
            // sits between it and the handler that edits Pushpins.
            _viewportSubscription =
                Observable
                .FromEventPattern<EventHandler<ViewportChangedEventArgs>, ViewportChangedEventArgs>(
                    OnViewportChanged,
                    OffViewportChanged)
                .Select(_ => Unit.Default)
                .Throttle(TimeSpan.FromMilliseconds(200))
                .ObserveOnUI()
                .Subscribe(MapView_ViewportChanged);
            // The no-services notice is visible only while GeoApiClient reports no tile provider;
            // it is set once here.
            Control.InfoNoServices.Visibility = GeoApiClient.MapTilesProviderAvailable ? Visibility.Collapsed : Visibility.Visible;
        }

        // обновление кластеров при изменении viewport
        void UpdatePushpins()
        {
            // Before the first LoadPhotos there is nothing to cluster, so viewport events are
            // ignored.
            if (Markers == null)
                return;

            var map = Control.MapView;

            // получение кластеров, попадающих в обновленный viewport
            var curBounds = GetBoundingBoxForZoom(map);
            // BuildClusters collects points from a box 1.5 times the view, so a cluster can be
            // centred outside it; this filter keeps only clusters whose averaged centre lies in
            // the exact bounds. A map with no size gives bounds that are the single point (0, 0).
            var pins = BuildClusters(Markers, map).Where(p => IsLocationInBounds(p.Location, curBounds)).ToList();

            // новая кластеризация если изменились видимые точки
            var pinsKeys = pins.ToDictionary(GetClusterKey);
            // The sorted join of cluster keys describes the whole visible grouping: clusters
            // holding ObjIDs {5, 2} and {7} give keys "2_5" and "7", so curKey is "2_5_7". Each
            // marker falls in one grid cell only, so keys differ between clusters unless ObjIDs
            // repeat across markers.
            var curKey = string.Join("_", pinsKeys.Keys.OrderBy(x => x));
            // The same key means the same photos grouped the same way, so Pushpins is left
            // untouched. The first call always passes, since _curKey starts null.
            if (curKey == _curKey)
                return;
            _curKey = curKey;

            // удаление точек, не попадающих в обновленный viewport
            var pinsDel = Pushpins.ToDictionary(GetClusterKey);
            // A cluster whose membership changed gets a new key, so it is removed here and its
            // replacement added below rather than edited.
            foreach (var pin in pinsDel.Where(p => !pinsKeys.ContainsKey(p.Key)).Select(p => p.Value).ToList())
            {
                Pushpins.Remove(pin);
            }

            // добавление точек, попадающих в обновленный viewport
            foreach (var pin in pinsKeys.Where(p => !pinsDel.ContainsKey(p.Key)).Select(p => p.Value))
            {
                // Only keys not already shown are added, so unchanged clusters stay in Pushpins as
                // the same instances.
                Pushpins.Add(pin);
            }
        }

        // строковое представление позиций точек для определения, были ли изменения
        string _curKey;

        // подписка на событие изменения viewport
        IDisposable _viewportSubscription;

        /// <summary>
        /// Загрузка точек на карту
        /// </summary>
        /// <param name="files"></param>
        public void LoadPhotos(List<uStorage.Data.PictureFile> files)
        {
            // Markers is replaced, not appended to. _curKey is kept, so a reload that yields the
            // same visible grouping leaves Pushpins untouched.
            Markers = new List<PictureRecord>();

            foreach (var file in files)
            {

                // GPS values are read as unsigned magnitudes and a W or S reference negates them:
                // latitude 37.5 with LatitudeRef "S" becomes -37.5. These reads sit outside the
                // try, so an exception here leaves LoadPhotos and ends the loop.
                var longitude = file.MetaDataArray.GPS.Longitude.ToDouble();
                if (file.MetaDataArray.GPS.LongitudeRef == "W")
                    longitude *= -1;

                var latitude = file.MetaDataArray.GPS.Latitude.ToDouble();
                if (file.MetaDataArray.GPS.LatitudeRef == "S")
                    latitude *= -1;

                // A file whose thumbnail lookup or record construction throws is skipped silently,
                // and the remaining files still load.
                try
                {
                    var pin = new PictureRecord()
                    {
                        Location = new Location(latitude, longitude),
                        Thumbnail = uCoreServices.ThumbnailsEngine.GetThumbnailUrl(file.ObjID),
                        Name = file.Name,
                        ID = file.ObjID,
                        Position = GetPoint(latitude, longitude),
                        Count = 1,
                        File = file,
                    };
                    Markers.Add(pin);
                }
                catch
                {
                }
            }

            // Clusters are rebuilt at once for the current viewport instead of waiting for a
            // viewport event.
            UpdatePushpins();
        }

        // вычисление IsLocationInBounds
        private static bool IsLocationInBounds(Location location, BoundingBox bounds)
        {
            // All four edges are inclusive, so a point exactly on a border counts as inside.
            return location.Latitude >= bounds.South &&
                   location.Latitude <= bounds.North &&
                   location.Longitude >= bounds.West &&
                   location.Longitude <= bounds.East;
        }

        // вычисление видимых границ карты
        private static BoundingBox GetBoundingBoxForZoom(MapControl.Map map)
        {
            var center = map.Center;
            var zoom = map.ZoomLevel;
            var viewportWidth = map.ActualWidth;
            var viewportHeight = map.ActualHeight;

            if (viewportWidth < 1 || viewportHeight < 1)
                return new BoundingBox(0, 0, 0, 0);

            // Вычисляем размер пикселя в метрах
            var metersPerPixel = (156543.03392 * Math.Cos(center.Latitude * Math.PI / 180)) / Math.Pow(2, zoom);

            // Вычисляем полуразмеры viewport в метрах
            var halfWidthMeters = (viewportWidth / 2) * metersPerPixel;

            // Преобразуем в градусы
            var halfHeightDegrees = (viewportHeight / 2) * metersPerPixel / 111320;
            // metersPerPixel is the Web Mercator ground resolution (156543.03392 m at zoom 0,
            // scaled by cos latitude, halved per level); 111320 is metres per degree of latitude.
            // The width divides by cos latitude again, so the cosines cancel: at zoom 10 and 1000
            // px wide the half-width is 500 × 152.87 / 111320 ≈ 0.687°. The half-height keeps its
            // cosine and shrinks away from the equator.
            var halfWidthDegrees = halfWidthMeters / (111320 * Math.Cos(center.Latitude * Math.PI / 180));

            // Nothing is clamped, so near the poles or the antimeridian the box can pass ±90° or
            // ±180°.
            var north = center.Latitude + halfHeightDegrees;
            var south = center.Latitude - halfHeightDegrees;
            var east = center.Longitude + halfWidthDegrees;
            var west = center.Longitude - halfWidthDegrees;

            return new BoundingBox(north, west, south, east);
        }

        // вычисление видимых границ карты с запасом
        private static BoundingBox GetBoundingBoxForZoom(MapControl.Map map, double marginFactor)
        {
            var curBounds = GetBoundingBoxForZoom(map);
            // Each side grows by half of (marginFactor − 1) of the span: a 2° tall box with factor
            // 1.5 gains 0.5° north and south, giving 3°.
            var margin = (curBounds.North - curBounds.South) * (marginFactor - 1) / 2;
            var widthMargin = (curBounds.East - curBounds.West) * (marginFactor - 1) / 2;
            return new BoundingBox(
                curBounds.North + margin,
                curBounds.West - widthMargin,
                curBounds.South - margin,
                curBounds.East + widthMargin);
        }

        /// <summary>
        /// Расчет скоупления
        /// </summary>
        /// <param name="points"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        internal List<Cluster> BuildClusters(IReadOnlyList<PictureRecord> points, MapControl.Map map)
        {
            if (points.Count == 0)
                return new List<Cluster>();

            var viewBounds = GetBoundingBoxForZoom(map, 1.5);
            // Points up to a quarter of the view beyond each edge take part, so edge clusters also
            // include photos just outside. AsParallel drops input order; member order is set later
            // by sorting on ID.
            var visible = points.AsParallel().Where(p => IsLocationInBounds(p.Location, viewBounds)).ToList();

            if (visible.Count == 0)
                return new List<Cluster>();

            // A coarser zoom gives larger cells in Web Mercator metres, so fewer, bigger clusters.
            double cellSize = GetMetersPerPixelForZoom(map.ZoomLevel);
            var clusters = new Dictionary<(int, int), Cluster>();

            double renderDpi = 96 * DpiScale;
            // Sizes in DPI-scaled pixels: DpiScale 1.5 turns an 800 × 600 map into 1200 × 900.
            int widthForCalc = (int)Math.Round(map.ActualWidth * (renderDpi / 96));
            int heightForCalc = (int)Math.Round(map.ActualHeight * (renderDpi / 96));

            foreach (var cat in visible)
            {
                var pt = LocationToScreen(cat.Location, map);

                // Points are kept from minus half to plus the full scaled size on each axis,
                // measured from the top-left origin of LocationToScreen. A NaN point fails every
                // comparison, so it is not skipped here.
                if (pt.X < -widthForCalc / 2 || pt.X > widthForCalc || pt.Y < -heightForCalc / 2 || pt.Y > heightForCalc)
                    continue;

                var (mercX, mercY) = cat.Position;
                // The cast truncates toward zero, so cell 0 spans −cellSize to +cellSize: with
                // cellSize 750, mercX 700 and −700 both give 0, while 800 gives 1.
                int key1 = (int)(mercX / cellSize);
                int key2 = (int)(mercY / cellSize);

                if (!clusters.TryGetValue((key1, key2), out var cluster))
                {
                    cluster = new Cluster();
                    cluster.SetItems(new List<PictureRecord>());
                    clusters[(key1, key2)] = cluster;
                }

                cluster.GetItems().Add(cat);
            }
            List<Cluster> cls;
            // вычисление центра для каждого кластера
            cls = new List<Cluster>(clusters.Count);
            foreach (var cluster in clusters)
            {
                var files = cluster.Value.GetItems();
                var avgLat = files.Average(c => c.Location.Latitude);
                var avgLon = files.Average(c => c.Location.Longitude);
                // Each grid cluster is replaced by one placed at the plain mean of its members'
                // latitudes and longitudes: photos at (10, 20) and (12, 22) give (11, 21).
                var newCluster = new Cluster { Location = new Location(avgLat, avgLon) };
                // Sorting by ID makes member order independent of the parallel filtering above.
                newCluster.SetItems(files.AsParallel().OrderBy(f => f.ID).ToList());
                cls.Add(newCluster);
            }
            return cls;
        }

        // перевод координат в проекцию Web Mercator
        private static (double mercX, double mercY) GetPoint(double latitude, double longitude)
        {
            // Spherical Web Mercator with the WGS 84 equatorial radius.
            const double R = 6378137.0; // радиус Земли в метрах

            var mercX = longitude * (Math.PI * R) / 180.0;
            // Latitude 0 gives ln(tan(π/4)) = 0, so mercY is 0; longitude 180 gives mercX = πR ≈
            // 20,037,508 m. The log is first expressed in degrees, then scaled to metres.
            var mercY = Math.Log(Math.Tan((90.0 + latitude) * Math.PI / 360.0) ) / (Math.PI / 180.0);
            mercY = mercY * (Math.PI * R) / 180.0;

            return (mercX, mercY);
        }

        /// <summary>
        /// Вычисление позиции точки на View
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        internal static Point LocationToScreen(Location position, MapControl.Map map)
        {
            // For a missing map or NaN position the result is NaN, which makes every comparison by
            // the caller false.
            if (map == null || double.IsNaN(position.Latitude) || double.IsNaN(position.Longitude))
            {
                return new Point(double.NaN, double.NaN);
            }

            double width = map.ActualWidth;
            double height = map.ActualHeight;
            if (width <= 0 || height <= 0)
            {
                return new Point(double.NaN, double.NaN);
            }

            Location centerLocation = map.Center;
            double zoomLevel = map.ZoomLevel;
            double heading = map.Heading;
            var projection = map.MapProjection;

            // Web Mercator: размер пикселя в метрах
            double metersPerPixel = 156543.03392804097 / Math.Pow(2, zoomLevel);

            // Offsets are taken in the projection's map units, then divided by the map units per
            // pixel at this zoom level.
            var latLon = (Point)projection.LocationToMap(position);
            var centLatLon = (Point)projection.LocationToMap(centerLocation);

            // The offset is the difference of two projected positions; 156543.03392804097 above is
            // 2πR / 256, metres per pixel at zoom 0 for 256-pixel tiles, with no latitude term.
            var dx = latLon.X - centLatLon.X;
            var dy = latLon.Y - centLatLon.Y;

            // Преобразуем в пиксели, деля на metersPerPixel
            double offsetX = dx / metersPerPixel;
            double offsetY = dy / metersPerPixel;

            // Учет поворота карты
            if (Math.Abs(heading) > 0.001)
            {
                // Offsets are rotated by the negated heading; headings within 0.001° of zero skip
                // rotation.
                var rad = -heading * Math.PI / 180.0;
                var cos = Math.Cos(rad);
                var sin = Math.Sin(rad);

                double tempX = offsetX * cos - offsetY * sin;
                offsetY = offsetX * sin + offsetY * cos;
                offsetX = tempX;
            }

            // A point at the centre location lands exactly on (width / 2, height / 2).
            return new Point(width / 2 + offsetX, height / 2 + offsetY);
        }

        // вычисление размера ячейки кластера
        private static double GetMetersPerPixelForZoom(double zoomLevel)
        {
            // Rows are floored by zoom level: 1200 / 24 is integer division giving 50, then 100,
            // 200, 375, 750, roughly doubling per level down to 12,500,000 below zoom 2. Zoom 14.7
            // takes the 14 row, 1500.
            if (zoomLevel >= 19) return 1200 / 24;
            if (zoomLevel >= 18) return 1200 / 12;
            if (zoomLevel >= 17) return 1200 / 6;
            if (zoomLevel >= 16) return 375;
            if (zoomLevel >= 15) return 750;
            if (zoomLevel >= 14) return 1500;
            if (zoomLevel >= 13) return 3000;
            if (zoomLevel >= 12) return 6250;
            if (zoomLevel >= 11) return 12500;
            if (zoomLevel >= 10) return 25000;
            if (zoomLevel >= 9 ) return 50000;
            if (zoomLevel >= 8 ) return 100000;
            if (zoomLevel >= 7 ) return 200000;
            if (zoomLevel >= 6 ) return 400000;
            if (zoomLevel >= 5 ) return 800000;
            if (zoomLevel >= 4 ) return 1600000;
            if (zoomLevel >= 3 ) return 3200000;
            if (zoomLevel >= 2 ) return 6400000;
            return 12500000;
        }

        /// <summary>
        /// Вычисление центра карты
        /// </summary>
        internal void ZoomToPhotos()
        {
            // With no markers the map is left as it is.
            if (Markers == null || !Markers.Any())
                return;
            // The map is reset before the scales are tried. Each finer scale looks only at the
            // photos in the densest cell of the coarser one, so the centre is refined step by step.
            Control.MapView.ZoomLevel = 2;
            Control.MapView.Center = new Location(0, 0);
            // Each scale only picks a cell size from the zoom table: 3,200,000, 400,000, 50,000
            // and 12,500 m.
            var scales = new[] { 3.0, 6.0, 9.0, 11.0 };
            var center = new Location(0, 0);
            var candidates = Markers;
            foreach (var scale in scales)
            {
                center = GetCenter(candidates, scale);
                var metersPerPixel = GetMetersPerPixelForZoom(scale);
                var point = GetPoint(center.Latitude, center.Longitude);
                var cell = ((int)(point.Item1 / metersPerPixel), (int)(point.Item2 / metersPerPixel));
                // Only candidates in the centre's cell go on to the next scale; if none share it
                // the previous set is kept, so candidates never becomes empty and GetCenter always
                // gets points.
                var inCell = candidates.Where(p => ((int)(p.Position.Item1 / metersPerPixel), (int)(p.Position.Item2 / metersPerPixel)) == cell).ToList();
                if (inCell.Count > 0)
                    candidates = inCell;
            }
            Control.MapView.Center = center;
            // Ends at zoom 11 on the mean of the densest cell at the finest scale.
            Control.MapView.ZoomLevel = 11;
        }

        // определение "плотной" области
        private Location GetCenter(List<PictureRecord> points, double scale)
        {
            // Создаём сетку для определения "плотной" области
            var metersPerPixel = GetMetersPerPixelForZoom(scale);
            // Per cell: latitude sum, longitude sum and photo count, enough for a mean without
            // keeping the points.
            var grid = new Dictionary<(int, int), (double latSum, double lonSum, int count)>();

            foreach (var p in points)
            {
                var gridX = (int)(p.Position.Item1 / metersPerPixel);
                var gridY = (int)(p.Position.Item2 / metersPerPixel);
                var key = (gridX, gridY);

                if (!grid.TryGetValue(key, out var val))
                    val = (0, 0, 0);

                grid[key] = (val.latSum + p.Location.Latitude, val.lonSum + p.Location.Longitude, val.count + 1);
            }

            // Находим клетку с максимальным количеством фото
            var densest = grid.OrderByDescending(g => g.Value.count).First();
            // On equal counts the stable sort keeps the cell enumerated first. An empty list would
            // make First throw; ZoomToPhotos rules that out.
            return new Location(densest.Value.latSum / densest.Value.count, densest.Value.lonSum / densest.Value.count);
        }

        // подписка на событие изменения viewport
        private void OnViewportChanged(EventHandler<ViewportChangedEventArgs> handler)
        {
            // This and OffViewportChanged act on Control.MapView as it is at subscribe and dispose
            // time.
            Control.MapView.ViewportChanged += handler;
        }

        // отписка от события изменения viewport
        private void OffViewportChanged(EventHandler<ViewportChangedEventArgs> handler)
        {
            Control.MapView.ViewportChanged -= handler;
        }

        // обработчик события изменения viewport
        private void MapView_ViewportChanged(Unit _)
        {
            UpdatePushpins();
        }

        // ключ точки для сравнения
        internal static string GetClusterKey(Cluster p)
        {
            // IDs are sorted before joining, so IDs 9 and 3 give "3_9" in any item order; location
            // does not enter the key.
            return string.Join("_", p.GetItems().Select(p => p.File.ObjID).OrderBy(x => x));
        }
    }


}
