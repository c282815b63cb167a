using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Calretec.Controls.Threading
{
    /// <summary>
    /// LimitedConcurrencyLevelTaskScheduler 类型
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        // Whether the current thread is processing work items.
        [ThreadStatic]
        private static bool currentThreadIsProcessingItems;
        // The maximum concurrency level allowed by this scheduler.
        private readonly int maxDegreeOfParallelism;

        // The list of tasks to be executed
        private readonly LinkedList<Task> tasks = new LinkedList<Task>(); // protected by lock(tasks)

        // Indicates whether the scheduler is currently processing work items.
        private int delegatesQueuedOrRunning;

        /// <summary>
        /// Throws for values below 1, because a cap of zero would never start a worker and queued
        /// tasks would never run.
        /// </summary>
        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1)
            {
                throw new ArgumentOutOfRangeException("maxDegreeOfParallelism");
            }
            this.maxDegreeOfParallelism = maxDegreeOfParallelism;
        }

        // Gets the maximum concurrency level supported by this scheduler.
        /// <summary>
        /// MaximumConcurrencyLevel 属性
        /// </summary>
        public sealed override int MaximumConcurrencyLevel { get { return maxDegreeOfParallelism; } }

        /// <summary>
        /// Queues a task to the scheduler. 
        /// </summary>
        /// <param name="task">The task to be queued.</param>
        protected sealed override void QueueTask(Task task)
        {
            // Add the task to the list of tasks to be processed.  If there aren't enough
            // delegates currently queued or running to process tasks, schedule another.
            lock (tasks)
            {
                tasks.AddLast(task);
                // At the cap the task only waits in the list, and a running ProcessPendingItems
                // loop takes it later. With a cap of 2 and two loops running, a third task waits.
                if (delegatesQueuedOrRunning >= maxDegreeOfParallelism)
                {
                    return;
                }
                // The count rises under the same lock as the check, so no more than
                // maxDegreeOfParallelism pool work items are ever queued or running.
                delegatesQueuedOrRunning++;
                this.NotifyThreadPoolOfPendingWork();
            }
        }

        // Inform the ThreadPool that there's work to be executed for this scheduler.
        private void NotifyThreadPoolOfPendingWork()
        {
            ThreadPool.QueueUserWorkItem(ProcessPendingItems, null);
        }

        // Attempts to execute the specified task on the current thread.
        /// <summary>
        /// TryExecuteTaskInline 方法
        /// </summary>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // If this thread isn't already processing a task, we don't support inlining
            if (!LimitedConcurrencyLevelTaskScheduler.currentThreadIsProcessingItems)
            {
                // Inlining happens only on a thread already running this scheduler's loop; running
                // the task on any other thread would add a worker beyond the cap.
                return false;
            }
            // If the task was previously queued, remove it from the queue
            if (taskWasPreviouslyQueued)
            {
                // The Remove result is ignored; TryExecuteTask returns false if the task has
                // already run.
                this.TryDequeue(task);
            }
            // Try to run the task.
            return TryExecuteTask(task);
        }

        // Attempts to remove a previously scheduled task from the scheduler.
        /// <summary>
        /// TryDequeue 方法
        /// </summary>
        protected sealed override bool TryDequeue(Task task)
        {
            lock (tasks)
            {
                return tasks.Remove(task);
            }
        }

        // Gets an enumerable for the scheduled tasks.
        /// <summary>
        /// GetScheduledTasks 方法
        /// </summary>
        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            bool lockTaken = false;
            try
            {
                // Does not wait: if the lock is busy it throws NotSupportedException, which the
                // TaskScheduler contract allows for this debugger-facing call. A copy of the list
                // is returned.
                Monitor.TryEnter(tasks, ref lockTaken);
                if (!lockTaken) throw new NotSupportedException();
                return tasks.ToArray();
            }
            finally
            {
                if (lockTaken) Monitor.Exit(tasks);
            }
        }

        // Process all of the work items for this scheduler. This method is intended to be run on the ThreadPool.
        private void ProcessPendingItems(object? ignored)
        {
            // Note that we're processing work items on this thread so that inlining
            // will be enabled if a task is awaited or waited on.
            LimitedConcurrencyLevelTaskScheduler.currentThreadIsProcessingItems = true;
            try
            {
                // Until there are no more tasks to run
                while (true)
                {
                    Task nextItem;
                    // Try to get the next task. If there are no more, exit. We do this within
                    // a try-finally to ensure that we'll reset our thread-processing state.
                    lock (tasks)
                    {
                        if (tasks.Count == 0)
                        {
                            // The decrement sits inside the same lock as the empty check, so a
                            // racing QueueTask sees the lower count and starts a new loop, leaving
                            // no task stranded.
                            delegatesQueuedOrRunning--;
                            return;
                        }
                        nextItem = tasks.First!.Value;
                        tasks.RemoveFirst();
                    }

                    // Run the task, then loop around and try the next one.
                    try
                    {
                        // Runs outside the lock so other threads can queue meanwhile; the task's
                        // own exceptions are stored in the task.
                        TryExecuteTask(nextItem);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            finally
            {
                // We also need to reset the thread processing state.
                LimitedConcurrencyLevelTaskScheduler.currentThreadIsProcessingItems = false;
            }
        }
    }

    /// <summary>
    /// OrderedTaskScheduler 类型
    /// </summary>
    public class OrderedTaskScheduler : LimitedConcurrencyLevelTaskScheduler
    {
        /// <summary>
        /// A cap of 1 runs queued tasks one at a time in FIFO order, apart from tasks inlined on
        /// the worker thread.
        /// </summary>
        public OrderedTaskScheduler() : base(1)
        {
        }
    }
}
