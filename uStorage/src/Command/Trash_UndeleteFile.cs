/*
 * Removes from the library records every trash entry whose deleted-object ID equals the given
 * picture file's ID.
 */
using System.Collections.Generic;
using uCoreServices.Logger;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_UndeleteFile : BaseCommand
    {
        public Trash_UndeleteFile(PictureFile obj) : base(null)
        {
            // Only the file's ID is stored, and ExecuteCore never looks the file object up again.
            args = new List<object>() { obj.ObjID };
        }
        internal override void ExecuteCore()
        {
            List<object> stacks = new List<object>();
            stacks.RemoveAll(a => a is TrashObject && (a as TrashObject).DeletedObjectID == (int)args[0]);

            // Drops every trash entry whose DeletedObjectID is this file's ID.
            executor.Library.Records.RemoveAll(a => a is TrashObject && (a as TrashObject).DeletedObjectID == (int)args[0]);
        }
    }
}
