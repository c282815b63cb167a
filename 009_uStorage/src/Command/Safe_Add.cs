using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_Add : CommandWithReturnValue<Safe>
    {
        public Safe_Add(string name, string pass) : base()
        {
            _params = new List<object>() { name, pass };
        }
        internal override void Execute()
        {
            // The safe is created first and the required-open step runs after it.
            returnValue = Safe_Add((string)_params[0], (string)_params[1]);
            Safe_Open_Requierd();
        }
    }
}
