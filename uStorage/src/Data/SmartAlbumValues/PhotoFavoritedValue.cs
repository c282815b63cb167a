/*
 * Data-free marker for the favorite criterion: ToString gives the localized Favorite label and any
 * two instances compare equal.
 */
using System;

using ProtoBuf;


namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class PhotoFavoritedValue : BaseValue
    {
        public override string ToString()
        {
            return uPhoto.TR.SmartAlbums.Favorite;
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is PhotoFavoritedValue);
        }
    }
}
