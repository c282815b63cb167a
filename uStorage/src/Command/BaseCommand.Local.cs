namespace uStorage.Command
{
    public abstract partial class BaseCommand
    {
        /// <summary>
        /// Runs the command at once on the calling thread against the open library, outside the
        /// command queue (used while importing, where the caller already holds the write session).
        /// </summary>
        internal void Redo()
        {
            instance = DB.Instance;
            executor = DB.DBInstance.Executor;
            ExecuteCore();
        }
    }
}
