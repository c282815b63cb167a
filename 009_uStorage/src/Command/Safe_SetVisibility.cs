using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_SetVisibility : BaseCommand
    {
        public Safe_SetVisibility(Safe safe, bool visibility) : base()
        {
            _params = new List<object>() { safe.ObjID, visibility };
        }
        internal override void Execute()
        {
            (Obj(_params[0])as Safe).Visibility = (bool)_params[1];
        }
    }
}
