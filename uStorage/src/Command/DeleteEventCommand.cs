/*
 * Stores the event's ObjID at construction; on execution it looks the event up again through
 * executor before unlinking it.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    /// <summary>
    /// Removes the event from the executor's default EventsSet.
    /// </summary>
    public class DeleteEventCommand : BaseCommand
    {
        public DeleteEventCommand(Event e) : base(null)
        {
            args = new List<object>() { e.ObjID };
        }

        internal override void ExecuteCore()
        {
            // An ID that no longer names an Event gives null here, not a cast error.
            var ev = executor.Obj((int)args[0]) as Event;
            executor.linkManager.RemoveFromSet(ev, executor.EventsSet);
        }
    }
}
