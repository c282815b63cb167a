/*
 * Sets only the visible field of a safe found by its stored ID; its name and password stay as they
 * are.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_SetVisibility : BaseCommand
    {
        public Safe_SetVisibility(Safe safe, bool visibility) : base(null)
        {
            args = new List<object>() { safe.ObjID, visibility };
        }
        internal override void ExecuteCore()
        {
            (executor.Obj((int)args[0])as Safe).visible = (bool)args[1];
        }
    }
}
