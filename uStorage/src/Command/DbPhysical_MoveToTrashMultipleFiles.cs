/*
 * Trashes a set of picture files, optionally relative to a parent, storing the file IDs in slot 0
 * and the parent ID or null in slot 1.
 */
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class DbPhysical_MoveToTrashMultipleFiles : BaseCommand
    {
        public DbPhysical_MoveToTrashMultipleFiles(List<PictureFile> list, DbBase parent) : base(null)
        {
            args = new List<object>() { ToIDs(list), null };
            if (parent != null)
            {
                args[1] = parent.ObjID;
            }
        }

        internal override void ExecuteCore()
        {
            // A null slot means no parent, and null is handed to MoveFilesToTrash.
            var parent = args[1] != null ? executor.Obj((int)args[1]) : null;
            // Distinct removes duplicates, under PictureFile's equality, before the executor call.
            var files = ToPictureFiles(args[0] as List<int>).Distinct().ToList();
            executor.MoveFilesToTrash(files, (PictureFileParent)parent);
        }
    }
}
