using System;
using System.Threading;
using System.Threading.Tasks;

namespace AN.InstrumentManager.UI.Helpers
{
    /// <summary>
    /// Runs work off the UI thread on a thread of its own, since the work (device transfers,
    /// downloads) blocks for long.
    /// </summary>
    public static class TaskHelper
    {
        public static Task Run(Action action, CancellationToken cancellationToken = default)
        {
            return Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public static Task<T> Run<T>(Func<T> function, CancellationToken cancellationToken = default)
        {
            return Task.Factory.StartNew(function, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}
