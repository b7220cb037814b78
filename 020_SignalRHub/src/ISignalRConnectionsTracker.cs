namespace SignalRHub {
    /// <summary>
    /// Interface for the SignalR connections tracker. Tracks connections to SignalR Hubs and registers them to the data updates notifications.
    /// </summary>
    public interface ISignalRConnectionsTracker {
        /// <summary>
        /// Registers a new SignalR connection for a given connection ID and subscription key.
        /// </summary>
        /// <param name="connectionId">The unique ID associated with the connection.</param>
        /// <param name="methodName">The subscription key for the connection.</param>
        void RegisterSignalRConnection(string connectionId, string methodName);


        /// <summary>
        /// Unregisters a SignalR connection based on the provided connection ID and method name.
        /// </summary>
        /// <param name="connectionId">The connection ID of the client.</param>
        /// <param name="methodName">The name of the method to unregister.</param>
        void UnregisterSignalRConnection(string connectionId, string methodName);
    }
}
