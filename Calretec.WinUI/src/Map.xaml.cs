/*
 * Hosts a map page: the constructor picks a light or dark tile source from the theme and the geo
 * API settings, installs a disk tile cache, and makes the view model the data context before
 * subscribing it to viewport changes. On load it records the display scale and sets a starting
 * view. Double-taps recentre the map, and a tapped cluster publishes its photo files as a message.
 */
using System;
using System.Linq;
using MapControl;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.GeoApi;
using Calretec.WinUI.ViewModels;
using uPhoto;
using uStorage.Data;
using Windows.Foundation;
using MapControl.Caching;

namespace Calretec.WinUI;

public sealed partial class Map : Page
{
    public Map()
    {
        InitializeComponent();

        // The view model from the property initializer is both the binding context and, through
        // View, given a reference back to this page.
        DataContext = ViewModel;
        ViewModel.View = this;
        Loaded += Map_Loaded;

        var mapTileSource = GeoApiClient.MapTilesProviderAvailable
                                ? Theme.IsDark
                                      ? GeoApiClient.MapsSettings.MapUrlDark
                                      : GeoApiClient.MapsSettings.MapUrlLight
                                : string.Empty;

        MapView.MapLayer = new MapTileLayer
        {
            TileSource   = TileSource.Parse(mapTileSource),
            SourceName   = Theme.IsDark ? "Esri.WorldDarkGrayBase" : "Esri.WorldLightGrayBase"
        };

        // The cache is assigned on TileImageLoader itself rather than on this page's layer, and it
        // is stored under the library's default cache folder.
        TileImageLoader.Cache = new ImageFileCache(new ImageFileCacheOptions
        {
            ExpirationScanFrequency = TimeSpan.Zero,
            Path                    = TileImageLoader.DefaultCacheFolder,
        });

        ViewModel.SubscribeToViewport();
    }

    public MapViewModel ViewModel { get; } = new();

    string W_Map_services_unavailable()
    {
        return ResourceStrings.Places.Map_services_unavailable;
    }

    private void Map_Loaded(object sender, RoutedEventArgs e)
    {
        // XamlRoot is only available once the page is loaded, so the scale is read here and not in
        // the constructor.
        ViewModel.DpiScale  = XamlRoot.RasterizationScale;
        MapView.ZoomLevel   = 3;
        MapView.Center      = new global::MapControl.Location(29.784548925794873, -3.723712120538159);
    }

    private void MapView_DoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
    {
        // Turns the tap point from view pixels into a map location and moves there through
        // TargetCenter rather than setting Center.
        MapView.TargetCenter = MapView.ViewToLocation(e.GetPosition(MapView));
    }

    private void UIElement_OnTapped(object sender, TappedRoutedEventArgs e)
    {
        // The tap is marked handled before the cluster check, so it stops here even when the
        // sender carries no cluster.
        e.Handled = true;

        if (sender is not FrameworkElement { Tag: Cluster cluster }) 
            return;

        // Only each item's PictureFile is sent, as a materialized list.
        Messages.Instance.Publish(new MapShowPhotosCluster(cluster.GetItems().Select(p => p.PictureFile).ToList()));
    }
}
