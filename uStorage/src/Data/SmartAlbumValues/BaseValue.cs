/*
 * Root of the smart album argument types. The subclasses are serialized under include tags 100 to
 * 121, so each tag must stay bound to its type for saved conditions to load. Plain values keep
 * their data in the Value string, which ToString shows and IsEqual compares; subclasses with their
 * own fields override IsEqual.
 */
namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    [ProtoBuf.ProtoInclude(100, typeof(AnyValue))]
    [ProtoBuf.ProtoInclude(101, typeof(KeywordNoneValue))]
    [ProtoBuf.ProtoInclude(102, typeof(FaceUnnamedValue))]
    [ProtoBuf.ProtoInclude(103, typeof(FaceValue))]
    [ProtoBuf.ProtoInclude(104, typeof(PhotoFlaggedValue))]
    [ProtoBuf.ProtoInclude(105, typeof(PhotoGPSTaggedValue))]
    [ProtoBuf.ProtoInclude(106, typeof(PhotoFavoritedValue))]
    [ProtoBuf.ProtoInclude(107, typeof(PhotoDuplicatedValue))]
    [ProtoBuf.ProtoInclude(108, typeof(PhotoMovieValue))]
    [ProtoBuf.ProtoInclude(109, typeof(CameraValue))]
    [ProtoBuf.ProtoInclude(110, typeof(LensValue))]
    [ProtoBuf.ProtoInclude(111, typeof(FlashValue))]
    [ProtoBuf.ProtoInclude(112, typeof(DateValue))]
    [ProtoBuf.ProtoInclude(113, typeof(DateRangeValue))]
    [ProtoBuf.ProtoInclude(114, typeof(DateIsInTheLastValue))]
    [ProtoBuf.ProtoInclude(115, typeof(DistanceMeasureValue))]
    [ProtoBuf.ProtoInclude(116, typeof(FileFormatValue))]
    [ProtoBuf.ProtoInclude(117, typeof(ShareTargetValue))]
    [ProtoBuf.ProtoInclude(118, typeof(MediaTypeValue))]
    [ProtoBuf.ProtoInclude(119, typeof(RatingValue))]
    [ProtoBuf.ProtoInclude(120, typeof(NumericValue))]
    [ProtoBuf.ProtoInclude(121, typeof(PhotoEditedValue))]
    public class BaseValue
    {
        [ProtoBuf.ProtoMember(1)] public string Value;

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Only null and the strings are checked, not the runtime type, so a CameraValue and a
        /// FaceValue with the same text compare equal.
        /// </summary>
        public virtual bool IsEqual(BaseValue x)
        {
            return x != null && Value == x.Value;
        }
    }
}
