/*
 * Sets a safe's name, password and visibility in that order, resolving the safe by its stored ID.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_SetProperties : BaseCommand
    {
        public Safe_SetProperties(Safe safe, string name, string password, bool visibility) : base(null)
        {
            args = new List<object>() { safe.ObjID, name, password, visibility };
        }
        /// <summary>
        /// The safe is looked up by ID once for each of the three setters, and no cache reset
        /// follows.
        /// </summary>
        internal override void ExecuteCore()
        {         
            (executor.Obj((int)args[0]) as Safe).SetName((string)args[1]);
            (executor.Obj((int)args[0]) as Safe).SetPass((string)args[2]);
            (executor.Obj((int)args[0]) as Safe).visible = (bool)args[3];
        }
    }
}
