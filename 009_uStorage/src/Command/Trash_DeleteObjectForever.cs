using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_DeleteObjectForever : BaseCommand
    {
        public Trash_DeleteObjectForever(TrashObject obj) : base()
        {
            _params = new List<object>() { obj.ObjID };
        }
        internal override void Execute()
        {
            // The trash entry is resolved by its ID before deletion.
            Trash_Delete(Obj((int)_params[0]) as TrashObject);
            ResetCache();
        }
    }
}
