/*
 * Hands the pictures, resolved from their IDs, and a name to SplitIntoNewEvent, and returns the
 * Event it produces as the command's result.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Event_Split : CommandWithReturnValue<Event>
    {
        public Event_Split(List<PictureFile> files, string eventName) : base(null)
        {
            args = new List<object>() { ToIDs(files), eventName };
        }

        internal override void ExecuteCore() // Real execution
        {
            returnValue = executor.SplitIntoNewEvent(ToPictureFiles(args[0] as List<int>), args[1] as string);
        }
    }
}
