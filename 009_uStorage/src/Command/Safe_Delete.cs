using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_Delete : BaseCommand
    {
        public Safe_Delete(Safe s) : base()
        {
            _params = new List<object>() { s.ObjID };
        }
        internal override void Execute()
        {
            // The cache is reset once the safe is gone.
            Safe_Delete(Obj(_params[0]) as Safe);
            ResetCache();
        }
    }
}
