/*
 * Deletes the safe looked up from its stored ObjID through Safe_Delete, then resets the executor's
 * cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_Delete : BaseCommand
    {
        public Safe_Delete(Safe s) : base(null)
        {
            args = new List<object>() { s.ObjID };
        }
        internal override void ExecuteCore()
        {
            executor.Safe_Delete(executor.Obj((int)args[0]) as Safe);
            executor.ResetCache();
        }
    }
}
