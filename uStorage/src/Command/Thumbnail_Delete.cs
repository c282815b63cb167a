/*
 * Clears the library's WaitImage by setting it to null. No stored arguments are read when the
 * command runs.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Thumbnail_Delete: BaseCommand
    {
        public Thumbnail_Delete(int id) : base(null)
        {
            args = new List<object>() {  };
        }
        internal override void ExecuteCore()
        {
            executor.Library.WaitImage = null;
        }
    }
}
