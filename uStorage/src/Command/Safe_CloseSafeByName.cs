/*
 * Closes the safe with the given name through the executor and then resets its cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_CloseSafeByName : BaseCommand
    {
        public Safe_CloseSafeByName(string name) : base(null)
        {
            // The name is stored as given, not turned into a safe ID.
            args = new List<object>() { name };
        }
        internal override void ExecuteCore()
        {
            // The cache is reset after a safe closes.
            executor.Safe_Close((string)args[0]);
            executor.ResetCache();
        }
    }
}
