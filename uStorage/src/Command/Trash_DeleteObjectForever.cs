/*
 * Permanently deletes one trash object, resolved from its stored ObjID, through Trash_Delete, and
 * then resets the executor's cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_DeleteObjectForever : BaseCommand
    {
        public Trash_DeleteObjectForever(TrashObject obj) : base(null)
        {
            args = new List<object>() { obj.ObjID };
        }
        internal override void ExecuteCore()
        {
            executor.Trash_Delete(executor.Obj((int)args[0]) as TrashObject);
            executor.ResetCache();
        }
    }
}
