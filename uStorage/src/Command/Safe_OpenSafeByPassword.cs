using System.Collections.Generic;

namespace uStorage.Command
{
    /// <summary>Opens the safes whose password is the one given; the others stay closed.</summary>
    public class Safe_OpenSafeByPassword : BaseCommand
    {
        public Safe_OpenSafeByPassword(string password) : base(null)
        {
            args = new List<object>() { password };
        }

        internal override void ExecuteCore()
        {
            executor.Safes_ProcessTag((string)args[0]);
            executor.ResetCache();
        }
    }
}
