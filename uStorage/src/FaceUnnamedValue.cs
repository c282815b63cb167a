/*
 * Marker argument with no data: it always shows the TR.Faces.unnamed text and equals any other
 * FaceUnnamedValue, regardless of Value.
 */
using uPhoto;namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class FaceUnnamedValue : BaseValue
    {
        public FaceUnnamedValue()
        {
        }

        public override string ToString()
        {
            return TR.Faces.unnamed;
        }

        public override bool IsEqual(BaseValue x)
        {
            return x is FaceUnnamedValue;
        }
    }
}
