/*
 * Marker value with no data: its text is the localized SmartAlbums.None string and any two
 * instances compare equal.
 */
using System;

using ProtoBuf;


namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class KeywordNoneValue : BaseValue
    {
        public override string ToString()
        {
            return uPhoto.TR.SmartAlbums.None;
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is KeywordNoneValue);
        }
    }
}
