namespace KeepAlive.Interfaces
{
    /// <summary>
    /// Keep-alives by id. The handler is called each time an id's timer runs out, until it is
    /// stopped.
    /// </summary>
    public interface IKeepAliveManager<TId, TInfo>
    {
        /// <summary>
        /// Starts a keep-alive that first runs out after dueTime, then every interval (both
        /// default to the manager's timeout). False if the id is already kept alive or an
        /// interval is invalid.
        /// </summary>
        bool StartKeepAlive(TId id, TInfo info, KeepAliveTimeoutHandler<TId, TInfo> handler, TimeSpan? dueTime = null, TimeSpan? interval = null);

        /// <summary>
        /// Pushes the id's timeout one interval away; false if the id is unknown or already
        /// timed out.
        /// </summary>
        bool KeepAlive(TId id);

        /// <summary>
        /// Stops and removes the id's keep-alive; false if the id is unknown.
        /// </summary>
        bool StopKeepAlive(TId id);
    }
}
