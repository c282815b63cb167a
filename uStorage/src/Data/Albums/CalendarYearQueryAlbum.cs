/*
 * Represents one calendar year, persisted as Year. The range covers the whole year down to its
 * last second, and sorting uses the first day.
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
    public class CalendarYearQueryAlbum : QueryAlbum, ITreeNodeItemsCount, ICalendarObject
    {

        [ProtoMember(1)]
        public int Year;

        public CalendarYearQueryAlbum()

        {
            Type = AlbumType.CalendarYear;
        }

        public DateTime DtStart => new DateTime(Year, 1, 1);

        /// <summary>
        /// Example: Year 2024 gives 1 Jan 2025 after AddYears(1), then 31 Dec 2024 23:59:59 after
        /// subtracting one second.
        /// </summary>
        public DateTime DtEnd => new DateTime(Year, 1, 1).AddYears(1).AddSeconds(-1);

        public override SpecialEffect GetEffectType()
        {
            return SpecialEffect.CalendarYear;
        }

        public override int GetCoverFileId()
        {
            return CoverFileId;
        }

        public override DateTime SortDate => DtStart;
    }
}
