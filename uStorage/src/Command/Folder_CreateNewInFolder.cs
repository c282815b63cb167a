/*
 * Creates a named subfolder under an existing folder and returns it; the parent is stored by ObjID
 * and resolved with GetFolder at execution.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Folder_CreateNewInFolder : CommandWithReturnValue<Folder>
    {
        public Folder_CreateNewInFolder(Folder target, string newFolderName) : base(null)
        {
            args = new List<object>() { target.ObjID, newFolderName };
        }

        internal override void ExecuteCore()
        {
            // Returns the folder created inside the target.
            returnValue = (executor.linkManager.CreateFolderInFolder((string)args[1], GetFolder(args[0])));
        }
    }
}
