using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_SetProperties : BaseCommand
    {
        public Safe_SetProperties(Safe safe, string name, string password, bool visibility) : base()
        {
            _params = new List<object>() { safe.ObjID, name, password, visibility };
        }
        internal override void Execute()
        {         
            (Obj(_params[0]) as Safe).SetName((string)_params[1]);
            (Obj(_params[0]) as Safe).SetPassword((string)_params[2]);
            (Obj(_params[0]) as Safe).Visibility = (bool)_params[3];
        }
    }
}
