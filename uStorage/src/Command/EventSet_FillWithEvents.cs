/*
 * Adds a list of events to an event set in one link-manager call; unlike most commands here, it
 * keeps the objects themselves in args, not their IDs.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class EventSet_FillWithEvents : BaseCommand
    {
        public EventSet_FillWithEvents(List<Event> events, EventSet set) : base(null)
        {
            args = new List<object>() { set, events };
        }

        internal override void ExecuteCore()
        {
            var events = (List<Event>)args[1];
            executor.linkManager.AddToSet(events, (EventSet)args[0]);
        }
    }
}
