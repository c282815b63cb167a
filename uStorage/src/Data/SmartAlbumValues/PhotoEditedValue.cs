/*
 * Data-free marker for the edited criterion: ToString gives the localized Edited label and any two
 * instances compare equal.
 */
using System;

using ProtoBuf;

using uStorage;

namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class PhotoEditedValue : BaseValue
    {
        public override string ToString()
        {
            return uPhoto.TR.SmartAlbums.Edited;
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is PhotoEditedValue);
        }
    }
}
