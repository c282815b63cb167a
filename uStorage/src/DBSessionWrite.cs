/*
 * Holds the write side of the lock shared with DBSessionRead for the life of a using block, so one
 * writer excludes all read sessions and other writers; Run wraps a single action in one such
 * session.
 */
using System;
using System.Threading;
using uCoreServices.uException;

namespace uStorage
{
    public partial class DBSessionWrite : IDisposable
    {
        public DBSessionWrite()
        {
            if (Thread.CurrentThread.ManagedThreadId == UIThreadWatcher.Id)
            {
                // Same UI-thread polling as the read session. Other threads block without a
                // timeout.
                while (!DBSessionRead._lock.TryEnterWriteLock(0))
                {
                    Thread.Sleep(1);
                }
            }
            else
                DBSessionRead._lock.EnterWriteLock();
        }
        
        /// <summary>
        /// Must run on the thread that entered the lock, because ReaderWriterLockSlim throws when
        /// another thread exits it.
        /// </summary>
        public void Dispose() => DBSessionRead._lock.ExitWriteLock();

        public static void Run(Action action)
        {
            // The using block releases the write lock even when the action throws.
            using (DBSessionWrite _lock = new DBSessionWrite())
            {
                action();
            }
        }
    }
}
