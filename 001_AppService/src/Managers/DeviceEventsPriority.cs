namespace AppService.Managers;

/// <summary>
/// Declaration order is the priority order. Keep distinct values, because events of equal priority
/// are handled first in, first out.
/// </summary>
public enum DeviceEventsPriority
{
    /// <summary>
    ///     In the device manager, the services are initialized in order of priority.
    ///     This ensures that the services are initialized in the correct order.
    /// </summary>
    /// <remarks>
    ///     Changes the priority numbers of this enum to something other than what they are now may result in additional
    ///     initialization dependancies that are of equal priority.
    ///     This allows for determinism during initialisation because the dispatcher makes an decision based on FIFO.
    /// </remarks>
    Initialization,

    /// <summary>
    /// Retries stay right after their first attempt so they run before the later event kinds.
    /// </summary>
    InitializationRetry,

    UpdateConnectedServer,

    UpdateConnectedServerRetry,

    DiscoveryServerListChanged,

    DeviceChange,

    NodeStatusChange,

    StreamStatusChange,

    NetworkStateChanged
}
