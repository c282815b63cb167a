/*
 * Stores what is known of a place for protobuf-net. That covers IPTC location fields and GPS
 * coordinates, each with the source it came from, plus forward and reverse geocoding results. It
 * also keeps response ids and the HerePlaceId and HerePlace data with its language code.
 */
using ProtoBuf;
using uStorage;
using uStorage.Data;
using GraphicProcessor;
namespace uStorage.Data
{
    [ProtoContract(SkipConstructor = true)]
    public sealed partial class Location : DbBase
    {
        [ProtoMember(1)]
        public MetaData_IPTC IPTC;

        [ProtoMember(2)]
        public int ApiResponseId;

        [ProtoMember(3)]
        public int HereResponseId;

        [ProtoMember(4)]
        public string LangCode;

        [ProtoMember(5)]
        public GPSDecimal GPS;

        [ProtoMember(6)]
        public GeoDataSource IPTCSource;

        [ProtoMember(7)]
        public GeoDataSource GPSSource;

        [ProtoMember(8)]
        public GeoApiResult ForwardResult;

        [ProtoMember(9)]
        public GeoApiResult ReverseResult;

        [ProtoMember(10)]
        public string HerePlaceId;

        [ProtoMember(11)]
        public GeoHerePlaceDto HerePlace;
    }
}
