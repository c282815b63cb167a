/*
 * Data-free marker for the duplicated criterion: ToString gives the localized Duplicated label and
 * every instance equals every other instance.
 */
using System;

using ProtoBuf;

using uStorage;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class PhotoDuplicatedValue : BaseValue
    {
        public override string ToString()
        {
            return uPhoto.TR.SmartAlbums.Duplicated;
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is PhotoDuplicatedValue);
        }
    }
}
