/*
 * Moves albums and folders into a target folder by relinking the originals rather than cloning
 * them; the constructor accepts only a Folder target and stores IDs for ExecuteCore.
 */
using System;
using System.Collections.Generic;
using uStorage.Data;
using uStorage.Data.Albums;

namespace uStorage.Command
{
    public class Command_CutPaste : BaseCommand
    {
        public Command_CutPaste(DbPhysical target, List<DbPhysical> source) : base(null)
        {
            if (!(target is Folder))
            {
                throw new ArgumentException("");
            }
            args = new List<object>() { target.ObjID, ToIDs(source) };
        }

        internal override void ExecuteCore()
        {
            var folder = (Folder)executor.Obj((int)args[0]);
            foreach (var item in ToDbPhysicals((List<int>)args[1]))
            {
                // Items that are neither albums nor folders are passed over silently, whereas the
                // copy command throws on them.
                if (item is AlbumBase)
                {
                    executor.linkManager.MoveToFolder((AlbumBase)item, folder);
                }
                else if (item is Folder)
                {
                    executor.linkManager.MoveToFolder((Folder)item, folder);
                }
            }
        }
    }
}
