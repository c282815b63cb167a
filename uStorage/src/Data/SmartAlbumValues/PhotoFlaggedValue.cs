/*
 * Data-free marker for the flagged criterion: ToString gives the localized Flagged label and all
 * instances compare equal.
 */
using System;

using ProtoBuf;


namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class PhotoFlaggedValue : BaseValue
    {
        public override string ToString()
        {
            return uPhoto.TR.SmartAlbums.Flagged;
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is PhotoFlaggedValue);
        }
    }
}
