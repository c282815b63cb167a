namespace uStorage.Data;

/// <summary>
/// Success means a location was stored in the database.
/// </summary>
public enum GeoApiResult
{
    None,
    Success, // Geoloc in DB
    Failed
}
