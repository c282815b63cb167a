/*
 * Opens the safe with the given name through the executor, then resets the cache.
 */
using System.Collections.Generic;
using uStorage.Data;

namespace uStorage.Command
{
    public class Safe_OpenSafeByName : BaseCommand
    {
        public Safe_OpenSafeByName(string name) : base(null)
        {
            // The name itself is the only argument; no safe ID is looked up here.
            args = new List<object>() { name };
        }
        internal override void ExecuteCore()
        {
            // The cache is reset after a safe opens.
            executor.Safe_Open((string)args[0]);
            executor.ResetCache();
        }
    }
}
