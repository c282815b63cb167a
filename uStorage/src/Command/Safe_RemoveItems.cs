/*
 * Runs Safes.ByID with a safe and the given items, both stored as IDs. It then recalculates cover
 * and dates for each affected event before resetting the cache.
 */
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_RemoveItems : BaseCommand
    {
        public Safe_RemoveItems(Safe safe, List<DbPhysical> items) : base(null)
        {
            args = new List<object>() { safe.ObjID, ToIDs(items) };
        }

        internal override void ExecuteCore()
        {            
            // The result of ByID is deduplicated and resolved to objects, and only Events are
            // kept. Each event is therefore refreshed once, and other item types are ignored.
            var events = executor.Safes.ByID(executor.Obj((int)args[0]) as Safe, ToDbPhysicals((List<int>)args[1])).Distinct().Select(a=> executor.Obj(a)).Where(a => a is Event);

            foreach (Event item in events)
            {
                executor.Thumbnails_EventCoverAndDates(item);
            }
            executor.ResetCache();
        }
    }
}
