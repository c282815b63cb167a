/*
 * Sets a new password on a safe, looked up from its stored ObjID, by passing both to the
 * executor's Safe_SetPassword.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_ChangePassword : BaseCommand
    {
        public Safe_ChangePassword(Safe safe, string pass) : base(null)
        {
            args = new List<object>() { safe.ObjID,  pass };
        }
        internal override void ExecuteCore()
        {
            executor.Safe_SetPassword(executor.Obj((int)args[0]) as Safe, (string)args[1]);
        }
    }
}
