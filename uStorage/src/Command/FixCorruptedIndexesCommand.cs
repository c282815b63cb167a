/*
 * Rebuilds the executor's indexes in two steps, pruning first and refilling after; it takes no
 * arguments.
 */
namespace uStorage.Command
{
    public class FixCorruptedIndexesCommand : BaseCommand
    {
        public FixCorruptedIndexesCommand() : base(null)
        {
            args = null;
        }

        internal override void ExecuteCore()
        {
            executor.PruneIndexes();
            executor.RefillIndexes();
        }
    }
}
