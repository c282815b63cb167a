/*
 * Hosts a map in the location pad and sets the pad's title, edit button and visual state from the
 * view model's location data. The constructor builds the map and its marker layer. Init must
 * supply the view model before Update runs. Update picks a state from how many locations and GPS
 * points there are, then queues a map refresh. Tapping the business or title areas publishes a
 * places selection message.
 */
using MapControl;
using MapControl.Caching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Calretec.BusinessLogic;
using Calretec.BusinessLogic.GeoApi;
using Calretec.BusinessLogic.Models;
using Calretec.WinUI.ViewModels;
using System;
using System.Linq;
using uStorage.Data;

namespace Calretec.WinUI.InfoPanel;

public sealed partial class LocationPad : UserControl
{
    private MapControl.Map mapContainer;

    /// <summary>
    /// Marker layer placed inside mapContainer; its items are set by RefreshMap.
    /// </summary>
    private MapControl.MapItemsControl mapItems = new();

    public InfoPanelViewModel ViewModel { get; private set; }


    public LocationPad()
    {
        InitializeComponent();

        // Built in code and added to layerMap; this starting centre and zoom hold only until the
        // refresh queued by Update moves the map.
        this.mapContainer = new()
        {
            ManipulationMode = Microsoft.UI.Xaml.Input.ManipulationModes.All,
            Background = new SolidColorBrush(Theme.Current.CardBackgroundFillColorDefaultBrush),
            MinZoomLevel = 2,
            MaxZoomLevel = 21,
            ZoomLevel = 11,
            Center = new MapControl.Location(53.5, 8.2),
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        this.mapContainer.Children.Add(this.mapItems);

        this.layerMap.Children.Add(this.mapContainer);

        // Markers take their look from the MarkerTemplate resource and their position from a
        // property named Location on each item.
        this.mapItems.ItemTemplate = (DataTemplate)this.Resources["MarkerTemplate"];
        this.mapItems.LocationMemberPath = "Location";
    }


    #region Methods...
    /// <summary>
    /// Must run before Update, which reads ViewModel directly.
    /// </summary>
    public void Init(InfoPanelViewModel cm)
    {
        ViewModel = cm;
        DataContext = ViewModel;
    }

    public void Update()
    {
        // The tile layer is made once and later calls skip this; the dark or light URL is picked
        // now, so a later theme change keeps the old tiles. With no provider or an empty URL no
        // layer is set and the next Update tries again.
        if (this.mapContainer.MapLayer == null)
        {
            string tileSource = (GeoApiClient.MapTilesProviderAvailable ?
                (Theme.IsDark ? GeoApiClient.MapsSettings.MapUrlDark : GeoApiClient.MapsSettings.MapUrlLight) : string.Empty);

            if (!string.IsNullOrEmpty(tileSource))
            {
                this.mapContainer.MapLayer = new MapTileLayer
                {
                    TileSource = TileSource.Parse(tileSource),
                    SourceName = Theme.IsDark ? "Dark" : "Light"
                };

                // Sets the file cache on the static TileImageLoader, under its default cache
                // folder.
                TileImageLoader.Cache = new ImageFileCache(new ImageFileCacheOptions { ExpirationScanFrequency = TimeSpan.Zero, Path = TileImageLoader.DefaultCacheFolder });
            }
        }

        var lm = this.ViewModel.LocationsModel;

        // More than one location means Multiple; no locations and no GPS points means Empty;
        // anything else, one location or only GPS points, means Single.
        if (lm.locations.Count > 1)
        {
            VisualStateManager.GoToState(this, "Multiple", false);
            lm.LocationTitle = string.Empty;
            lm.LocationTitle = uPhoto.ResourceStrings.Places.Multiple_locations;
            lm.BtnEditVisibility = lm.gpsPoints.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            lm.BtnEditEnabled = lm.CanChangeLocation;
        }
        else if (lm.locations.Count == 0 && lm.gpsPoints.Count == 0)
        {
            VisualStateManager.GoToState(this, "Empty", false);
            // A picture without a place offers one (a tap on the title asks it).
            lm.LocationTitle = uPhoto.ResourceStrings.Places.Add_a_Location;
            // gpsPoints is empty in this branch, so the button is collapsed.
            lm.BtnEditVisibility = lm.gpsPoints.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            lm.BtnEditEnabled = lm.CanChangeLocation;
        }
        else
        {
            // False when only GPS points exist; the title then keeps its previous text.
            if (lm.locations.Any())
            {
                if (lm.locations[0].HerePlace != null)
                {
                    string second = lm.locations[0].HerePlace.title;
                    string first = lm.locations[0].IPTC?.ToString() ?? string.Empty;

                    if (first == second)
                    {
                        lm.LocationTitle = second ?? string.Empty;
                    }
                    else
                    {
                        string addr = $"{lm.locations[0].HerePlace.address.city}, {lm.locations[0].HerePlace.address.stateCode}, {lm.locations[0].HerePlace.address.countryName}";
                        // An empty place title gives the IPTC text; a title equal to "city,
                        // stateCode, countryName" also gives the IPTC text; otherwise both are
                        // joined, so title "Cafe" with IPTC "Berlin" gives "Cafe, Berlin".
                        lm.LocationTitle = string.IsNullOrEmpty(second) ? first : addr.Equals(second) ? first : $"{second}, {first}";
                    }
                }
                else
                {
                    // With no place, missing or empty IPTC data falls back to the add-a-location
                    // prompt.
                    lm.LocationTitle = lm.locations[0].IPTC == null || lm.locations[0].IPTC.IsEmpty() ? uPhoto.ResourceStrings.Places.Add_a_Location : lm.locations[0].IPTC.ToString();
                }
            }

            VisualStateManager.GoToState(this, "Single", false);
            lm.BtnEditVisibility = Visibility.Visible;
            lm.BtnEditEnabled = lm.CanChangeLocation;
        }

        // The panel shows if any location has GPS not flagged IsOverTheWorld or any raw GPS point
        // exists.
        bool hasPoints = lm.locations.Any(l => l.GPS is not null && !l.GPS.IsOverTheWorld)
            || lm.gpsPoints.Count > 0;
        this.mapPanel.Visibility = hasPoints ? Visibility.Visible : Visibility.Collapsed;

        // Queued even when the panel is collapsed.
        QueueMapRefresh();
    }

    private void PlaceBusiness_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        // Publishes whatever the location count, unlike the two handlers below.
        Messages.Instance.Publish(new PlacesElementSelected(null, null));
    }

    private void LocationTitle_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        // Only a single location opens the selection; with none or several the tap does nothing.
        if (ViewModel.LocationsModel.locations.Count == 1)
        {
            Messages.Instance.Publish(new PlacesElementSelected(null, null));
        }
    }

    private void Singelocation_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        if (ViewModel.LocationsModel.locations.Count == 1)
        {
            Messages.Instance.Publish(new PlacesElementSelected(null, null));
        }
    }
    #endregion

}
