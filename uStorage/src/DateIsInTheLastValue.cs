/*
 * Relative-period argument made of a count, a DateIsInTheLast unit and a singular or plural flag.
 * ToString returns only the unit word, taken from one of two static tables chosen by
 * IsMultiplePeriods rather than by PeriodsCount, so the count never appears in the text. IsEqual
 * is inherited, so only the base Value string is compared.
 */
using System.Collections.Generic;
using uPhoto;namespace uStorage.Data.SmartAlbumValues
{
    [System.Serializable]
    [ProtoBuf.ProtoContract(SkipConstructor = true)]
    public class DateIsInTheLastValue : BaseValue
    {
        [ProtoBuf.ProtoMember(1)] public int PeriodsCount;
        [ProtoBuf.ProtoMember(2)] public DateIsInTheLast period;
        [ProtoBuf.ProtoMember(3)] public bool IsMultiplePeriods;

        public DateIsInTheLastValue()
        {
        }

        /// <summary>
        /// Both tables are built once, when the type is first used, so the TR texts read at that
        /// moment are kept for the rest of the run.
        /// </summary>
        static Dictionary<DateIsInTheLast, string> dictSingle = DicSingle();

        static Dictionary<DateIsInTheLast, string> dictMutiple = DicMultiple();

        static Dictionary<DateIsInTheLast, string> DicSingle()
        {
            return new Dictionary<DateIsInTheLast, string>()
            {
                {DateIsInTheLast.Day, TR.SmartAlbums.day},
                {DateIsInTheLast.Week, TR.SmartAlbums.week},
                {DateIsInTheLast.Month, TR.SmartAlbums.month},
                {DateIsInTheLast.Year, TR.SmartAlbums.year}
            };
        }

        static Dictionary<DateIsInTheLast, string> DicMultiple()
        {
            return new Dictionary<DateIsInTheLast, string>()
            {
                {DateIsInTheLast.Day, TR.SmartAlbums.days},
                {DateIsInTheLast.Week, TR.SmartAlbums.weeks},
                {DateIsInTheLast.Month, TR.SmartAlbums.months},
                {DateIsInTheLast.Year, TR.SmartAlbums.years}
            };
        }

        public override string ToString()
        {
            // A period missing from the chosen table throws KeyNotFoundException.
            if (!IsMultiplePeriods)
                return dictSingle[period];
            else
                return dictMutiple[period];
        }
    }
}
