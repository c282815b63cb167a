using System.Collections.Generic;
using uCoreServices;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_AddItems : BaseCommand
    {
        public Safe_AddItems(Safe safe, List<DbPhysical> items) : base()
        {
            // Items are kept as object IDs and turned back into objects when Execute runs.
            _params = new List<object>() { safe.ObjID, parseFromDbPhysicalToInt(items) };
        }
        internal override void Execute()
        {
            Safes.Add(Obj(_params[0]) as Safe, parseFromIntToDbPhysical(_params[1] as List<int>));
            // The cache is reset after a safe's contents change.
            ResetCache();
        }
    }
}
