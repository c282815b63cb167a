/*
 * Copies albums and folders into a target folder: the constructor accepts only a Folder target and
 * stores its ID plus the source IDs, and ExecuteCore clones each source through the executor and
 * moves the clone under the folder.
 */
using System;
using System.Collections.Generic;
using uStorage.Data;
using uStorage.Data.Albums;
using uStorage.Data.Interfaces;

namespace uStorage.Command
{
    public class Command_CopyPaste : BaseCommand
    {
        public Command_CopyPaste(DbPhysical target, List<DbPhysical> source) : base(null)
        {
            // Checked at construction so the Folder cast on args[0] in ExecuteCore holds.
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
                DbPhysical copy = null;
                // An album that does not implement IDBObjectClonable is skipped without error; an
                // item that is neither album nor folder throws NotImplementedException.
                if (item is AlbumBase)
                {
                    if (item is IDBObjectClonable)
                    {
                        copy = (AlbumBase)executor.Clone(item);
                        executor.linkManager.MoveToFolder((AlbumBase)copy, folder);
                    }
                }
                else if (item is Folder)
                {
                    copy = executor.Clone_Folder(item as Folder);
                    executor.linkManager.MoveToFolder((Folder)copy, folder);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }
    }
}
