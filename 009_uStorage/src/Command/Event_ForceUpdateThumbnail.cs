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
            // Uses the single-event yv overload.
            executor.yv(GetEvent(args[0]));
        }
    }
}
