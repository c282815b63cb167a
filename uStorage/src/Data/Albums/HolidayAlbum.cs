/*
 * Describes a holiday span for calendar views. The dates come from Start and End, and sorting uses
 * End. The thumbnail path is built from CoverFileId, ObjID is always 0, the description is empty
 * and the effect is CalendarMonth.
 */
using System;
using System.Collections.Generic;
using uCoreServices;
using uCoreServices.Enumerations;
using uCoreServices.Interfaces;
using Calretec.BusinessLogic.Holidays;
using System.IO;

namespace uStorage.Data.Albums
{
    public partial class HolidayAlbum : ICalendarObject, IThumbObject
    {
        public DateTime Start;
        public DateTime End;

        public string Name;
        public int CoverFileId;


        public Holiday Holiday;



        public List<ICalendarObject_2> Items;

        public HolidayAlbum()
        {
        }

        public DateTime DtStart => Start;

        public DateTime DtEnd => End;

        /// <summary>
        /// Built from CoverFileId rather than ObjID, which is always 0 here. For example, cover 42
        /// gives "42.jpg" under the generic thumbnails path.
        /// </summary>
        public string ThumbnailUrl => Path.Combine(ThumbnailsEngine.PathGeneric, $"{CoverFileId}.jpg");

        public int ObjID => 0;

        public DateTime SortDate => End;

        public string GetDescription()
        {
            return string.Empty;
        }

        public SpecialEffect GetEffectType()
        {
            return SpecialEffect.CalendarMonth;
        }

        public string GetName()
        {
            return Name;
        }
    }
}
