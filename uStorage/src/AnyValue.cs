/*
 * Marker argument with no data of its own: it shows the TR.SmartAlbums.Any text and equals any
 * other AnyValue, whatever their Value strings.
 */
using uPhoto;namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class AnyValue : BaseValue
    {
        public AnyValue()
        {
        }

        public override string ToString()
        {
            return TR.SmartAlbums.Any;
        }

        public override bool IsEqual(BaseValue x)
        {
            return x is AnyValue;
        }
    }
}
