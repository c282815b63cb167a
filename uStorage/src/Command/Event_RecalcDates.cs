/*
 * Recalculates one event's dates by ID; an ID that is not an Event gives null, and that is passed
 * straight to the executor.
 */
namespace uStorage.Command
{
    using uStorage.Data;

    public class Event_RecalcDates : BaseCommand
    {
        public Event_RecalcDates(Event target) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { target.ObjID };
        }

        internal override void ExecuteCore()
        {
            executor.Event_RecalcDates(GetEvent(args[0]));
        }
    }
}
