/*
 * Moves a single physical object, resolved from its stored ID, to the trash, and then resets the
 * executor's cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class DbPhysical_MoveToTrash : BaseCommand
    {
        public DbPhysical_MoveToTrash(DbPhysical obj) : base(null)
        {
            args = new List<object>() { obj.ObjID };
        }

        internal override void ExecuteCore()
        {
            // If the ID no longer resolves to a DbPhysical, null is passed on as is.
            DbBase obj = GetDbPhysical(args[0]);
            executor.MoveToTrash(obj);
            executor.ResetCache();
        }
    }
}
