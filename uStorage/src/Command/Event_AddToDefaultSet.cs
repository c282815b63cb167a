using uStorage.Data;

namespace uStorage.Command
{
    /// <summary>
    /// Дефолтный эвент сет содержит все события что не состоят ни в одном сэте. При “удалении” эвента из эвент сета ему добавляется дефолтный сет
    /// </summary>
    public class Event_AddToDefaultSet : BaseCommand
    {
        public Event_AddToDefaultSet(Event target) : base(target) { }

        /// <summary>
        /// Adds the event to EventsSet, the set of events that belong to no other set.
        /// </summary>
        internal override void ExecuteCore() // Real execution
        {
            executor.linkManager.AddToSet(dbObject as Event, executor.EventsSet);
        }
    }
}
