/*
 * Runs the cover-and-dates thumbnail check for every event in the executor's EventsSet, discarding
 * each returned value.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class Event_CheckAllCovers : BaseCommand
    {
        public Event_CheckAllCovers() : base(null){}
        internal override void ExecuteCore()
        {
            foreach (var ev in executor.EventSet_Events(executor.EventsSet))
            {
                executor.Thumbnails_EventCoverAndDates(ev);
            }
        }
    }
}
