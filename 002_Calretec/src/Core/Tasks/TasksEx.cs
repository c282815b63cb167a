using System;
using System.Threading.Tasks;

namespace Calretec.Core.Tasks;

public static class TasksEx
{
    /// <summary>
    /// Slot i completes with the i-th input task to finish, whether it succeeded, faulted or was
    /// cancelled.
    /// </summary>
    public static Task<Task<T>>[] Interleaved<T>(Task<T>[] tasks)
    {
        TaskCompletionSource<Task<T>>[] completionSourceArray = new TaskCompletionSource<Task<T>>[tasks.Length];
        int index1;
        Task<Task<T>>[] taskArray = new Task<Task<T>>[tasks.Length];
        for (index1 = 0; index1 < completionSourceArray.Length; ++index1)
        {
            completionSourceArray[index1] = new TaskCompletionSource<Task<T>>();
            taskArray[index1] = completionSourceArray[index1].Task;
        }
        index1 = -1;
        // Starting at -1, Increment hands the first finisher slot 0.
        Action<Task<T>> inProgress = r =>
            completionSourceArray[System.Threading.Interlocked.Increment(ref index1)].TrySetResult(r);
        foreach (Task<T> task in tasks)
            task.ContinueWith(inProgress,
                System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        return taskArray;
    }
}
