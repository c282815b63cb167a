/*
 * Closes the safe looked up from its stored ObjID through Safe_Close, then resets the executor's
 * cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_CloseSafeBySafe : BaseCommand
    {
        public Safe_CloseSafeBySafe(Safe safe) : base(null)
        {
            args = new List<object>() { safe.ObjID };
        }
        internal override void ExecuteCore()
        {
            executor.Safe_Close(executor.Obj((int)args[0]) as Safe);
            executor.ResetCache();
        }
    }
}
