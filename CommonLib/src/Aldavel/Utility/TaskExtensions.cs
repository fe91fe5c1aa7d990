/*
 * Extensions that let a task run without being awaited. They hand its outcome to callbacks on the
 * synchronization context of the calling thread, such as a UI thread.
 */
namespace Aldavel.Utility
{
    using System;
    using System.Threading.Tasks;

    public static class TaskExtensions
    {
        public static void FireAndForget(this Task task, Action<Exception> errorHandler = null)
        {
            // FromCurrentSynchronizationContext throws if the caller has no synchronization
            // context, so these methods must be called from such a thread. A cancelled task
            // reaches no callback.
            task.ContinueWith(t =>
            {
                if (t.IsFaulted && errorHandler != null)
                    errorHandler(t.Exception?.InnerException ?? t.Exception);
            },
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        public static void FireAndForget<TResult>(this Task<TResult> task, Action<TResult> onSuccess, Action<Exception> onError = null)
        {
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // A faulted task holds an AggregateException; its first inner exception is
                    // passed on when there is one, otherwise the aggregate itself.
                    var ex = t.Exception?.InnerException ?? t.Exception;
                    onError?.Invoke(ex);
                }
                else if (t.IsCompletedSuccessfully)
                {
                    onSuccess(t.Result);
                }
            },
            TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
