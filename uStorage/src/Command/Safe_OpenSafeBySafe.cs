/*
 * Opens the safe looked up from its stored ObjID through Safe_Open, then resets the executor's
 * cache afterwards.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_OpenSafeBySafe : BaseCommand
    {
        public Safe_OpenSafeBySafe(Safe safe) : base(null)
        {
            args = new List<object>() { safe.ObjID };
        }
        internal override void ExecuteCore()
        {
            executor.Safe_Open(executor.Obj((int)args[0]) as Safe);
            executor.ResetCache();
        }
    }
}
