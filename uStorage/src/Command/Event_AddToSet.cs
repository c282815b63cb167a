/*
 * Links one event into an event set, resolving both from the stored IDs at execution.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Event_AddToSet : BaseCommand
    {
        public Event_AddToSet(Event target, EventSet set) : base(null)
        {
            args = new List<object>() { target.ObjID, set.ObjID };
        }

        internal override void ExecuteCore()
        {
            // The set is cast directly, so a wrong type throws; the event goes through GetEvent
            // and may be null.
            executor.linkManager.AddToSet(GetEvent(args[0]), (EventSet)executor.Obj((int)args[1]));
        }
    }
}
