/*
 * A scheduler with a limit of one, so queued tasks run one at a time in the order they were
 * queued.
 */
namespace Calretec.Threading
{
    public class OrderedTaskScheduler : LimitedConcurrencyLevelTaskScheduler
    {
        public OrderedTaskScheduler() : base(1)
        {
        }
    }
}
