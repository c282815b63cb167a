/*
 * Criterion value carrying a single integer, persisted as protobuf field 1. It is shown as its
 * decimal text and equals only another NumericValue with the same number.
 */
using System;

using ProtoBuf;


namespace uStorage.Data.SmartAlbumValues
{
    [Serializable()]
    [ProtoContract(SkipConstructor = true)]
    public class NumericValue : BaseValue
    {
        [ProtoMember(1)]
        public int Number;
        public override string ToString()
        {
            return Number.ToString();
        }
        public override bool IsEqual(BaseValue x)
        {
            return (x is NumericValue) && ((x as NumericValue).Number == this.Number);
        }
    }
}
