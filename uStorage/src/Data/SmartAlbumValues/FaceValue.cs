/*
 * Adds nothing to BaseValue; only its type tag sets it apart.
 */
namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class FaceValue : BaseValue
    {
        public FaceValue()
        {
        }
    }
}
