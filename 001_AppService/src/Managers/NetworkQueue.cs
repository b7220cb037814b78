/*
 * Configures the network-status queue by registering each NetworkStatusPriority member with a
 * fixed capacity, and takes the base queue's lock while dequeuing.
 */
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using System;

namespace AppService.Managers
{
    /// <summary>
    /// Implementation of the Queue class.
    /// </summary>
    internal sealed class NetworkQueue : ReactiveQueueBase<NetworkStatusPriority, ManagerEntry<OperationOutcome>>
    {
        #region Object lifecycle

        public NetworkQueue(ILoggerFactory loggerFactory)
            : base(loggerFactory)
        {
        }
        #endregion

        #region Configuration
        /// <summary>
        /// Network changes hold one entry and status updates hold up to three.
        /// </summary>
        protected override void InitializeValueTypes()
        {
            // Enum.GetValues yields every member, so the switch must cover each one.
            foreach (NetworkStatusPriority item in Enum.GetValues(typeof(NetworkStatusPriority)))
            {
                switch (item)
                {
                    case NetworkStatusPriority.NetworkChange:
                        InitializePriorityLists(item, capacity: 1);
                        break;

                    case NetworkStatusPriority.NetworkStatusUpdate:
                        InitializePriorityLists(item, capacity: 3);
                        break;

                    // Any enum member without a case here makes initialization throw
                    // NotImplementedException.
                    default:
                        throw new NotImplementedException($"{item} is not correctly initialized.");
                }
            }
        }
        #endregion

        protected override ReactiveQueueEntry<ManagerEntry<OperationOutcome>> DequeueItem((NetworkStatusPriority Priority, int Index) item)
        {
            // The base dequeue runs under QueueLock, which serializes it with any other holder of
            // that lock.
            lock (QueueLock)
            {
                return base.DequeueItem(item);
            }
        }
    }
}
