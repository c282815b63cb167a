/*
 * Restores several trash objects at once. They are kept as IDs until execution and converted back
 * with ToTrashObjects before being passed to Trash_Restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uCoreServices.Logger;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_RestoreMultipleObject : BaseCommand
    {
        public Trash_RestoreMultipleObject(List<TrashObject> objects) : base(null)
        {
            args = new List<object>() { ToIDs(objects) };;
        }
        internal override void ExecuteCore()
        {
            try
            {
                executor.Trash_Restore(ToTrashObjects(args[0] as List<int>));
            }
            catch (Exception ex)
            {
                // The exception is logged with its full text and rethrown unchanged, so ResetCache
                // is not reached when the restore fails.
                Logger.Append("Error 45-87-235  ==>  " + ex.ToString());
                throw;
            }
            executor.ResetCache();
        }
    }
}
