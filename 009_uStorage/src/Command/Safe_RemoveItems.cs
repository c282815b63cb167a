using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_RemoveItems : BaseCommand
    {
        public Safe_RemoveItems(Safe safe, List<DbPhysical> items) : base()
        {
            _params = new List<object>() { safe.ObjID, parseFromDbPhysicalToInt(items) };
        }

        internal override void Execute()
        {            
            // Only events among the affected IDs get their cover and dates recomputed; Distinct
            // keeps each one to a single pass.
            var events = Safes.ByID(Obj(_params[0]) as Safe, parseFromIntToDbPhysical((List<int>)_params[1])).Distinct().Select(a=> Obj(a)).Where(a => a is Event);

            foreach (Event item in events)
            {
                this.Thumbnails_EventCoverAndDates(item);
            }
            ResetCache();
        }
    }
}
