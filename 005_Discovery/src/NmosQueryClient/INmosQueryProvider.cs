using InternalTypes;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Threading;
using NmosTypes;

namespace Discovery.NmosQueryClient
{
    /// <summary>
    /// Provides a front-end for the NMOS Query API for use in looking up information and doing initial contact
    /// </summary>
    public interface INmosQueryProvider
    {
#region Operations

        /// <summary>
        /// Every call returns the HTTP status together with the result, so callers check the status
        /// before trusting the payload.
        /// </summary>
        public Task<(HttpStatusCode, List<string>?)> GetBaseAsync();

        public Task<(HttpStatusCode Status, List<string>? Versions)> GetAvailableNmosVersions();

        /// <summary>
        /// List queries take an optional template object to filter on and optional paging, and
        /// return the paging state with the items.
        /// </summary>
        public Task<(HttpStatusCode Status, (List<NmosNode> Nodes, NmosPaging Paging)?)> GetNodesAsync(NmosNode? node = null, NmosPaging? paging = null, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, NmosNode? Node)> GetNodeAsync(string nodeId, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, (List<NmosFlow> Flows, NmosPaging Paging)?)> GetFlowsAsync(NmosFlow? flow = null, NmosPaging? paging = null, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, NmosFlow? Flow)> GetFlowAsync(string flowId, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, (List<NmosSource> Sources, NmosPaging Paging)?)> GetSourcesAsync(NmosSource? source = null, NmosPaging? paging = null, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, NmosSource? Source)> GetSourceAsync(string sourceId, string? queryDowngrade = null);

        /// <summary>
        /// Unlike the other list queries, the result tuple here is not nullable, so a failed call
        /// still has to supply a value.
        /// </summary>
        public Task<(HttpStatusCode Status, (List<NmosDevice> Devices, NmosPaging Paging) body)> GetDevicesAsync(NmosDevice? device = null, NmosPaging? paging = null, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, NmosDevice? Device)> GetDeviceAsync(string deviceId, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, (List<NmosSender> Senders, NmosPaging Paging)?)> GetSendersAsync(NmosSender? sender = null, NmosPaging? paging = null, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, NmosSender? Sender)> GetSenderAsync(string senderId, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, (List<NmosReceiver> Receivers, NmosPaging Paging)?)> GetReceiversAsync(NmosReceiver? receiver = null, NmosPaging? paging = null, string? queryDowngrade = null);

        public Task<(HttpStatusCode Status, NmosReceiver? Receiver)> GetReceiverAsync(string receiverId, string? queryDowngrade = null);

        /// <summary>
        /// Post a subscription to the registry server asynchronously, and if done successfully return the new subscription
        /// object and the matching websocket uri.
        /// 
        /// The method returns either:
        /// 
        /// 1. After the first response has been received from the server, in which case the http client is unblocked.
        /// 
        /// or
        /// 
        /// 2. When a silent exception occured. Useful for retrying connections
        /// 
        /// or
        /// 
        /// 3. When the operation is canceled, in which case null is returned
        /// 
        /// or
        /// 
        /// 4. When the web socket which is created, is closed
        /// 
        /// or
        /// 
        /// 5. When an exception is thrown
        /// </summary>
        /// <param name="sub">The subscription to subscribe to from the registry server</param>
        /// <returns>null if an unhandled exception is raised, otherwise a tuple with 1) the response message containing information about subtype and so forth, and 2) the container used to hold data passing through the websocket</returns>
        public Task<(HttpStatusCode Status, (NmosSubscription? Subscription, string WebsocketLink)?)> PostSubscriptionAsync(NmosSubscription sub);

        /// <summary>
        /// Same as the overload above, but the token lets the caller cancel; on cancellation null
        /// is returned.
        /// </summary>
        public Task<(HttpStatusCode Status, (NmosSubscription? Subscription, string WebsocketLink)?)> PostSubscriptionAsync(NmosSubscription sub, CancellationToken cancellationToken);

#endregion

        /// <summary>
        /// Evaluate and write to the object passed in as T. Also return request status.
        /// 
        /// The T-type can be either one object, or a List of objects. The list is the most used and will also be 
        /// paginated and contain additional information about the next, last and first url's of the results.
        /// </summary>
        /// <typeparam name="T">The data transfer type to be used when casting the result</typeparam>
        Task<(HttpStatusCode, (T?, NmosPaging))> ExecuteGetAsync<T>(string url);

        /// <summary>
        /// Evaluate and write to the object passed in as T. Also return request status.
        /// 
        /// The T-type can be either one object, or a List of objects. The list is the most used and will also be 
        /// paginated and contain additional information about the next, last and first url's of the results.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token for the request, that will be honored until the wait for headers is completed</param>
        /// <typeparam name="T">The data transfer type to be used when casting the result</typeparam>
        Task<(HttpStatusCode, (T? dataStream, NmosPaging paging))> ExecuteGetAsync<T>(string url, CancellationToken cancellationToken);
    }
}
