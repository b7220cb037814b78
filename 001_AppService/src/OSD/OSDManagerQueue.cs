/*
 * Sets up a priority queue of manager entries keyed by OSDPriority, registering each enum value at
 * initialization and removing items under the shared queue lock.
 */
using System;
using AppService.Managers;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;

namespace AppService.OSD;

internal sealed class OSDManagerQueue : ReactiveQueueBase<OSDPriority, ManagerEntry<OperationOutcome>>
{
    public OSDManagerQueue(ILoggerFactory loggerFactory) : base(loggerFactory)
    {
    }

    protected override void InitializeValueTypes()
    {
        // Any OSDPriority value without a case below throws, so a new enum member needs a case
        // here.
        foreach (OSDPriority value in Enum.GetValues(typeof(OSDPriority)))
        {
            switch (value)
            {
                case OSDPriority.Initialization:
                case OSDPriority.OsdRequest:
                case OSDPriority.OsdOperation:
                case OSDPriority.OverlayMessageOperation:
                case OSDPriority.OverlayStatusUpdate:
                    InitializePriorityLists(value, 1);
                    break;
                case OSDPriority.OverlayMessageRequest:
                    // Only this priority gets an extra 250 millisecond argument.
                    InitializePriorityLists(value, 1, TimeSpan.FromMilliseconds(250));
                    break;
                default:
                    throw new NotImplementedException($"{value} is not correctly initialized.");
            }
        }
    }

    protected override ReactiveQueueEntry<ManagerEntry<OperationOutcome>> DequeueItem((OSDPriority, int) item)
    {
        // Removal cannot interleave with other code locking QueueLock.
        lock (QueueLock)
        {
            return base.DequeueItem(item);
        }
    }
}
