using Microsoft.AspNetCore.Authorization;

namespace SignalRHub {
    /// <summary>
    /// Represents a SignalR Hub used to send notifications about changes in the data.
    /// The hub inherits from the base MonitoringClientHub class, providing the base members to subscribe to several different channels of notifications.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class VitalSignsHub : MonitoringClientHub {
        /// <summary>
        /// This value is both the subscription key checked by the tracker and the client method
        /// that receives updates and the connection messages.
        /// </summary>
        public static readonly string DatastoreMethodVitalSigns = "vitalsigns";
        /// <summary>
        /// Bearer authentication runs before OnConnectedAsync, so only authenticated clients get
        /// registered.
        /// </summary>
        public VitalSignsHub(ISignalRConnectionsTracker connectionList) : base(connectionList, DatastoreMethodVitalSigns) {
        }
    }
}
