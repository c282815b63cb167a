using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_OpenSafeBySafe : BaseCommand
    {
        public Safe_OpenSafeBySafe(Safe safe) : base()
        {
            _params = new List<object>() { safe.ObjID };
        }
        internal override void Execute()
        {
            // The safe is resolved by ID when the command runs.
            Safe_Open(Obj(_params[0]) as Safe);
            ResetCache();
        }
    }
}
