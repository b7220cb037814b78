/*
 * Runs a manager's work through a priority queue that is consumed on one dedicated background
 * thread. Callers pass an entry to EnqueueItem and await the task of that entry's
 * TaskCompletionSource. FireFirstEventToInitializeObserver starts the thread, which loops on
 * Queue.Consume and hands each entry to the derived ProcessConsumption, faulting the entry's task
 * when that call throws. Nothing is consumed before that first call. Dispose releases the queue
 * and sets it to null, after which the loop's condition is false.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;


namespace AppService.Managers
{
    public abstract class ManagerBase<TTypeEvent, TPriority, TEntry, TReturn> :
                        ManagerSyncBase<TTypeEvent, TReturn>, IDisposable
        where TTypeEvent : class
        where TPriority : struct, Enum
        where TEntry : ManagerEntry<TReturn>
    {
        #region Events Handling

        protected abstract void ProcessConsumption(ReactiveQueueEntry<TEntry> entry);

        #endregion

        // Fields
        private bool isFirstEventFired;
        private bool isDisposed;



        protected ManagerBase(ReactiveQueueBase<TPriority, TEntry> queue, ILoggerFactory loggerFactory)
            : base(loggerFactory) =>
            Queue = queue;

        #region IManager implementation

        protected ReactiveQueueBase<TPriority, TEntry> Queue { get; private set; }

        public virtual void FireFirstEventToInitializeObserver()
        {
            // The flag makes repeated calls do nothing, so each instance starts at most one
            // processing thread.
            if (!isFirstEventFired)
            {
                StartProcessingThread();
                isFirstEventFired = true;
                Logger.LogInformation("Manager {Manager} is running", ManagerTag);
            }
        }
        #endregion


        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Updating the value

        protected Task<TReturn> EnqueueItem(TEntry o, TPriority priority)
        {
            // When the queue is null, as it is after disposal, the entry is not enqueued but its
            // task is still returned.
            Queue?.EnqueueItem(o, priority);
            Logger.LogTrace("[QUEUE] {ManagerTag} Enqueued item - {QueueCount}", ManagerTag, Queue?.Count);
            return o.TaskCompletionSource.Task;
        }
        #endregion

        #region Dispose pattern

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return here; with disposing false, only the flag is set.
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;

            if (disposing)
            {
                Queue?.Dispose();
                Queue = null;
                Logger.LogInformation("Manager {Manager} is topped and disposed.", ManagerTag);
            }
        }
        #endregion


        #region Processing queue


        /// <summary>
        /// Because the thread is marked as a background thread, it does not keep the process alive
        /// at shutdown.
        /// </summary>
        private void StartProcessingThread() =>
            new System.Threading.Thread(HandleEvents)
            {
                Name = $"{ManagerTag}_ProcEvent",
                IsBackground = true
            }.Start();

        private void HandleEvents()
        {
            // Kick off thread processing
            while (Queue?.Consume(out var entry) ?? false)
            {
                try
                {
                    ProcessConsumption(entry);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "{Manager} Exception occurred in async action processing, current information update  = {EntryValue}", ManagerTag, entry?.Value?.ToString() ?? "(unknown information)");
                    // TrySetException faults the awaiting caller's task without throwing if that
                    // task has already completed, so the loop carries on with the next entry.
                    entry?.Value?.TaskCompletionSource.TrySetException(e);
                }
            }
        }
        #endregion
    }

    public abstract class ManagerEntry<TReturn>
    {
        public ManagerEntry(TaskCompletionSource<TReturn> taskCompletionSource) =>
            TaskCompletionSource = taskCompletionSource;

        /// <summary>
        /// Without an argument the entry creates its own TaskCompletionSource, whose task
        /// EnqueueItem returns to the caller.
        /// </summary>
        public ManagerEntry() =>
            TaskCompletionSource = new TaskCompletionSource<TReturn>();

        public TaskCompletionSource<TReturn> TaskCompletionSource { get; private set; }
    }
}
