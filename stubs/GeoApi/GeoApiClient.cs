namespace Calretec.BusinessLogic.GeoApi
{
    /// <summary>
    /// Stands in for the program's map service, an outside server that no part names: it would give the
    /// tile addresses of the light and dark maps. This stand-in offers none, so the maps draw no tiles and
    /// the map page shows its notice that the map services are unavailable.
    /// </summary>
    public static class GeoApiClient
    {
        public sealed class MapsSettingsInfo
        {
            public string MapUrlLight { get; set; }

            public string MapUrlDark { get; set; }
        }

        public static MapsSettingsInfo MapsSettings { get; } = new MapsSettingsInfo();

        /// <summary>A tile source is set for the maps.</summary>
        public static bool MapTilesProviderAvailable => !string.IsNullOrEmpty(MapsSettings.MapUrlLight) && !string.IsNullOrEmpty(MapsSettings.MapUrlDark);
    }
}
