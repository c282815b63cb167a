using uStorage.Data;

namespace uStorage.Command
{
    /// <summary>
    /// Переименовать файл.
    /// Этот метод не переносит файл, он изменяет только свойство
    /// </summary>
    public class DbPhysical_SetName : BaseCommand
    {
        public DbPhysical_SetName(DbPhysical obj, string newName) : base(null)
        {
            // Holds the object itself, not its ID, so the rename applies to that exact instance.
            args = new System.Collections.Generic.List<object>() { obj, newName };
        }

        internal override void ExecuteCore()
        {
            (args[0] as DbPhysical).SetNameInternal((string)this.args[1]);
        }

        /// <summary>
        /// Runs synchronously on the calling thread, bypassing the worker.
        /// </summary>
        public void Execute()
        {
            ExecuteCore();
        }
    }
}
