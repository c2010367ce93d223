using System;
using System.Threading;
using System.Threading.Tasks;

namespace privitix.classes
{
    /// <summary>
    /// This class exposes the necessary methods to be able to call async methods as if they were sync. Taken from:
    /// https://msdn.microsoft.com/en-us/magazine/mt238404.aspx
    /// With this code you can call
    /// AsyncUtil.RunSync(() => asyncMethod());
    /// or
    /// var result = AsyncUtil.RunSync(() => asyncMethodWithResult());
    /// To be able to call those as if they where synchronous methods.
    /// </summary>
    public static class AsyncUtil
    {
        /// <summary>
        /// Runs each delegate on the thread pool, where no UI synchronization context is current,
        /// so awaits inside it do not resume on the blocked calling thread.
        /// </summary>
        private static readonly TaskFactory _taskFactory = new
          TaskFactory(CancellationToken.None,
                      TaskCreationOptions.None,
                      TaskContinuationOptions.None,
                      TaskScheduler.Default);

        public static void RunSync(Func<Task> task)
        {
            // Unwrap waits for the inner task, not just for the delegate that returns it.
            // GetResult blocks the caller and rethrows the original exception rather than an
            // AggregateException.
            AsyncUtil._taskFactory.StartNew<Task>(task).Unwrap().GetAwaiter().GetResult();
        }

        public static TResult RunSync<TResult>(Func<Task<TResult>> task)
        {
            return AsyncUtil._taskFactory.StartNew<Task<TResult>>(task).Unwrap<TResult>().GetAwaiter().GetResult();
        }
    }
}
