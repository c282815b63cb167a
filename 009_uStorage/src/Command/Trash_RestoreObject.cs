using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_RestoreObject : BaseCommand
    {
        public Trash_RestoreObject(TrashObject obj) : base()
        {
            _params = new List<object>() { obj.ObjID };
        }
        internal override void Execute()
        {
            // The cache is reset after the restore.
            Trash_Restore(Obj((int)_params[0]) as TrashObject);
            ResetCache();
        }
    }
}
