/*
 * Represents a single calendar month, persisted as Year and Month. The range runs from the first
 * day to the last day of the month. The name is formatted from the start date, and sorting uses
 * the start date.
 */
using ProtoBuf;
using System;
using uCoreServices;
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using uCoreServices.TreeView;

namespace uStorage.Data.Albums
{
    [ProtoContract(SkipConstructor = true)]
    public class CalendarMonthQueryAlbum : QueryAlbum, ITreeNodeItemsCount, ICalendarObject, IThumbObject
    {
        [ProtoMember(1)]
        public int Year;

        [ProtoMember(2)]
        public int Month;

        public CalendarMonthQueryAlbum()

        {
            Type = AlbumType.CalendarMonth;
        }

        /// <summary>
        /// Month must be 1–12 and Year valid, or DateTime throws. DtEnd is midnight of the last
        /// day, while the year album ends one second before the next year.
        /// </summary>
        public DateTime DtStart => new DateTime(Year, Month, 1);



        /// <summary>
        /// The end is the last day of the month. For example, Jan 2024 gives 1 Jan to 31 Jan.
        /// </summary>
        public DateTime DtEnd => new DateTime(Year, Month, DateTime.DaysInMonth(Year, Month));

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.CalendarMonth;
        }

        public override int GetCoverFileId()
        {
            return CoverFileId;
        }

        public override string GetName()
        {
            // "Y" is the culture's year-month pattern, for example "January 2024" in en-US.
            return $"{DtStart:Y}";
        }

        public override DateTime SortDate => DtStart;
    }
}
