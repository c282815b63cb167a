/*
 * Wraps read access to a static, recursion-enabled reader-writer lock in a disposable session. On
 * the UI thread the constructor polls with a zero timeout and sleeps 1 ms between tries; other
 * threads block in EnterReadLock. Run executes an action inside one session.
 */
using System;
using System.Threading;
using uCoreServices.uException;

namespace uStorage
{
    public partial class DBSessionRead : IDisposable
    {
        internal static ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        internal static int Timeout = 5000;

        public DBSessionRead()
        {
            if (Thread.CurrentThread.ManagedThreadId == UIThreadWatcher.Id)
            {
                while (!_lock.TryEnterReadLock(0))
                {
                    Thread.Sleep(1);
                }
            }
            else
                _lock.EnterReadLock();
        }

        /// <summary>
        /// Must run exactly once per constructed session and on the same thread, because
        /// ReaderWriterLockSlim requires the owning thread to exit.
        /// </summary>
        public void Dispose() => _lock.ExitReadLock();

        public static void Run(Action action)
        {
            using (DBSessionRead _lock = new DBSessionRead())
            {
                action();
            }
        }
    }
}
