/*
 * Restores one trash entry found by its stored ID; if the restore throws, ResetCache is not
 * reached.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_RestoreObject : BaseCommand
    {
        public Trash_RestoreObject(TrashObject obj) : base(null)
        {
            args = new List<object>() { obj.ObjID };
        }
        internal override void ExecuteCore()
        {
            // The cache is reset after the restore.
            executor.Trash_Restore(executor.Obj((int)args[0]) as TrashObject);
            executor.ResetCache();
        }
    }
}
