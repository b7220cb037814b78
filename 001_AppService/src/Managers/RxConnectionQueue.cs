namespace AppService.Managers
{
    using System;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Implements the KeepAlive management queue.
    /// </summary>
    internal sealed class RxConnectionQueue : ReactiveQueueBase<RxConnectionEventsPriority, ManagerEntry<InternalTypes.Device.OperationOutcome>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RxConnectionQueue"/> class.
        /// Constructor for the class.
        /// </summary>
        public RxConnectionQueue(ILoggerFactory loggerFactory)
            : base(loggerFactory)
        {
        }

        /// <inheritdoc />
        protected override void InitializeValueTypes()
        {
            // Every enum member must be handled here; a member added without a case throws at
            // initialization instead of leaving its priority without a list.
            foreach (RxConnectionEventsPriority typeValue in Enum.GetValues(typeof(RxConnectionEventsPriority)))
            {
                switch (typeValue)
                {
                    case RxConnectionEventsPriority.KeepAliveCleanUp:
                        // Keep-alive clean-up holds two entries while the other priorities hold
                        // one; the second argument is the list capacity.
                        this.InitializePriorityLists(typeValue, 2);
                        break;

                    case RxConnectionEventsPriority.ConnectionAction:
                    case RxConnectionEventsPriority.AutoConnect:
                    case RxConnectionEventsPriority.PeriodicProcessing:
                        this.InitializePriorityLists(typeValue, 1);
                        break;

                    // Reached only if the enum gains a member with no case above.
                    default:
                        throw new NotImplementedException($"{typeValue} is not correctly initialized.");
                }
            }
        }

        /// <inheritdoc />
        protected override ReactiveQueueEntry<ManagerEntry<InternalTypes.Device.OperationOutcome>> DequeueItem((RxConnectionEventsPriority Priority, int Index) item)
        {
            // Dequeuing is serialized on the queue lock so concurrent consumers cannot take the
            // same item.
            lock (this.QueueLock)
            {
                return base.DequeueItem(item);
            }
        }
    }
}
