using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using FrameworkExt;

using InternalTypes;

using Microsoft.Extensions.Logging;

namespace AppService.Managers
{
    /// <summary>
    /// Create the base class for a reactive queue (when properly consumed)
    /// </summary>
    /// <typeparam name="TPriority">Sub-queue priority used by the application</typeparam>
    /// <typeparam name="TEntry">Type of the value carried by this queue</typeparam>
    public abstract partial class ReactiveQueueBase<TPriority, TEntry> : IDisposable
        where TPriority : struct, Enum
    {
        /// <summary>
        /// Tag added at the beginning of writing to log
        /// </summary>
        protected const string QueueTag = "[QUEUE]";

        /// <summary>
        /// Ask to consider the string as a list of criteria instead of for equality
        /// </summary>
        protected const string BatchingStringValueSpecialCharacter = ";";

        /// <summary>
        /// Default index used to add on a new list
        /// </summary>
        private const int DefaultIndex = -1;

        /// <summary>
        /// Sub-queues (one list per priority)
        /// </summary>
        private readonly Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> reactiveQueueByPriority = default!;

        /// <summary>
        /// Flag to inform if the queue is waiting before to completing the normal queue
        /// </summary>
        private bool waitBeforeStopNormalQueue = false;

        /// <summary>
        /// Lock used to increment next sequence number
        /// </summary>
        private readonly object sequenceNumberLock = new();

        /// <summary>
        /// Lock to query the queue
        /// </summary>
        protected object QueueLock { get; } = new();

        /// <summary>
        /// Complete the queue for add new entry
        /// </summary>
        private bool completeAdding = false;

        /// <summary>
        /// Count the items in all priority lists
        /// </summary>
        private uint count = 0;

        /// <summary>
        /// Flag to inform if the queue is already disposed
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Delayed entries (one per priority using a quiet duration)
        /// </summary>
        private Dictionary<TPriority, DelayedEntries>? delayedEntryByPriority;

        /// <summary>
        /// Priority that is blocked
        /// </summary>
        private readonly List<TPriority> blockedPriorities = new();

        /// <summary>
        /// Contains the next sequence number
        /// </summary>
        private ulong nextSequenceNumber = 1;

        /// <summary>
        /// Create a queue base on the priority and the type we want to push and pull in the queue
        /// </summary>
        /// <param name="loggerFactory">Logger factory that allow to create specific logger based on class name</param>
        protected ReactiveQueueBase(ILoggerFactory? loggerFactory)
        {
            Logger = loggerFactory.CreateLogger(GetType());
            // Capacity is the next prime at or above the number of declared enum values, so a
            // dictionary holding one key per priority never needs to grow.
            int capacity = MathHelper.GetNextPrimeNumber(Enum.GetValues(typeof(TPriority)).Length); // Prime positive number helps to avoid collision
            reactiveQueueByPriority = new(capacity);

            foreach (TPriority priority in Enum.GetValues(typeof(TPriority)))
            {
                // Every declared priority gets a key with a null list here, so indexing the
                // dictionary with a valid priority never throws KeyNotFoundException; the list
                // itself stays null until InitializePriorityLists is called for that priority.
                reactiveQueueByPriority.Add(priority, null!);
            }

            // Derived classes call InitializePriorityLists from here, which relies on Logger and
            // the priority keys already being set up above.
            InitializeValueTypes();
        }

        /// <summary>
        /// Get the count of the items in all priorities
        /// </summary>
        public uint Count
        {
            get
            {
                lock (QueueLock)
                {
                    return count;
                }
            }

            private set
            {
                lock (QueueLock)
                {
                    count = value;
                }
            }
        }

        /// <summary>
        /// Indicate if the sub-queues is empty or not
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                lock (QueueLock)
                {
                    return Count == 0;
                }
            }
        }

        /// <summary>
        /// Instance of the logger to write information in log
        /// </summary>
        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Sub-queues (one list per priority)
        /// </summary>
        protected IReadOnlyDictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> Queue => reactiveQueueByPriority;

        /// <summary>
        /// Dispose all resources held by the queue
        /// </summary>
        public void Dispose()
        {
            // Dispose timer and flush all entries of any priority list
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No more entry will be added. Consumer should remove remaining entrie
        /// </summary>
        public void CompleteAdding()
        {
            lock (QueueLock)
            {
                if (delayedEntryByPriority is not null)
                {
                    // Only non-critical priorities are flushed at once; critical delayed entries
                    // keep their timers and reach the normal queue when the quiet duration
                    // elapses.
                    IEnumerable<KeyValuePair<TPriority, DelayedEntries>> delayedEntriesCandidatesToKeep = delayedEntryByPriority.Where(e => !e.Value.DelayedEntriesAreCritical);
                    // True when at least one priority holds critical delayed entries; consumers
                    // then keep waiting after completion until TimerHandler sees every delayed
                    // list empty.
                    waitBeforeStopNormalQueue = delayedEntryByPriority.Count != delayedEntriesCandidatesToKeep.Count();

                    foreach (KeyValuePair<TPriority, DelayedEntries> priorityWithDelayedEntries in delayedEntriesCandidatesToKeep)
                    {
                        priorityWithDelayedEntries.Value.StopTimer();
                        // The stopped timer will not fire again, so pending non-critical entries
                        // are moved into the normal queue now so that consumers can still drain
                        // them.
                        EnqueueDelayedEntriesToNormalQueue(priorityWithDelayedEntries.Key);

                    }
                }

                completeAdding = true;
                // Wakes every consumer blocked in Consume so it can re-check completeAdding and
                // waitBeforeStopNormalQueue.
                Monitor.PulseAll(QueueLock);
            }
        }

        /// <summary>
        /// Try to consume the item (following priority) in the queue for the consumer
        /// </summary>
        /// <param name="item">Item to consume</param>
        /// <returns>Value indicating if the item is consumed or as all the item in the queue consumed</returns>
        public bool Consume(out ReactiveQueueEntry<TEntry> item)
        {
            item = null!;

            // The loop also ends with a null item when SelectItemToDequeue finds nothing, but only
            // after another pass through the lock.
            while (item == null)
            {
                lock (QueueLock)
                {
                    // IsEmpty takes QueueLock again; this is allowed because Monitor locks are
                    // reentrant.
                    if (IsEmpty)
                    {
                        // Consumption ends only when adding is complete and no critical delayed
                        // entries are still pending.
                        if (completeAdding && !waitBeforeStopNormalQueue)
                        {
                            Logger.LogDebug(QueueTag + " Consume: Queue consumption terminated.");
                            break;
                        }
                        else
                        {
                            Logger.LogDebug(QueueTag + " Consume: Queue is empty. Waiting...");
                            // Monitor.Wait releases QueueLock while blocked and takes it back
                            // before returning, so the loop re-checks the state afterwards.
                            Monitor.Wait(QueueLock);
                            Logger.LogDebug(QueueTag + " Consume: Restart dequeuing.");
                            continue;
                        }
                    }

                    (TPriority priority, int index) = SelectItemToDequeue();
                    // With no extra validation, SelectItemToDequeue returns DefaultIndex only when
                    // every list is empty.
                    if (index != DefaultIndex)
                    {
                        item = DequeueItem((priority, index));
                    }
                }
            }

            // Returns false only once the queue is completed and drained with no item taken; a
            // true result with a null item never happens, because the loop only exits with a null
            // item through the break above.
            return item is not null || !completeAdding || !IsEmpty;
        }

        /// <summary>
        /// Try to dequeue some item as the consumer
        /// </summary>
        /// <param name="item">Item to dequeue</param>
        protected virtual ReactiveQueueEntry<TEntry> DequeueItem((TPriority Priority, int Index) item)
        {
            ReactiveQueueEntry<TEntry> entry = DequeueItemInternal(item);
            // Runs after the removal, so the selected entry is not merged into itself.
            MergeOtherEntriesFromSamePriority(item.Priority, entry);
            return entry;
        }

        /// <summary>
        /// Select the next entry to dequeue
        /// </summary>
        /// <returns>Entry position for the next item to dequeue</returns>
        protected virtual (TPriority Priority, int Index) SelectItemToDequeue()
        {
            lock (QueueLock)
            {
                return SelectItemToDequeue(null);
            }
        }

        /// <summary>
        /// Producer add an entry to the queue
        /// </summary>
        /// <param name="item">Item to add</param>
        /// <param name="priority">Priority where we want to add the item</param>
        public bool EnqueueItem(TEntry item, TPriority priority)
        {
            // This check reads completeAdding and blockedPriorities without holding QueueLock, so
            // an item can still be accepted while CompleteAdding or BlockPriority is running.
            if (completeAdding || item is null || item.Equals(null) || blockedPriorities.Contains(priority)) return false;

            // The sequence number is assigned here, before any match or replacement, so a
            // replacing entry always carries a newer number than the one it replaces.
            ReactiveQueueEntry<TEntry> entry = CreateEntry(item);

            string queueType;
            // Delayed routing applies only to priorities initialized with a quiet duration or the
            // critical flag.
            if (delayedEntryByPriority?.ContainsKey(priority) ?? false)
            {
                AddOrUpdateEntryDelayedQueue(entry, priority);
                queueType = "delayed";
            }
            else
            {
                AddOrUpdateEntryToNormalQueue(entry, priority);
                queueType = "normal";
            }

            Logger.LogTrace(QueueTag + " {Item} at {Priority} in {QueueType} queue (Queue holding {PriorityType}).", item, priority, queueType, typeof(TPriority));
            return true;
        }

        /// <summary>
        /// Block a specific priority for enqueue and dequeue
        /// </summary>
        /// <param name="priority">Priority to block</param>
        public void BlockPriority(TPriority priority)
        {
            lock (QueueLock)
            {
                // Blocking only affects EnqueueItem; SelectItemToDequeue does not check
                // blockedPriorities, so entries already queued at a blocked priority are still
                // consumed.
                blockedPriorities.AddIfNotExists(priority);
            }
        }

        /// <summary>
        /// Block all priorities for enqueue and dequeue
        /// </summary>
        public void BlockAllPriorities()
        {
            lock (QueueLock)
            {
                // Enumerates the dictionary keys directly; BlockPriority only changes
                // blockedPriorities, so the key collection is not modified during the enumeration.
                reactiveQueueByPriority.Keys.ForEach(p =>
                {
                    BlockPriority(p);
                });
            }
        }

        /// <summary>
        /// Block and clear the entries make up to now in the queue for the specified priority
        /// </summary>
        /// <param name="priority">Priority to block</param>
        public void ClearAndBlockPriority(TPriority priority)
        {
            lock (QueueLock)
            {
                // Clears the normal list only and keeps Count in step; delayed entries for this
                // priority are left in place.
                RemoveRangeWithCountUpdate(priority, 0);
                BlockPriority(priority);
            }
        }

        /// <summary>
        /// Block and clear the entries make up to now in the queue for all priorities
        /// </summary>
        public void ClearAndBlockAllPriorities()
        {
            lock (QueueLock)
            {
                // ToList takes a snapshot of the keys before each priority is cleared.
                reactiveQueueByPriority.Keys.ToList().ForEach(p =>
                {
                    ClearAndBlockPriority(p);
                });
            }
        }

        /// <summary>
        /// Unblock a specific priority for enqueue and dequeue
        /// </summary>
        /// <param name="priority">Priority to unblock</param>
        public void UnblockPriority(TPriority priority)
        {
            lock (QueueLock)
            {
                blockedPriorities.Remove(priority);
            }
        }

        /// <summary>
        /// Unblock all priorities
        /// </summary>
        public void UnblockAllPriorities()
        {
            lock (QueueLock)
            {
                // The blocked list is copied first because UnblockPriority removes items from it
                // while the loop runs.
                blockedPriorities.ToList().ForEach(p =>
                {
                    UnblockPriority(p);
                });
            }
        }

        /// <summary>
        /// Dispose the queue by implementing the disposing pattern
        /// </summary>
        /// <param name="disposing">Value indicating whether the dispose is made explicitly or not</param>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Called before any list is torn down, so consumers get woken and no new entries
                // are accepted.
                CompleteAdding();

                if (delayedEntryByPriority is not null)
                {
                    // Dispose each time and flush all entries for each list
                    foreach (DelayedEntries delayedEntries in delayedEntryByPriority.Values)
                    {
                        lock (delayedEntries.SyncLock)
                        {
                            // Disposes the timer first, so no elapsed callback moves entries into
                            // a list that is being cleared.
                            delayedEntries.Dispose();

                            foreach (ReactiveQueueEntry<TEntry> entry in delayedEntries.Entries)
                            {
                                (entry as IDisposable)?.Dispose();
                            }
                        }
                    }

                    delayedEntryByPriority.Clear();
                }

                lock (QueueLock)
                {
                    // Dispose all entries for each list
                    foreach (List<ReactiveQueueEntry<TEntry>> priorityList in reactiveQueueByPriority.Values)
                    {
                        foreach (ReactiveQueueEntry<TEntry> entry in priorityList)
                        {
                            (entry as IDisposable)?.Dispose();
                        }
                    }
                    // Clear to dispose the inner list
                    reactiveQueueByPriority.Clear();
                    count = 0;
                    waitBeforeStopNormalQueue = false;
                    Monitor.PulseAll(QueueLock);
                }
            }

            isDisposed = true;
        }

        /// <summary>
        /// Return data that will be assess to determine which item to dequeue
        /// </summary>
        /// <param name="priority">Priority where the entry has been added by consumer</param>
        /// <param name="entry">Entry to possibly match in the queue</param>
        /// <returns>Value that will be matched</returns>
        protected virtual object GetPatternToMatchForEnqueue(TPriority priority, TEntry entry)
        {
            // A null pattern makes GetIndexIfMatch return DefaultIndex, so by default entries
            // whose match property implements IMatchProperty are never replaced.
            return null!;
        }

        /// <summary>
        /// Return data that will be assess to determine if we keep the item in the queue
        /// </summary>
        /// <param name="priority">Priority where the entry has been added by consumer</param>
        /// <param name="entry">Entry to possibly delete in the queue</param>
        /// <returns>Value that will be matched</returns>
        protected virtual object GetPatternToMatchForDequeue(TPriority priority, TEntry entry)
        {
            // A null pattern makes GetIndexesIfMatch return null, so a flush driven by an
            // inspected entry removes nothing unless this is overridden.
            return null!;
        }

        /// <summary>
        /// Initialize the reactive list with a class for value type and a structure for the priority.
        /// NB: Don't forget to call <see cref="ReactiveQueueBase{TType, TPriority}(ILoggerFactory)"/> constructor!
        /// </summary>
        protected abstract void InitializeValueTypes();

        /// <summary>
        /// Flush all entries in the lists based on sequence number and priority.
        /// </summary>
        /// <param name="sequenceNumber">Flush the entries of the item stored in the queue before the specified sequence number in the priority list</param>
        protected void FlushEntries(ulong sequenceNumber)
        {
            // Delayed entries are flushed first, then the normal lists, each under its own lock;
            // the two flushes are not done as a single atomic step.
            FlushEntriesDelayedQueue(sequenceNumber);
            FlushEntriesNormalQueue(sequenceNumber);
        }

        /// <summary>
        /// Flush all entries in the lists based on sequence number and priority.
        /// </summary>
        /// <param name="sequenceNumber">Flush the entries of the item stored in the queue before the specified sequence number <b>in the priority list</b></param>
        /// <param name="priority">Priority used to flush all entries in a priority list</param>
        protected void FlushEntries(ulong sequenceNumber, TPriority priority)
        {
            FlushEntriesDelayedQueue(sequenceNumber, priority);
            FlushEntriesNormalQueue(sequenceNumber, priority);
        }

        /// <summary>
        /// Flush all entries in the lists based on sequence number and priority.
        /// </summary>
        /// <param name="sequenceNumber">Flush the entries of the item stored in the queue before the specified sequence number <b>in the priority list specified by priorityToFlush</b></param>
        /// <param name="priorityToInspect">The list of pattern used in this list</param>
        /// <param name="entryToInspect">The item to inspect</param>
        /// <param name="priorityToFlush">The priority list to inspect applying the patterns specified in the list represented by <paramref name="priorityToInspect"/></param>
        protected void FlushEntries(ulong sequenceNumber, TPriority priorityToInspect, ReactiveQueueEntry<TEntry> entryToInspect, TPriority priorityToFlush)
        {
            FlushEntriesDelayedQueue(sequenceNumber, priorityToInspect, entryToInspect, priorityToFlush);
            FlushEntriesNormalQueue(sequenceNumber, priorityToInspect, entryToInspect, priorityToFlush);
        }

        /// <summary>
        /// Initialize priority list inside the dictionary
        /// </summary>
        /// <param name="priority">Priority that will be initialized</param>
        protected void InitializePriorityLists(TPriority priority)
        {
            InitializePriorityLists(priority, 0);
        }

        /// <summary>
        /// Initialize priority list inside the dictionary
        /// </summary>
        /// <param name="priority">Priority that will be initialized</param>
        /// <param name="capacity">Default capacity of the list</param>
        protected void InitializePriorityLists(TPriority priority, int capacity)
        {
            InitializePriorityLists(priority, capacity, default(TimeSpan));
        }

        /// <summary>
        /// Initialize priority list inside the dictionary
        /// </summary>
        /// <param name="priority">Priority that will be initialized</param>
        /// <param name="capacity">Default capacity of the list</param>
        /// <param name="quietDuration">Value corresponding to the debouncing duration before to put an item in the queue. A non null TimeSpan will initialize a debouncing timer</param>
        protected void InitializePriorityLists(TPriority priority, int capacity, TimeSpan quietDuration)
        {
            InitializePriorityLists(priority, capacity, (quietDuration, false));
        }

        /// <summary>
        /// Initialize priority list inside the dictionary
        /// </summary>
        /// <param name="priority">Priority that will be initialized</param>
        /// <param name="capacity">Default capacity of the list</param>
        /// <param name="quietDuration">Value corresponding to the debouncing duration before to put an item in the queue. A non null TimeSpan will initialize a debouncing timer</param>
        /// <param name="delayedInformation">Delayed information specific to enqueuing (duration and if the delayed items are critical to consume before to stop consuming): If duration is not null, a debouncing timer will be initialize</param>
        protected void InitializePriorityLists(TPriority priority, int capacity, (TimeSpan QuietDuration, bool DelayedEntriesAreCritical) delayedInformation)
        {
            // Also throws KeyNotFoundException when the priority was never added, for example
            // after Dispose has cleared the dictionary.
            if (reactiveQueueByPriority[priority] is not null)
            {
                throw new InvalidOperationException($"The values for {priority} is already initialized.");
            }
            Logger.LogTrace(QueueTag + "priority {Priority} capacity {Capacity}", priority, capacity);

            // A capacity of 1 marks a single-slot list: every later enqueue to a non-empty list
            // overwrites slot 0 (see IsListOfUniqueNotEmpty).
            reactiveQueueByPriority[priority] = new(capacity);
            InitializeDelayedPriorityList(priority, capacity, delayedInformation);
        }

        protected virtual void ProcessSpecificActionBeforeExchangeReference(TEntry newEntry, TEntry oldEntry)
        {
        }

        protected virtual void ProcessSpecificActionOnReplacedEntry(TPriority priority, TEntry entry)
        {
        }


        #region Matcher logic
        private static T? FindIMatchPropertyObject<T>(List<ReactiveQueueEntry<TEntry>> list, object patternToMatch, ulong sequenceOrder = 0)
            where T : class
        {
            T? entry = default;

            Func<ReactiveQueueEntry<TEntry>, bool> predicate = null!;
            // A string pattern is split on ';', so "a;b" matches entries whose match id is "a" or
            // "b".
            if (patternToMatch is string st)
            {
                string[] sEntriesToMatch = st.Split(BatchingStringValueSpecialCharacter);
                predicate = i =>
                {
                    // A sequenceOrder of 0 means no age limit; otherwise only entries strictly
                    // older than it match.
                    if (sequenceOrder == 0 || i.SequenceNumber < sequenceOrder)
                    {
                        if (
                            GetMatchPropertyFromType(i.Value) is not string matchId ||
                            !sEntriesToMatch.Contains(matchId)
                        )
                        {
                            // Falls back to IMatchProperty.StringValue when the raw match value is
                            // not a string contained in the pattern.
                            return GetMatchPropertyFromType(i.Value) is IMatchProperty matchProperty && sEntriesToMatch.Contains(matchProperty.StringValue);
                        }

                        return true;
                    }

                    return false;
                };
            }
            else
            {
                if (patternToMatch is int intPattern)
                {
                    int iEntryToMatch = intPattern;
                    predicate = i =>
                    {
                        if (sequenceOrder == 0 || i.SequenceNumber < sequenceOrder)
                        {
                            if (
                                GetMatchPropertyFromType(i.Value) is not int matchId ||
                                matchId != iEntryToMatch
                            )
                            {
                                return GetMatchPropertyFromType(i.Value) is IMatchProperty matchProperty && matchProperty.IntValue == iEntryToMatch;
                            }

                            return true;
                        }

                        return false;
                    };

                }
                else
                {
                    // Patterns other than string or int are not supported and throw.
                    throw new NotImplementedException();
                }
            }

            // Hack to reduce hard maintenance of if/else
            if (typeof(T) == typeof(ReactiveQueueEntry<TEntry>))
            {
                // Find returns the first match in list order, which is the oldest match because
                // lists are kept sorted by sequence number.
                entry = list.Find(i => predicate(i)) as T;
            }
            else if (typeof(T) == typeof(IEnumerable<ReactiveQueueEntry<TEntry>>))
            {
                // Where is lazy; it is enumerated later by the caller, which counts and iterates
                // it while the list is still unchanged.
                entry = list.Where(i => predicate(i)) as T;
            }

            return entry;
        }
        #endregion
        #region Unclassifed

        private static bool IsListOfUniqueNotEmpty(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, TPriority priority, ref int indexToUpdate)
        {
            List<ReactiveQueueEntry<TEntry>> list = dict[priority]!;
            // This relies on Capacity, not Count, so a list created with capacity 1 acts as a
            // single slot only while it has never grown.
            bool isListOfOneNotEmpty = list.Capacity == 1 && list.Count != 0;
            if (isListOfOneNotEmpty)
            {
                indexToUpdate = 0;
            }

            return isListOfOneNotEmpty;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Find other entries from the same priority that implement ICombinableEntry
        /// </summary>
        /// <param name="priority">Priority to search</param>
        /// <param name="entry">Initial entry found</param>
        private void MergeOtherEntriesFromSamePriority(TPriority priority, ReactiveQueueEntry<TEntry> entry)
        {
            // We need to query the remaining entries
            if (entry.Value is ICombinableEntry) // Avoid cost if it doesn't implement
            {
                lock (QueueLock)
                {
                    // Counts the entries left after the selected one was removed.
                    int remainingEntriesInPriorityQueue = Queue[priority]?.Count ?? 0;
                    if (remainingEntriesInPriorityQueue != 0)
                    {
                        entry.Values = new List<TEntry>(remainingEntriesInPriorityQueue);
                    }

                    // Iterates from the end so that removing index i does not shift the positions
                    // of entries still to be visited.
                    for (int i = remainingEntriesInPriorityQueue - 1; i >= 0; i--)
                    {
                        ReactiveQueueEntry<TEntry>? entryToInspect = reactiveQueueByPriority?[priority]?.ElementAtOrDefault(i);
                        // This tests the wrapper ReactiveQueueEntry, not its Value, so entries are
                        // merged only if the wrapper itself implements ICombinableEntry.
                        if (entryToInspect is ICombinableEntry) // Avoid cost if it doesn't implement
                        {
                            ReactiveQueueEntry<TEntry> itemDequeued = DequeueItemInternal((priority, i));
                            entry.Values?.Add(itemDequeued.Value);
                        }
                    }
                }
            }
        }

        private (TPriority Priority, int Index) SelectItemToDequeue(Func<TPriority, ReactiveQueueEntry<TEntry>, bool>? extraValidationMethod)
        {
            lock (QueueLock)
            {
                // Dictionary enumeration order decides which priority is served first; it is not
                // sorted by the enum value.
                foreach (KeyValuePair<TPriority, List<ReactiveQueueEntry<TEntry>>> listByPriority in reactiveQueueByPriority)
                {
                    // Throws NullReferenceException if a declared priority was never initialized,
                    // because its list is still null.
                    if (listByPriority.Value.Count > 0)
                    {
                        foreach (ReactiveQueueEntry<TEntry> entry in listByPriority.Value)
                        {
                            if (extraValidationMethod is null)
                            {
                                Logger.LogTrace(QueueTag + " Priority {Priority} (Queue holding {PriorityType})", listByPriority.Key, typeof(TPriority));
                                // Without a validator the head of the first non-empty list is
                                // taken; index 0 is the oldest because lists stay sorted by
                                // sequence number.
                                return (listByPriority.Key, 0);
                            }

                            if (extraValidationMethod(listByPriority.Key, entry) is true)
                            {
                                int index = listByPriority.Value.IndexOf(entry);
                                Logger.LogTrace(QueueTag + " Priority {Item} | index {Index} (Queue holding {PriorityType})", entry, index, typeof(TPriority));
                                return (listByPriority.Key, listByPriority.Value.IndexOf(entry));
                            }
                        }
                    }
                }
            }

            return (default, DefaultIndex);
        }

        private void AddOrUpdateEntryToNormalQueue(ReactiveQueueEntry<TEntry> entry, TPriority priority)
        {
            lock (QueueLock)
            {
                int index = GetIndexIfMatch(reactiveQueueByPriority, priority, entry.Value, priority);
                // Either replaces a matching entry in place, or overwrites slot 0 of a single-slot
                // list.
                if (index != DefaultIndex || IsListOfUniqueNotEmpty(reactiveQueueByPriority, priority, ref index))
                {
                    UpdateEntry(reactiveQueueByPriority, priority, entry, index);
                }
                else
                {
                    AddEntry(reactiveQueueByPriority, priority, entry);
                }
            }
        }

        /// <summary>
        /// Try to dequeue some item
        /// </summary>
        /// <param name="item">Item to dequeue</param>
        /// <returns>Entry removed from queue</returns>
        private ReactiveQueueEntry<TEntry> DequeueItemInternal((TPriority Priority, int Index) item)
        {
            lock (QueueLock)
            {
                // The null-forgiving operator assumes the index is valid; an index past the end
                // yields null, and the logging line below would then throw.
                ReactiveQueueEntry<TEntry> entry = RemoveEntry(reactiveQueueByPriority, item.Priority, item.Index)!;
                Logger.LogTrace(QueueTag + " Value {Value} (Queue holding {PriorityType})", entry.Value, typeof(TPriority));
                return entry;
            }
        }

        private void RemoveRangeWithCountUpdate(TPriority priority, int index, int count = -1)
        {
            // A negative index or a count no greater than the index does nothing; -1 means up to
            // the end of the list.
            if (index < 0 || (count is not -1 && count <= index)) return;

            lock (QueueLock)
            {
                List<ReactiveQueueEntry<TEntry>> priorityList = reactiveQueueByPriority[priority];
                // This passes countLocal straight to RemoveRange, which throws if index +
                // countLocal goes past the end; every caller shown uses index 0.
                int countLocal = count is -1 || count > priorityList.Count ? priorityList.Count : count;
                priorityList.RemoveRange(index, countLocal);
                // Math.Max adds nothing here: if countLocal is larger than Count, the unsigned
                // subtraction wraps around before Math.Max sees it.
                Count = Math.Max(0, Count - (uint)countLocal);
            }
        }

        private void AddEntry(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, TPriority priority, ReactiveQueueEntry<TEntry> entry, bool shouldConsiderToPulse = true)
        {
            Logger.LogTrace(QueueTag + " Add part: item {Item} (shouldConsiderToPulse={ShouldConsiderToPulse} - IsEmpty={IsEmpty})", entry, shouldConsiderToPulse, count == 0);

            // The delayed queue passes shouldConsiderToPulse as false, so its entries are neither
            // counted in Count nor signaled to consumers.
            dict[priority].Add(entry);

            if (shouldConsiderToPulse)
            {
                // Emptiness is read before the increment so a pulse is sent only on the change
                // from empty to non-empty; consumers wait only while the queue is empty.
                bool isEmpty = IsEmpty;

                Count++;

                if (isEmpty) // Avoid too much call to pulse since the queue is never empty
                {
                    Logger.LogTrace(QueueTag + " The queue has at least one element to be dequeued. Let's pulse...");
                    Monitor.PulseAll(QueueLock);
                }
            }
        }

        private ReactiveQueueEntry<TEntry> CreateEntry(TEntry entry)
        {
            lock (sequenceNumberLock)
            {
                // Sequence numbers start at 1 and strictly increase, so 0 stays free to mean "no
                // limit" in the matcher.
                return new()
                {
                    SequenceNumber = nextSequenceNumber++,
                    Value = entry
                };
            }
        }

        private void TimerHandler(object? state)
        {
            if (state is null)
            {
                Logger.LogError(QueueTag + " Priority is null.");
                return;
            }

            // The state is the boxed priority passed to the Timer constructor in DelayedEntries.
            TPriority priority = (TPriority)state;

            Logger.LogTrace(QueueTag + " Timer elapsed for priority {Priority}", priority);

            EnqueueDelayedEntriesToNormalQueue(priority);

            // completeAdding and waitBeforeStopNormalQueue are read here outside QueueLock, on a
            // timer thread.
            if (completeAdding && waitBeforeStopNormalQueue)
            {
                // The sum covers every delayed list, so the consumers' wait ends only when all
                // critical priorities are empty.
                int sumItemInDelayedEntryList = delayedEntryByPriority!.Values.Sum(v => v.Entries.Count);
                if (sumItemInDelayedEntryList == 0)
                {
                    lock (QueueLock)
                    {
                        waitBeforeStopNormalQueue = false;
                        Monitor.PulseAll(QueueLock);
                    }
                }
            }
        }

        private void UpdateEntry(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, TPriority priority, ReactiveQueueEntry<TEntry> entry, int indexToUpdate)
        {
            ReactiveQueueEntry<TEntry> entryToErase = dict[priority][indexToUpdate];
            Logger.LogTrace(QueueTag + " item erased {EntryToReplace} by {Entry}", entryToErase, entry);
            dict[priority][indexToUpdate] = entry;
            // The replacing entry has the newest sequence number, so sorting moves it to the end;
            // a replaced item therefore loses its place in line.
            dict[priority].Sort((left, right) => left.SequenceNumber.CompareTo(right.SequenceNumber));
            // Called after the swap, with the value that was removed.
            ProcessSpecificActionOnReplacedEntry(priority, entryToErase.Value);
        }

        private ReactiveQueueEntry<TEntry>? RemoveEntry(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, TPriority priority, int index = 0)
        {
            ReactiveQueueEntry<TEntry>? entry = dict[priority]!.ElementAtOrDefault(index);
            if (entry is not null)
            {
                // The delayed lists are not counted in Count, so only removals from the normal
                // dictionary decrement it; the check against 0 prevents an unsigned wraparound.
                if (dict == reactiveQueueByPriority && Count != 0)
                {
                    // Since we increment the count, we don't want to count the item to erase, so it could be free later
                    Count--;
                }
                dict[priority]!.RemoveAt(index);
                Logger.LogDebug(QueueTag + " Item {Entry}", entry);
            }

            return entry;
        }

        private int GetIndexIfMatch(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, TPriority priorityToInspect, TEntry? entryToInspect, TPriority priorityIfMatch)
        {
            // A null entry never matches, so it is simply appended.
            if (entryToInspect is null)
            {
                return DefaultIndex;
            }

            // The pattern comes from GetMatchPropertyFromType: plain int or string values are used
            // as they are, IMatchProperty values go through GetPatternToMatchForEnqueue.
            object? patternToMatch = GetPatternToMatch(priorityToInspect, entryToInspect, GetPatternToMatchForEnqueue);
            if (patternToMatch is null)
            {
                return DefaultIndex;
            }

            return FindIndexOfPatternAndTryReplaceReference(dict, patternToMatch, priorityIfMatch, entryToInspect);
        }

        /// <summary>
        /// Extract the pattern to match on the item to query.
        /// Throw an exception if the item to query implement IMatchProperty without method
        /// </summary>
        /// <param name="priority">Priority where the item to query is in the queue</param>
        /// <param name="entry">Item to query to determine criteria (extra property in this context)</param>
        /// <param name="method">Method that will be used to extract a potential value to match</param>
        /// <returns>Usable pattern to match following a certain behavior</returns>
        /// <exception cref="ArgumentNullException">Thrown if the entry implement IMatchProperty and the method is null</exception>
        private object? GetPatternToMatch(TPriority priority, TEntry entry, Func<TPriority, TEntry, object> method)
        {
            object? valueMatching = GetMatchPropertyFromType(entry);

            object? patternToMatch = null;
            if (valueMatching is not null)
            {
                if (valueMatching is IMatchProperty)
                {
                    if (method is null)
                    {
                        throw new ArgumentNullException(nameof(method), $"{nameof(method)} cannot be null when the entry implement the {nameof(IMatchProperty)}");
                    }

                    // Method was checked against null just above, so the null-conditional never
                    // short-circuits here.
                    patternToMatch = method?.Invoke(priority, entry);
                }
                else
                {
                    if (valueMatching is int i0)
                    {
                        patternToMatch = i0;
                    }
                    else if (valueMatching is string s0)
                    {
                        patternToMatch = s0;
                    }
                }
            }

            // Match values that are neither int, string nor IMatchProperty give a null pattern,
            // which means no match.
            return patternToMatch!;
        }

        private IEnumerable<int>? GetIndexesIfMatch(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, TPriority priorityToInspect, ReactiveQueueEntry<TEntry>? entryToInspect, TPriority priorityIfMatch)
        {
            if (entryToInspect is null)
            {
                return null;
            }

            object? patternToMatch = GetPatternToMatch(priorityToInspect, entryToInspect.Value, GetPatternToMatchForDequeue);
            if (patternToMatch is null)
            {
                return null;
            }

            // The inspected entry's sequence number limits removal to entries that are older than
            // it.
            return FindIndexesOfPattern(dict, patternToMatch, entryToInspect.SequenceNumber, priorityIfMatch);
        }

        private int FindIndexOfPatternAndTryReplaceReference(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, object patternToMatch, TPriority priorityIfMatch, TEntry entryToInspect)
        {
            ReactiveQueueEntry<TEntry>? entryToErase = FindIMatchPropertyObject<ReactiveQueueEntry<TEntry>>(dict[priorityIfMatch], patternToMatch);
            if (entryToErase is not null)
            {
                Logger.LogDebug(QueueTag + " FindIndexOfPatternAndTryReplaceReference: item to erase found.");
                // The reference is exchanged before the caller overwrites the old entry, so the
                // old SpecificReference is carried onto the new value.
                ExchangeSpecificReferenceIfNeeded(entryToInspect, entryToErase.Value);
                // Returns the position before UpdateEntry overwrites and re-sorts the list.
                return dict[priorityIfMatch].IndexOf(entryToErase);
            }

            return DefaultIndex;
        }

        private void ExchangeSpecificReferenceIfNeeded(TEntry newEntry, TEntry oldEntry)
        {
            try
            {
                if (GetMatchPropertyFromType(oldEntry) is IMatchProperty oldMatchProperty && oldMatchProperty.SpecificReferenceUsed)
                {
                    ProcessSpecificActionBeforeExchangeReference(newEntry, oldEntry);
                    if (GetMatchPropertyFromType(newEntry) is IMatchProperty newMatchProperty)
                    {
                        newMatchProperty.SpecificReference = oldMatchProperty.SpecificReference;
                    }
                }
            }
            catch (NotImplementedException)
            {
                // A NotImplementedException thrown from the match property or the hook is logged
                // here and does not stop the enqueue.
                Logger.LogInformation("Your are using matching pattern. Put KeepSpecificReferenceAfterMatch to false, if you don't want to exchange a reference before to override an item.");
            }
        }

        private IEnumerable<int>? FindIndexesOfPattern(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, object patternToMatch, ulong sequenceOrder, TPriority priorityIfMatch)
        {
            IEnumerable<ReactiveQueueEntry<TEntry>> entries = FindIMatchPropertyObject<IEnumerable<ReactiveQueueEntry<TEntry>>>(dict[priorityIfMatch], patternToMatch, sequenceOrder)!;

            if (entries.Any())
            {
                Logger.LogDebug(QueueTag + " GetIndexIfMatch: item(s) to erase found.");

                // Counts and iterates the lazy Where, so the list must not change between these
                // two passes.
                List<int> indexes = new(entries.Count());
                foreach (ReactiveQueueEntry<TEntry> entry in entries)
                {
                    indexes.Add(dict[priorityIfMatch].IndexOf(entry));
                }

                // NB: Attention, the flush must start with the last element to the first to avoid reindexing
                return indexes.OrderByDescending(i => i);
            }

            return null;
        }

        private void FlushEntriesNormalQueue(ulong sequenceNumber)
        {
            lock (QueueLock)
            {
                reactiveQueueByPriority.ForEach(p =>
                {
                    FlushEntriesNormalQueue(sequenceNumber, p.Key);
                });
            }
        }

        private void FlushEntriesNormalQueue(ulong sequenceNumber, TPriority priority)
        {
            lock (QueueLock)
            {
                FlushEntriesInternal(reactiveQueueByPriority, sequenceNumber, priority);
            }
        }

        private void FlushEntriesNormalQueue(ulong sequenceNumber, TPriority priorityToInspect, ReactiveQueueEntry<TEntry> entryToInspect, TPriority priorityToFlush)
        {
            lock (QueueLock)
            {
                FlushEntriesInternal(reactiveQueueByPriority, sequenceNumber, priorityToInspect, entryToInspect, priorityToFlush);
            }
        }

        private void FlushEntriesInternal(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, ulong sequenceNumber, TPriority priority)
        {
            List<ReactiveQueueEntry<TEntry>> list = dict?[priority]!;
            Logger.LogTrace(QueueTag + " Flushing entries older than SequenceNumber {SequenceNumber} and matching one of the properties matching pattern in Priority {Priority}", sequenceNumber, priority);
            if (list?.Capacity > 1)
            {
                // The matching entries are copied first; each one is then removed by looking up
                // its current index, so shifting indexes does no harm.
                var entriesToFlush = list.Where(i => i.SequenceNumber < sequenceNumber).ToList();
                if (entriesToFlush.Any())
                {
                    foreach (var entryToFlush in entriesToFlush)
                    {
                        ReactiveQueueEntry<TEntry>? itemRemoved = this.RemoveEntry(dict!, priority, list.IndexOf(entryToFlush));
                        (itemRemoved as IDisposable)?.Dispose();
                    }
                }
            }
            else if (list?.Capacity == 1)
            {
                // A single-slot list holds at most one entry, so only slot 0 needs checking.
                if (list.Count > 0 && list[0].SequenceNumber < sequenceNumber)
                {
                    Logger.LogTrace(QueueTag + " Item {Item} | SequenceNumber {SequenceNumber} flushed.", list[0], list[0].SequenceNumber);
                    ReactiveQueueEntry<TEntry>? itemRemoved = this.RemoveEntry(dict!, priority, 0);
                    (itemRemoved as IDisposable)?.Dispose();
                }
            }
        }

        private void FlushEntriesInternal(Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> dict, ulong sequenceNumber, TPriority priorityToInspect, ReactiveQueueEntry<TEntry>? entryToInspect, TPriority priorityToFlush)
        {
            List<ReactiveQueueEntry<TEntry>> list = dict[priorityToFlush];
            Logger.LogDebug(QueueTag + " Flushing entries in Priority {Priority} older than SequenceNumber {SequenceNumber} and matching one of the properties matching pattern in Priority {PriorityToInspect} (Queue holding {PriorityType})", priorityToFlush, sequenceNumber, priorityToInspect, typeof(TPriority));

            IEnumerable<int>? indexesToRemove = this.GetIndexesIfMatch(dict, priorityToInspect, entryToInspect, priorityToFlush);
            List<int>? entriesToFlush = indexesToRemove?.ToList();

            if (entriesToFlush is not null && entriesToFlush.Any())
            {
                // Indexes arrive in descending order from FindIndexesOfPattern, so each removal
                // leaves the remaining smaller indexes valid.
                foreach (int itemToFlush in entriesToFlush)
                {
                    ReactiveQueueEntry<TEntry>? itemRemoved = this.RemoveEntry(dict, priorityToFlush, itemToFlush);
                    (itemRemoved as IDisposable)?.Dispose();
                }
            }
        }
        #endregion
        #region Delayed entries
        /// <summary>
        /// Holds entries for one delayed priority together with a one-shot timer that restarts on
        /// every add, so that entries are released only after the quiet duration passes with no new
        /// adds.
        /// </summary>
        private class DelayedEntries : IDisposable
        {
            private readonly System.Threading.Timer? timer;
            private readonly TimeSpan interval = Timeout.InfiniteTimeSpan;

            private readonly TPriority priority;
            private readonly ILogger logger;

            public object SyncLock { get; } = new();

            public DelayedEntries(TPriority priority, int capacity, TimerCallback timerCallback, TimeSpan quietDuration, bool delayedEntriesAreCritical, ILogger logger)
            {
                interval = quietDuration;
                this.DelayedEntriesAreCritical = delayedEntriesAreCritical;

                // The timer is created stopped; ResetTimer arms it for a single shot, with no
                // period.
                timer = new(timerCallback!, priority, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

                this.priority = priority;
                this.logger = logger;

                Entries = new(capacity);
            }

            public bool DelayedEntriesAreCritical { get; }

            public List<ReactiveQueueEntry<TEntry>> Entries { get; }

            public void Dispose()
            {
                lock (SyncLock)
                {
                    timer?.Dispose();
                }
            }

            internal void ResetTimer()
            {
                lock (SyncLock)
                {
                    // Pushes the deadline back by the full interval on each call, so a steady
                    // stream of adds can hold the entries back indefinitely.
                    timer?.Change(interval, Timeout.InfiniteTimeSpan);
                    logger.LogTrace(QueueTag + " Timer reset for {Priority} for 'debouncing' purposes", priority);
                }
            }

            internal void StopTimer()
            {
                lock (SyncLock)
                {
                    timer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    logger.LogTrace(QueueTag + " Timer stop for {Priority}", priority);
                }
            }
        }

        /// <summary>
        /// Enqueue entries in the delayed queue to the normal queue
        /// </summary>
        /// <param name="priority">Priority in which the entries will be consumed</param>
        private void EnqueueDelayedEntriesToNormalQueue(TPriority priority)
        {
            if (delayedEntryByPriority?.TryGetValue(priority, out DelayedEntries? delayedEntries) ?? false)
            {
                List<ReactiveQueueEntry<TEntry>>? entries = null;
                lock (delayedEntries.SyncLock)
                {
                    // Entries are copied and cleared under the delayed lock, then added to the
                    // normal queue under QueueLock, so the two locks are never held at the same
                    // time here.
                    entries = delayedEntries.Entries.ToList(); // We temporarily hold the list in case a new item must be added or replaced 
                    delayedEntries.Entries.Clear(); // It seems a good idea to clear the queue before to populate
                }

                lock (QueueLock) // Do some changes for the queue...
                {
                    foreach (ReactiveQueueEntry<TEntry> entry in entries)
                    {
                        // Each entry keeps its original sequence number, and may replace a
                        // matching entry in the normal list.
                        AddOrUpdateEntryToNormalQueue(entry, priority);
                    }
                }
            }
        }

        private void AddOrUpdateEntryDelayedQueue(ReactiveQueueEntry<TEntry> entry, TPriority priority)
        {
            if (delayedEntryByPriority?.TryGetValue(priority, out DelayedEntries? delayedEntries) ?? false)
            {
                // We only consider the current priority for the delayed queue
                lock (delayedEntries.SyncLock)
                {
                    // Wraps the single delayed list in a dictionary so the same match, update and
                    // add helpers can be used for it.
                    Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> delayedReactiveQueueByPriority = new(1)
                {
                    { priority, delayedEntries.Entries }
                };

                    int index = GetIndexIfMatch(delayedReactiveQueueByPriority, priority, entry.Value, priority);
                    if (index != DefaultIndex || IsListOfUniqueNotEmpty(delayedReactiveQueueByPriority, priority, ref index))
                    {
                        UpdateEntry(delayedReactiveQueueByPriority, priority, entry, index);
                    }
                    else
                    {
                        AddEntry(delayedReactiveQueueByPriority, priority, entry, false);
                    }
                    // Restarted on every add or replace; this is the debounce.
                    delayedEntries.ResetTimer();
                }
            }
        }

        private void InitializeDelayedPriorityList(TPriority priority, int capacity = default, (TimeSpan QuietDuration, bool DelayedEntriesAreCritical) delayedInformation = default)
        {
            (TimeSpan QuietDuration, bool DelayedEntriesAreCritical) local = delayedInformation;
            // A zero duration with the critical flag still creates a delayed list; its timer then
            // fires at once after each add.
            if (local.QuietDuration == default && local.DelayedEntriesAreCritical == false)
            {
                Logger.LogDebug(QueueTag + " Priority {Priority} doesn't use any delay for enqueuing.", priority);
                return;
            }

            Logger.LogDebug(QueueTag + " Priority {Priority} quiet duration {DelayedInformation}", priority, delayedInformation);

            if (delayedEntryByPriority is null)
            {
                // The dictionary is created lazily, so it stays null when no priority uses a
                // delay; callers check for that.
                delayedEntryByPriority = new();
            }

            delayedEntryByPriority[priority] = new(priority, capacity, TimerHandler, delayedInformation.QuietDuration, delayedInformation.DelayedEntriesAreCritical, Logger);
        }


        /// <summary>
        /// Flush all entries older than <paramref name="sequenceNumber"/> for each priority lists
        /// </summary>
        /// <param name="sequenceNumber">Flush the entries older if the sequence number used</param>
        private void FlushEntriesDelayedQueue(ulong sequenceNumber)
        {
            var delayedEntryByPriorityLocal = this.delayedEntryByPriority;
            if (delayedEntryByPriorityLocal is null)
            {
                return;
            }

            delayedEntryByPriorityLocal.ForEach(p =>
            {
                FlushEntriesDelayedQueue(sequenceNumber, p.Key); // Flush entries for each priority lists
            });
        }

        /// <summary>
        /// Flush all entries older than <paramref name="sequenceNumber"/> for the <paramref name="priority"/>
        /// </summary>
        /// <param name="sequenceNumber">Flush the entries older if the <paramref name="sequenceNumber"/> in the specified <paramref name="priority"/></param>
        /// <param name="priority">Flush entries for this priority list</param>
        private void FlushEntriesDelayedQueue(ulong sequenceNumber, TPriority priority)
        {
            if (delayedEntryByPriority?.TryGetValue(priority, out DelayedEntries? delayedEntries) ?? false)
            {
                lock (delayedEntries.SyncLock)
                {
                    // Stopped during the flush so the callback cannot move entries while they are
                    // being removed; ResetTimer below arms it again even if nothing is left.
                    delayedEntries.StopTimer();
                    Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> delayedReactiveQueueByPriority = new(1)
                {
                    { priority, delayedEntries.Entries }
                };
                    FlushEntriesInternal(delayedReactiveQueueByPriority, sequenceNumber, priority);
                    delayedEntries.ResetTimer();
                }
            }
        }

        /// <summary>
        /// Flush all entries for the <paramref name="priorityToInspect"/> inspect the <paramref name="entryToInspect"/> if there is any implementation of <see cref="IMatchProperty"/> and delete entries in the <paramref name="priorityToFlush"/> with the specified <paramref name="sequenceNumber"/> and applying the rules of the entries on <paramref name="priorityToInspect"/>
        /// </summary>
        /// <param name="sequenceNumber">Flush the entries older in the <paramref name="priorityToFlush"/> bases on <paramref name="sequenceNumber"/></param>
        /// <param name="priorityToInspect">Based on the implementation of <see cref="IMatchProperty"/>, flush <paramref name="entryToInspect"/> in the <paramref name="priorityToFlush"/></param>
        /// <param name="entryToInspect">Entry to inspect and use as pattern to match for deleting the entry in a list for the specified <paramref name="priorityToFlush"/></param>
        /// <param name="priorityToFlush">Flush entries for this priority list</param>
        /// <exception cref="KeyNotFoundException">Thrown when <paramref name="priorityToFlush"/> doesn't represent a list previously initialized</exception>
        private void FlushEntriesDelayedQueue(ulong sequenceNumber, TPriority priorityToInspect, ReactiveQueueEntry<TEntry> entryToInspect, TPriority priorityToFlush)
        {
            if (delayedEntryByPriority?.TryGetValue(priorityToInspect, out DelayedEntries? delayedEntries) ?? false)
            {
                lock (delayedEntries.SyncLock)
                {
                    delayedEntries.StopTimer();
                    // Looks up the delayed list of priorityToInspect, but flushes priorityToFlush;
                    // this throws KeyNotFoundException if priorityToFlush has no delayed list.
                    Dictionary<TPriority, List<ReactiveQueueEntry<TEntry>>> delayedReactiveQueueByPriority = delayedEntryByPriority.ToDictionary(pair => pair.Key, pair => pair.Value.Entries);
                    FlushEntriesInternal(delayedReactiveQueueByPriority, sequenceNumber, priorityToInspect, entryToInspect, priorityToFlush);
                    delayedEntries.ResetTimer();
                }
            }
        }
        #endregion
    }
}
