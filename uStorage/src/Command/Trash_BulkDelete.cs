/*
 * Deletes a batch of trash objects in one Trash_Delete call. The enumerable itself is stored
 * rather than IDs, so a lazy sequence is enumerated only at execution.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_BulkDelete : BaseCommand
    {
        public Trash_BulkDelete(IEnumerable<TrashObject> obj) : base(null)
        {
            args = new List<object>();
            args.Add(obj);
        }
        internal override void ExecuteCore()
        {
            executor.Trash_Delete(args[0] as IEnumerable<TrashObject>);
            executor.ResetCache();
        }
    }
}
