using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;



namespace MgmtService.FirmwareUpdate
{
    /// <summary>
    /// Provides a way to handle the awaiting of multiple concurrent tasks, called "background tasks", in non-blocking
    /// fashion. The waiting is performed asynchronously, i.e. it doesn't require any sync-calls
    /// written anywhere in the application (hence its designation as "non-blocking").
    /// </summary>
    /// <remarks>
    /// Should only be used in singleton instances.
    /// </remarks>
    public sealed class BackGroundTaskManager : IDisposable
    {
        // To detect redundant calls
        private bool disposedValue;

        // List of pending tasks
        private readonly List<Task> tasks = new List<Task>();

        // Lock object guarding the list of pending tasks.
        private readonly object syncObject = new object();

        // This code added to correctly implement the disposable pattern.
        ~BackGroundTaskManager()
        {
            // Do not change this code.  Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        /// <summary>
        /// Block the current thread until all stored tasks are completed.
        /// </summary>
        public void Wait()
        {
            // Blocks the calling thread. A task failure surfaces wrapped in an AggregateException.
            WaitAsync().Wait();
        }

        /// <summary>
        /// Asynchronously wait for all stored tasks to be completed. This can be awaited to perform certain actions only
        /// after the completion of all pending tasks or just leave it as is to fire and forget.
        /// Optionally, a cancellation token can be given in parameter.
        /// </summary>
        /// <param name="cancellationToken">Optional token to cancel the awaiting of tasks.</param>
        public async Task WaitAsync(CancellationToken cancellationToken = default)
        {
            // Snapshot semantics: tasks added during the await belong to the next wait. An empty
            // snapshot completes at once. Any faulted task makes the await throw. Cancellation
            // only stops the waiting; the snapshotted tasks keep running and are no longer
            // tracked.
            List<Task> tasksCopy;

            // Lock the tasks list to copy it and clear it.
            lock (syncObject)
            {
                tasksCopy = new List<Task>(tasks);
                tasks.Clear();
            }

            // Use a simple WhenAll to group all tasks into one. They may fail individually, but no need to keep chasing
            // that information.
            await Task.WhenAll(tasksCopy.ToArray()).WaitAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Add a task to the list of currently running "background tasks".
        /// This can be called as many times as needed.
        /// </summary>
        /// <param name="task">A task to be stored for later awaiting for its completion.</param>
        public void Add(Task task)
        {
            // Task must be locked to avoid insertions while copying.
            lock (syncObject)
            {
                // Duplicates are kept. A null entry would make the later Task.WhenAll throw
                // ArgumentException.
                tasks.Add(task);
            }
        }

        /// <summary>
        /// This method will combine both the operations performed by <see cref="WaitAsync"/> and <see cref="Add"/> to
        /// maintain high performances when large volumes of tasks are stored.
        /// </summary>
        /// <param name="task">A task to be stored for later awaiting for its completion.</param>
        /// <param name="maximumItems">Optional - define the maximum count of tasks to be stored before waiting on all tasks; otherwise all pending tasks are
        /// awaited.</param>
        public void WaitAndAdd(Task task, uint maximumItems = 0)
        {
            // Blocking wrapper over WaitAndAddAsync, with the same AggregateException wrapping as
            // Wait.
            WaitAndAddAsync(task, maximumItems).Wait();
        }

        /// <summary>
        /// This method will combine both the operations performed by <see cref="WaitAsync"/> and <see cref="Add"/> to
        /// maintain high performances when large volumes of tasks are stored.
        /// </summary>
        /// <param name="task">A task to be stored for later awaiting for its completion.</param>
        /// <param name="maximumItems">Optional - define the maximum count of tasks to be stored before waiting on all tasks; otherwise all pending tasks are
        /// awaited.</param>
        /// <param name="cancellationToken">Optional token to cancel the awaiting of tasks.</param>
        public async Task WaitAndAddAsync(Task task, uint maximumItems = 0, CancellationToken cancellationToken = default)
        {
            bool shouldWaitAsync;

            // Lock the tasks list to iterate, cleanup and check for its volume.
            lock (syncObject)
            {
                // Only successful completions are pruned. Faulted or cancelled tasks stay, count
                // toward the limit and are rethrown by the next wait.
                tasks.RemoveAll(p => p.IsCompletedSuccessfully);
                // The check runs before adding, so up to maximumItems + 1 tasks can be stored.
                // With 3 as the limit and 3 pending, nothing is awaited and the count becomes 4.
                // With 0, any remaining task forces a wait.
                shouldWaitAsync = tasks.Count > maximumItems;
            }

            // Wait
            if (shouldWaitAsync)
            {
                // If this throws, through a fault or cancellation, the new task is never added.
                await WaitAsync(cancellationToken).ConfigureAwait(false);
            }

            // Add new task to the list
            Add(task);
        }

        public void Dispose()
        {
            // Do not change this code.  Put clean-up code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the flag. Pending tasks are neither awaited nor cancelled.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }
    }
}
