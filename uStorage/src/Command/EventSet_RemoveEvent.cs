/*
 * Unlinks one event from a caller-chosen event set through linkManager, unlike DeleteEventCommand,
 * which always uses the default EventsSet.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class EventSet_RemoveEvent : BaseCommand
    {
        public EventSet_RemoveEvent(Event target, EventSet set) : base(null)
        {
            // Target and set are kept as object references.
            args = new System.Collections.Generic.List<object>() { target, set };
        }

        internal override void ExecuteCore()
        {
            var ev = (Event)args[0];
            executor.linkManager.RemoveFromSet(ev, (EventSet)args[1]);
        }
    }
}
