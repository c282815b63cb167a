using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Trash_BulkDelete : BaseCommand
    {
        public Trash_BulkDelete(IEnumerable<TrashObject> obj) : base()
        {
            _params = new List<object>();
            // The sequence itself is stored, so it is read when Execute runs.
            _params.Add(obj);
        }
        internal override void Execute()
        {
            Trash_Delete(_params[0] as IEnumerable<TrashObject>);
            ResetCache();
        }
    }
}
