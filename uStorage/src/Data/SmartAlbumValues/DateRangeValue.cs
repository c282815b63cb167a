using System;

namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class DateRangeValue : BaseValue
    {
        [ProtoBuf.ProtoMember(1)] public System.DateTime date_from;
        [ProtoBuf.ProtoMember(2)] public System.DateTime date_to;

        public DateRangeValue()
        {
        }

        /// <summary>
        /// Equal only when both are DateRangeValue with the same two dates.
        /// </summary>
        public override bool IsEqual(BaseValue x)
        {
            return x is DateRangeValue && (x as DateRangeValue).date_from == date_from && (x as DateRangeValue).date_to == date_to;
        }
    }
}
