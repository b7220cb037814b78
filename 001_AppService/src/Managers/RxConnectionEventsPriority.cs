namespace AppService.Managers;

/// <summary>
///     The priority setting for the Connection dispatcher.
/// </summary>
public enum RxConnectionEventsPriority
{
    /// <summary>
    /// Keep-alive cleanup has the highest priority, ahead of connection actions and periodic work.
    /// </summary>
    KeepAliveCleanUp,

    ConnectionAction,

    AutoConnect,

    PeriodicProcessing
}
