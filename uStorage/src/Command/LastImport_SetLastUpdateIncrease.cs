/*
 * Sets LastImport's update increase from an int; it runs through ExecuteCore or at once via the
 * public Execute, which calls ExecuteCore directly.
 */
using System.Collections.Generic;

using uStorage.Data;

namespace uStorage.Command
{
    public class LastImport_SetLastUpdateIncrease : BaseCommand
    {
        public LastImport_SetLastUpdateIncrease(int value) : base(null)
        {
            args = new List<object>() { value };
        }

        internal override void ExecuteCore()
        {
            // Applies the increase value to LastImport.
            executor.LastImport.SetLastUpdeteIncrease((int)args[0]);
        }

        public void Execute()
        {
            ExecuteCore();
        }
    }
}
