/*
 * Collects map coordinates from the view model's saved locations and raw GPS metadata, then shows
 * up to fifty of them as markers and moves the map onto them. Update calls QueueMapRefresh, which
 * defers RefreshMap to the control's dispatcher queue so the map is changed on its UI thread.
 */
using GraphicProcessor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using uCoreServices.Logger;

namespace Calretec.WinUI.InfoPanel;

public sealed partial class LocationPad
{
    #region Map...
    internal void QueueMapRefresh()
    {
        this.DispatcherQueue.TryEnqueue(RefreshMap);
    }

    private void RefreshMap()
    {
        List<MapControl.Location> points = new();

        foreach (uStorage.Data.Location location in ViewModel.LocationsModel.locations)
        {
            try
            {
                // A location whose GPS is null, or whose values fail to convert, throws here; the
                // catch logs it and moves on, so one bad entry doesn't drop the rest.
                points.Add(new MapControl.Location(Convert.ToDouble(location.GPS.Latitude), Convert.ToDouble(location.GPS.Longitude)));
            }
            catch
            {
                Logger.Append($"Unable to place GPS point: {location.GPS?.Latitude}, {location.GPS?.Longitude}");
            }
        }

        foreach (MetaData_GPS gps in ViewModel.LocationsModel.gpsPoints)
        {
            GPSDecimal point = gps.ToDecimal();

            try
            {
                points.Add(new MapControl.Location(Convert.ToDouble(point.Latitude), Convert.ToDouble(point.Longitude)));
            }
            catch
            {
                Logger.Append($"Unable to place GPS point: {point.Latitude}, {point.Longitude}");
            }
        }

        // Only the first 50 points become markers, saved locations ahead of raw GPS points; with
        // 70 points, entries 51 to 70 are not drawn.
        List<MapControl.Location> shown = points.Take(50).ToList();
        this.mapItems.ItemsSource = shown.Select(l => new MapMarker<MapControl.Location>(l)).ToList();

        // Tests all points rather than shown, but both are empty or neither is.
        if (points.Count == 0)
        {
            this.mapContainer.ZoomLevel = 1;
            this.mapContainer.Center = new MapControl.Location(0, 0);
            return;
        }

        this.mapContainer.ZoomLevel = 13;
        // Centres on the last shown marker, so with more than 50 points the map centres on the
        // 50th point, not the final one.
        this.mapContainer.Center = shown.Last();
    }
    #endregion
}
