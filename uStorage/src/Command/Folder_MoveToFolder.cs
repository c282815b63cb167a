/*
 * Reparents one folder under another via linkManager; both folders are stored by ObjID, so
 * execution looks each of them up again.
 */
using uStorage.Data;

namespace uStorage.Command
{
    public class Folder_MoveToFolder : BaseCommand
    {
        public Folder_MoveToFolder(Folder child, Folder newparent) : base(null)
        {
            args = new System.Collections.Generic.List<object>() { child.ObjID, newparent.ObjID };
        }

        internal override void ExecuteCore()
        {
            // Moves the child folder under the new parent.
            executor.linkManager.MoveToFolder(GetFolder(args[0]), GetFolder(args[1]));
        }
    }
}
