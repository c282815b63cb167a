/*
 * Rebuilds one event's cover and dates on demand; the event is stored by ObjID and looked up again
 * when the command runs.
 */
namespace uStorage.Command
{
    using uStorage.Data;

    public class Event_ForceUpdateThumbnail : BaseCommand
    {
        public Event_ForceUpdateThumbnail(Event target) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { target.ObjID };
        }

        internal override void ExecuteCore()
        {
            executor.Event_RebuildCoverAndDates(GetEvent(args[0]));
        }
    }
}
