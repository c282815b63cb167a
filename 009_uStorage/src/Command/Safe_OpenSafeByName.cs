using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_OpenSafeByName : BaseCommand
    {
        public Safe_OpenSafeByName(string name) : base()
        {
            _params = new List<object>() { name };
        }
        internal override void Execute()
        {
            // The cache is reset after a safe opens.
            Safe_Open((string)_params[0]);
            ResetCache();
        }
    }
}
