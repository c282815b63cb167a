using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_CloseSafeByName : BaseCommand
    {
        public Safe_CloseSafeByName(string name) : base()
        {
            _params = new List<object>() { name };
        }
        internal override void Execute()
        {
            // The cache is reset after a safe closes.
            Safe_Close((string)_params[0]);
            ResetCache();
        }
    }
}
