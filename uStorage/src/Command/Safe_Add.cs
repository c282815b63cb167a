/*
 * Creates a safe from a name and password and hands it back through returnValue.
 * Safe_Open_Requierd is then called on the executor once the safe has been added.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_Add : CommandWithReturnValue<Safe>
    {
        public Safe_Add(string name, string pass) : base(null)
        {
            args = new List<object>() { name, pass };
        }
        internal override void ExecuteCore()
        {
            returnValue = executor.Safe_Add((string)args[0], (string)args[1]);
            executor.Safe_Open_Requierd();
        }
    }
}
