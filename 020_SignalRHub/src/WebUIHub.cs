using Microsoft.AspNetCore.Authorization;

namespace SignalRHub {
    /// <summary>
    /// The WebUIHub class is a SignalR Hub used to send notifications about changes in the data.
    /// It inherits from the base MonitoringClientHub class, providing the base members to subscribe to several different channels of notifications.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class WebUIHub : MonitoringClientHub {
        /// <summary>
        /// Web UI clients subscribe only to public event sources; the tracker never subscribes them
        /// to internal ones.
        /// </summary>
        public static readonly string DatastoreMethodWebUI = "monitoring";
        /// <summary>
        /// Same base registration as the vital-signs hub, using the monitoring key as its channel.
        /// </summary>
        public WebUIHub(ISignalRConnectionsTracker connectionList) : base(connectionList, DatastoreMethodWebUI) {
        }
    }
}
