using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_ChangePassword : BaseCommand
    {
        public Safe_ChangePassword(Safe safe, string pass) : base()
        {
            // Stores the safe's ID, not the safe, with the new password.
            _params = new List<object>() { safe.ObjID,  pass };
        }
        internal override void Execute()
        {
            Safe_SetPassword(Obj(_params[0]) as Safe, (string)_params[1]);
        }
    }
}
