using System;
using System.Collections.Generic;
using System.Linq;
using uStorage.Data;

namespace uStorage.Command
{
    public class RemoveMemoryCardFileCommand : BaseCommand
    {
        public RemoveMemoryCardFileCommand(List<RemovableFile> files) : base()
        {
            _params = new List<object>() { files };
        }
        internal override void Execute()
        {
            List<RemovableFile> files = (List<RemovableFile>)_params[0];
            // Matches by Path alone, so a removable file is dropped if any passed file shares its
            // path.
            Library.Index.RemovableFiles.RemoveWhere(a => files.Where(c => c.Path == a.Path).Any());
        }
    }
}
