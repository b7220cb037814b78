/*
 * Configures the device-event queue by registering every DeviceEventsPriority member with its own
 * capacity and, for some members, a quiet duration. Dequeuing runs under the base queue's lock. A
 * member not matched by a case throws NotImplementedException, so each new enum member needs a
 * case here.
 */
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;


namespace AppService.Managers
{
    /// <summary>
    /// Implementation of the Queue class.
    /// </summary>
    internal sealed class DeviceQueue : ReactiveQueueBase<DeviceEventsPriority, ManagerEntry<OperationOutcome>>
    {
        #region Object lifecycle

        public DeviceQueue(ILoggerFactory loggerFactory)
            : base(loggerFactory)
        {
        }
        #endregion

        #region Configuration
        protected override void InitializeValueTypes()
        {
            foreach (DeviceEventsPriority item in Enum.GetValues(typeof(DeviceEventsPriority)))
            {
                switch (item)
                {
                    // The four retry and change kinds take capacity 1, with quiet durations of 100
                    // ms, one minute, one second and one second respectively; NodeStatusChange
                    // takes capacity 1 with no quiet duration.
                    case DeviceEventsPriority.InitializationRetry:
                        InitializePriorityLists(item, capacity: 1, quietDuration: TimeSpan.FromMilliseconds(100d));
                        break;

                    case DeviceEventsPriority.UpdateConnectedServerRetry:
                        InitializePriorityLists(item, capacity: 1, quietDuration: TimeSpan.FromMinutes(1d));
                        break;
                    case DeviceEventsPriority.DiscoveryServerListChanged:
                        InitializePriorityLists(item, capacity: 1, quietDuration: TimeSpan.FromSeconds(1d));
                        break;
                    case DeviceEventsPriority.NetworkStateChanged:
                        InitializePriorityLists(item, capacity: 1, quietDuration: TimeSpan.FromSeconds(1d));
                        break;
                    case DeviceEventsPriority.NodeStatusChange:
                        InitializePriorityLists(item, capacity: 1);
                        break;

                    // These four pass no capacity or quiet duration, so they use whatever defaults
                    // InitializePriorityLists declares.
                    case DeviceEventsPriority.Initialization:
                    case DeviceEventsPriority.UpdateConnectedServer:
                    case DeviceEventsPriority.DeviceChange:
                    case DeviceEventsPriority.StreamStatusChange:
                        InitializePriorityLists(item);
                        break;

                    // Enum.GetValues yields every member, so an unlisted member reaches this
                    // throw.
                    default:
                        throw new NotImplementedException($"{item} is not correctly initialized.");
                }
            }
        }
        #endregion

        protected override ReactiveQueueEntry<ManagerEntry<OperationOutcome>> DequeueItem((DeviceEventsPriority Priority, int Index) item)
        {
            // Holding QueueLock around the base dequeue serializes it with any other code that
            // takes the same lock.
            lock (QueueLock)
            {
                return base.DequeueItem(item);
            }
        }
    }


}
