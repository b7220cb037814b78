using Microsoft.AspNetCore.SignalR;
using SignalRHub;
namespace SignalRHub {
    /// <summary>
    /// Base for hubs whose clients all share one subscription key; that key picks which event
    /// sources a connection is subscribed to and is the client method name updates are sent on.
    /// </summary>
    public abstract class MonitoringClientHub : Hub {
        private readonly ISignalRConnectionsTracker connectionList;
        private readonly string subscriptionKey;

        public MonitoringClientHub(ISignalRConnectionsTracker connectionList, string subscriptionKey) {
            this.connectionList = connectionList;
            this.subscriptionKey = subscriptionKey;
        }


        /// <summary>
        /// Called when a new connection is made to the SignalR Hub.
        /// </summary>
        public override Task OnConnectedAsync() {
            // Register the connection.
            connectionList.RegisterSignalRConnection(Context.ConnectionId, subscriptionKey);

            // Send a message to the caller that the connection has been stablished.
            Clients.Client(Context.ConnectionId).SendAsync(subscriptionKey, "Connection established.");

            // The greeting send is not awaited, so a send failure never delays or fails the
            // connection handshake.
            return base.OnConnectedAsync();
        }

        /// <summary>
        /// Invoked when the connection to the SignalR Hub is stopped.
        /// </summary>
        public override Task OnDisconnectedAsync(Exception exception) {
            // Unregister the connection.
            connectionList.UnregisterSignalRConnection(Context.ConnectionId, subscriptionKey);

            // Send a message to the caller that the connection has been stopped.
            Clients.Client(Context.ConnectionId).SendAsync(subscriptionKey, "Connection stopped.");

            // The connection is unregistered before the farewell is sent; with the connection
            // closing, the message may not arrive.
            return base.OnDisconnectedAsync(exception);
        }
    }
}
