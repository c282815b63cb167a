using ProtoBuf;

namespace uStorage.Data
{
    /// <summary>
    /// The place a geocoding service returned for a location, kept with the location.
    /// </summary>
    [ProtoContract]
    public class GeoHerePlaceDto
    {
    }
}
