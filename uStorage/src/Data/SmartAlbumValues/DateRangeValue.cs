using System;

namespace uStorage.Data.SmartAlbumValues
{
    /// <summary>
    /// Equality is inherited and compares only Value, not the two dates.
    /// </summary>
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class DateRangeValue : BaseValue
    {
        [ProtoBuf.ProtoMember(1)] public System.DateTime date_from;
        [ProtoBuf.ProtoMember(2)] public System.DateTime date_to;

        public DateRangeValue()
        {
        }
    }
}
