using System.Collections.Generic;
using uStorage.Data;
using static uStorage.Command.BaseCommand;

namespace uStorage.Command
{
    public class Event_Merge : BaseCommand
    {
        /// <summary>
        /// Объединить все выделенные события в одно новое по дате
        /// </summary>
        /// <param name="target">Событие, куда будут перемещены остальные</param>
        /// <param name="sourceEvents">События для объединения</param>
        public Event_Merge(Event target, List<Event> sourceEvents) : base(null)
        {
            args = new List<object>() { target.ObjID, ToIDs(sourceEvents) };
        }

        internal override void ExecuteCore()
        {
            // The target event is passed first and the source events are resolved into a list.
            executor.MergeEvents(GetEvent(args[0]), ToEvents(args[1] as List<int>));
        }
    }
}
