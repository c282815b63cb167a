/*
 * Reorders tasks by completion: the returned array's slots complete in the order the input tasks
 * finish, each slot resolving to the finished task itself.
 */
using System;
using System.Threading.Tasks;

namespace Calretec.Core.Tasks;

public static class TasksEx
{
    public static Task<Task<T>>[] Interleaved<T>(Task<T>[] tasks)
    {
        TaskCompletionSource<Task<T>>[] completionSourceArray = new TaskCompletionSource<Task<T>>[tasks.Length];
        int index;
        Task<Task<T>>[] taskArray = new Task<Task<T>>[tasks.Length];
        for (index = 0; index < completionSourceArray.Length; ++index)
        {
            completionSourceArray[index] = new TaskCompletionSource<Task<T>>();
            taskArray[index] = completionSourceArray[index].Task;
        }
        // Starts at -1 so the first task to finish claims slot 0; Interlocked.Increment keeps
        // concurrent finishers from sharing a slot.
        index = -1;
        Action<Task<T>> inProgress = r =>
            completionSourceArray[System.Threading.Interlocked.Increment(ref index)].TrySetResult(r);
        foreach (Task<T> task in tasks)
            task.ContinueWith(inProgress,
                System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        return taskArray;
    }
}
