using System.Collections.Concurrent;

using uCoreServices;
using uCoreServices.Logger;
using uStorage.Command;
using Logger = uCoreServices.Logger.Logger;

namespace uStorage
{
    /// <summary>
    /// Counts logged commands so the caller knows when enough changes have piled up to save.
    /// </summary>
    public class DbLog
    {
        /// <summary>
        /// Static, so the count is shared by every DbLog. Interlocked keeps concurrent updates from
        /// being lost.
        /// </summary>
        volatile static int logQueueSize;
        /// <summary>
        /// Per-instance threshold. With the default of 600, saving is needed from the 601st command
        /// on.
        /// </summary>
        public volatile int Counter = 600;
        
        /// <summary>Counts a command, or a change made outside one (an added file, the settings): with none, the log is empty.</summary>
        public void Put(BaseCommand command = null)
        {
            System.Threading.Interlocked.Increment(ref logQueueSize);
        }
        internal void Clear()
        {
            System.Threading.Interlocked.Exchange(ref logQueueSize, 0);
        }
        public bool IsNeedSaveLog()
        {
            return logQueueSize > Counter;
        }
        public bool IsQueueEmpty()
        {
            return logQueueSize == 0;
        }
    }
}
