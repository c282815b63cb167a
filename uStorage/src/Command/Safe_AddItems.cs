/*
 * Adds items to a safe. The safe and the items are stored as IDs and turned back into objects
 * through the executor at execution, after which the executor's cache is reset.
 */
using System.Collections.Generic;
using uCoreServices;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_AddItems : BaseCommand
    {
        public Safe_AddItems(Safe safe, List<DbPhysical> items) : base(null)
        {
            args = new List<object>() { safe.ObjID, ToIDs(items) };
        }
        internal override void ExecuteCore()
        {
            executor.Safes.Add(executor.Obj((int)args[0]) as Safe, ToDbPhysicals(args[1] as List<int>));
            executor.ResetCache();
        }
    }
}
