/*
 * Drops each entry of the index's removable-file set whose Path equals the Path of any file in the
 * given list. The match is by path string, not by object, and the list is scanned once for every
 * set entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class RemoveMemoryCardFileCommand : BaseCommand
    {
        public RemoveMemoryCardFileCommand(List<RemovableFile> files) : base(null)
        {
            args = new List<object>() { files };
        }
        internal override void ExecuteCore()
        {
            List<RemovableFile> files = (List<RemovableFile>)args[0];
            executor.Library.Index.RemovableFiles.RemoveWhere(a => files.Where(c => c.Path == a.Path).Any());
        }
    }
}
