/*
 * Provides a task scheduler that runs queued tasks on thread-pool threads with at most a set
 * number of worker loops at once. QueueTask adds each task to the end of a shared list and starts
 * a new worker only while fewer than the limit are active. Each worker takes tasks from the front
 * until the list is empty and then gives up its slot. The list itself is the lock for the queue
 * and the worker count. A thread-static flag allows inline execution only on a thread that is
 * already running a worker loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calretec.Threading
{
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// Set only while a pool thread is inside a worker loop, so inlined tasks stay within the
        /// concurrency limit.
        /// </summary>
        [ThreadStatic]
        private static bool _currentThreadIsProcessingItems;
        private readonly LinkedList<Task> _tasks = new LinkedList<Task>();
        private readonly int _maxDegreeOfParallelism;
        private int _delegatesQueuedOrRunning = 0;
        private Task _last = null;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            // Zero or a negative value would leave no worker to run anything.
            if (maxDegreeOfParallelism < 1)
                throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            _maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel
        {
            get { return _maxDegreeOfParallelism; }
        }

        protected sealed override void QueueTask(Task task)
        {
            lock (_tasks)
            {
                _tasks.AddLast(task);
                // Once the limit is reached, a running worker will reach this task later in its
                // loop.
                if (_delegatesQueuedOrRunning >= _maxDegreeOfParallelism) return;
                ++_delegatesQueuedOrRunning;
                NotifyThreadPoolOfPendingWork();
            }
        }

        private void NotifyThreadPoolOfPendingWork()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                _currentThreadIsProcessingItems = true;
                try
                {
                    while (true)
                    {
                        Task item;
                        lock (_tasks)
                        {
                            if (_tasks.Count == 0)
                            {
                                // Giving up the slot under the same lock as the empty check means
                                // a task queued right after still finds a free slot and starts a
                                // worker.
                                --_delegatesQueuedOrRunning;
                                break;
                            }
                            _last = item = _tasks.First.Value;
                            _tasks.RemoveFirst();
                        }
                        // The task runs outside the lock so other threads can queue or dequeue in
                        // the meantime.
                        TryExecuteTask(item);
                        _last = null;
                    }
                }
                finally
                {
                    // Pool threads are reused, so the flag must be cleared even if the loop
                    // throws.
                    _currentThreadIsProcessingItems = false;
                }
            }, null);
        }

        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!_currentThreadIsProcessingItems) return false;
            // Taking the task out of the list keeps a worker from also picking it up; if a worker
            // got it first, TryExecuteTask returns false.
            if (taskWasPreviouslyQueued) TryDequeue(task);
            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (_tasks) return _tasks.Remove(task);
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            var lockTaken = false;
            try
            {
                // The lock is not waited for; TaskScheduler lets this method throw
                // NotSupportedException when it cannot take a snapshot.
                Monitor.TryEnter(_tasks, ref lockTaken);
                if (!lockTaken) throw new NotSupportedException();
                return _tasks.ToArray();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_tasks);
            }
        }
    }
}
