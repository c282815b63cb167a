using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class TimeLine_MarkEvent : BaseCommand
    {
        public TimeLine_MarkEvent(Event ev, bool exclude) : base()
        {
            _params = new List<object>() { ev.ObjID, exclude };
        }
        internal override void Execute()
        {
            // When exclude is true the event is added through Safes; otherwise it is removed.
            if ((bool)_params[1])
                Safes.Add(this.Obj(_params[0]) as Event);
            else
                Safes.Remove(this.Obj(_params[0]) as Event);
        }
    }
}
