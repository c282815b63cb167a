using Calretec.BusinessLogic.Holidays;

namespace uStorage.Data.Albums
{
    public partial class HolidayAlbum
    {
        /// <summary>The album of one holiday: its days, name and the pictures taken on it.</summary>
        public HolidayAlbum(Holiday holiday, HolidayGroup group)
        {
            Holiday = holiday;
            Name = holiday.Name;
            Start = holiday.Start;
            End = holiday.End;
            Items = group.ToList();
            CoverFileId = Items.OfType<DbBase>().Select(i => i.ObjID).FirstOrDefault();
        }
    }
}
