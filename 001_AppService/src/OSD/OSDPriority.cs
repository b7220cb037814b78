/*
 * Internal OSD dispatcher priorities, numbered 0 to 5 in declaration order.
 */
namespace AppService.OSD;

internal enum OSDPriority
{
    Initialization,

    OsdRequest,

    OsdOperation,

    OverlayMessageRequest,

    OverlayMessageOperation,

    OverlayStatusUpdate,
}
