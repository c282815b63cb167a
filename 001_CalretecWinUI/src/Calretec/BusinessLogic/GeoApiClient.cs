namespace Calretec.BusinessLogic.GeoApi
{
    /// <summary>The map services: the tile sources of the light and dark maps.</summary>
    public static class GeoApiClient
    {
        public sealed class MapsSettingsInfo
        {
            public string MapUrlLight { get; set; } = "https://tile.openstreetmap.org/{z}/{x}/{y}.png";

            public string MapUrlDark { get; set; } = "https://basemaps.cartocdn.com/dark_all/{z}/{x}/{y}.png";
        }

        public static MapsSettingsInfo MapsSettings { get; } = new MapsSettingsInfo();

        /// <summary>A tile source is set for the maps.</summary>
        public static bool MapTilesProviderAvailable => !string.IsNullOrEmpty(MapsSettings.MapUrlLight) && !string.IsNullOrEmpty(MapsSettings.MapUrlDark);
    }
}
