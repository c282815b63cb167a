/*
 * Single-date argument. It shows as a short date in the current culture and equals only another
 * DateValue whose date has identical ticks.
 */
using System;

namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class DateValue : BaseValue
    {
        [ProtoBuf.ProtoMember(1)] public System.DateTime date;

        public DateValue()
        {
        }

        public override string ToString()
        {
            return date.ToShortDateString();
        }

        public override bool IsEqual(BaseValue x)
        {
            return x is DateValue && (x as DateValue).date == date;
        }
    }
}
