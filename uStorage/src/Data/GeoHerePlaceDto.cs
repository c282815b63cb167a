using ProtoBuf;

namespace uStorage.Data
{
    /// <summary>
    /// The place a geocoding service returned for a location, kept with the location.
    /// </summary>
    [ProtoContract]
    public class GeoHerePlaceDto
    {
        [ProtoMember(1)] public string title;
        [ProtoMember(2)] public GeoHereAddressDto address = new GeoHereAddressDto();
    }

    /// <summary>The address part of a geocoded place.</summary>
    [ProtoContract]
    public class GeoHereAddressDto
    {
        [ProtoMember(1)] public string city;
        [ProtoMember(2)] public string stateCode;
        [ProtoMember(3)] public string countryName;
    }
}
