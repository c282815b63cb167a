/*
 * Abstract base for the built-in album kinds. Each subtype is registered with its own protobuf tag
 * from 406 to 422, with 408 unused, so loading recreates the concrete type. These tags must stay
 * stable to read existing files. Cover state is stored as members 1–3; protobuf-net numbers
 * members per type, so these do not clash with AlbumBase's 1–3.
 */
using ProtoBuf;
using uCoreServices.Enumerations;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true),
     ProtoInclude(406, typeof(SmartAlbum)),
     ProtoInclude(407, typeof(SmugMugAlbumsSet)),
     ProtoInclude(409, typeof(CalendarYearQueryAlbum)),
     ProtoInclude(410, typeof(FavoritesQueryAlbum)),
     ProtoInclude(411, typeof(TaggedQueryAlbum)),
     ProtoInclude(412, typeof(Last12MonthsQueryAlbum)),
     ProtoInclude(413, typeof(GoogleAlbumsSet)),
     ProtoInclude(414, typeof(FlickrAlbumsSet)),
     ProtoInclude(415, typeof(Screenshots)),
     ProtoInclude(416, typeof(LongExposure)),
     ProtoInclude(417, typeof(SelfiesAlbum)),
     ProtoInclude(418, typeof(VideosAlbum)),
     ProtoInclude(419, typeof(PortraitAlbum)),
     ProtoInclude(420, typeof(PanoramasAlbum)),
     ProtoInclude(421, typeof(HDRAlbum)),
     ProtoInclude(422, typeof(CalendarMonthQueryAlbum))]
    public abstract partial class QueryAlbum : AlbumBase
    {
        [ProtoMember(1)]
        public bool UserCover;

        [ProtoMember(2)]
        public double CoverScore;

        [ProtoMember(3)]
        public bool UpdateCoverBitmap;

        public QueryAlbum()
        { }



        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.Normal;
        }
    }
}
