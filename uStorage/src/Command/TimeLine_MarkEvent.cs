using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class TimeLine_MarkEvent : BaseCommand
    {
        public TimeLine_MarkEvent(Event ev, bool exclude) : base(null)
        {
            args = new List<object>() { ev.ObjID, exclude };
        }
        internal override void ExecuteCore()
        {
            // When exclude is true the event gets its timeline-exclusion link; otherwise the link
            // is removed.
            var ev = executor.Obj((int)args[0]) as Event;
            executor.Library.Links.RemoveAll(l => l.Type == LinkType.Event_Is_ExcludedFromTimeline && l.A == ev.ID);
            if ((bool)args[1])
                executor.Library.Links.Add(new Link_Event_Is_ExcludedFromTimeline(ev));
        }
    }
}
