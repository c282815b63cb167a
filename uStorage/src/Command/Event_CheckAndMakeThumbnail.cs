namespace uStorage.Command
{
    using uStorage.Data;

    public class Event_CheckAndMakeThumbnail : CommandWithReturnValue<bool>
    {
        /// <summary>
        /// Создает обложку для события (если требуется). В методе само поймет, нужно ли обрабатывать обложку
        /// </summary>
        public Event_CheckAndMakeThumbnail(Event target) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { target.ObjID };
        }
        internal override void ExecuteCore()
        {
            // The result comes from Thumbnails_EventCoverAndDates, which decides for itself
            // whether a cover is needed.
            returnValue = executor.Thumbnails_EventCoverAndDates(GetEvent(args[0]));
        }
    }
}
