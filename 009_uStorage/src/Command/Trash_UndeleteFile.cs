using System.Collections.Generic;
using uCoreServices.Logger;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_UndeleteFile : BaseCommand
    {
        public Trash_UndeleteFile(PictureFile obj) : base()
        {
            _params = new List<object>() { obj.ObjID };
        }
        internal override void Execute()
        {
            List<object> stacks = new List<object>();
            stacks.RemoveAll(a => a is TrashObject && (a as TrashObject).DeletedObjectID == (int)_params[0]);

            // Drops every trash entry whose DeletedObjectID is this file's ID.
            Library.Objects.RemoveAll(a => a is TrashObject && (a as TrashObject).DeletedObjectID == (int)_params[0]);
        }
    }
}
