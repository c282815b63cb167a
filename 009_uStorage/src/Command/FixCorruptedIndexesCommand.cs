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
            // bet runs first, then zf.
            executor.bet();
            executor.zf();
        }
    }
}
