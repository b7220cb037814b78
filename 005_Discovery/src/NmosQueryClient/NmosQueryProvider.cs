/*
 * Reads nodes, devices, sources, flows, senders and receivers from an NMOS query service over
 * HTTP, and posts subscriptions to it. Every read follows one path: GetParametersFromNmosResource
 * flattens a filter object by reflection into a dictionary keyed by its JSON property names, and
 * AddPagingAndDowngradeParams merges in paging and downgrade values. BuildRequestStringFromParams
 * then renders the result as a URL query string, and ExecuteGetAsync performs the GET and
 * deserializes the JSON body into the requested type. A non-success response or an unreadable body
 * comes back as a status code with a default body rather than as an exception, while paging is
 * taken from response headers. The address, port, API name and version fixed at construction form
 * every URL, and the injected HttpClient is shared by all calls.
 */
using FrameworkExt;
using Makaretu.Dns;
using NmosTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Discovery.NmosQueryClient
{
    /// <summary>
    /// All fields are readonly and set once in the constructor, so calls never change instance
    /// state.
    /// </summary>
    public class NmosQueryProvider : INmosQueryProvider
    {
        /// <summary>
        /// Host part placed between the scheme and the port in every URL, including the prefix of
        /// the link returned by PostSubscriptionAsync.
        /// </summary>
        private readonly string nmosServerAddress;
        private readonly int nmosServerPort;
        /// <summary>
        /// Version segment appended after the API name in ApiBaseUrl; ApiVersionsUrl leaves it out.
        /// </summary>
        private readonly string apiVersion;
        /// <summary>
        /// Path segment after /x-nmos/; ExecuteGetAsync reads paging headers only when it equals
        /// "query".
        /// </summary>
        private readonly string apiName;

        /// <summary>
        /// Supplied by the caller and used for every GET and POST; nothing in this class disposes
        /// it.
        /// </summary>
        private readonly HttpClient httpClient;

        /// <summary>
        /// With the defaults, requests go to /x-nmos/query/v1.3/ on the given host and port; no
        /// argument is checked here.
        /// </summary>
        public NmosQueryProvider(string address, int port, HttpClient client, string apiName = "query", string apiVersion = "v1.3")
        {
            this.nmosServerAddress = address;
            this.nmosServerPort = port;
            this.httpClient = client; ;
            this.apiName = apiName;
            this.apiVersion = apiVersion;
        }

        private string ApiBaseUrl => $"http://{nmosServerAddress}:{nmosServerPort}/x-nmos/{apiName}/{apiVersion}/";
        private string ApiVersionsUrl => $"http://{nmosServerAddress}:{nmosServerPort}/x-nmos/{apiName}/";


        /// <summary>
        /// Fetches the root of the versioned API and returns its entries as strings; the paging
        /// that ExecuteGetAsync also produces is dropped.
        /// </summary>
        public async Task<(HttpStatusCode, List<string>?)> GetBaseAsync()
        {
            var (statusCode, (resources, _)) = await ExecuteGetAsync<List<string>?>(ApiBaseUrl).ConfigureAwait(false);

            return (statusCode, resources);
        }

        /// <summary>
        /// Status and list come straight from ExecuteGetAsync, so Versions is null whenever the
        /// status is not a success or the body cannot be parsed.
        /// </summary>
        public async Task<(HttpStatusCode Status, List<string>? Versions)> GetAvailableNmosVersions()
        {
            var (status, body) = await ExecuteGetAsync<List<string>?>(ApiVersionsUrl).ConfigureAwait(false);
            (List<string>? versions, _) = body;
            return (status, versions);
        }

        /// <summary>
        /// Lists nodes matching the JSON-named properties of node. When node is null the filter is
        /// empty and only paging and downgrade values can reach the query. The returned Paging
        /// reflects the response headers, not the paging that was requested.
        /// </summary>
        public async Task<(HttpStatusCode Status, (List<NmosNode> Nodes, NmosPaging Paging)?)> GetNodesAsync(NmosNode? node = null, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            // Keys are the resource's JSON property names, so the query filters on the same field
            // names the service returns in its bodies.
            Dictionary<string, object>? parameters = GetParametersFromNmosResource(node);

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(paging, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "nodes", parameters);

            // Execute request
            var (statusCode, (nodes, pages)) = await ExecuteGetAsync<List<NmosNode>>(requestStr).ConfigureAwait(false);

            // The list inside the tuple is null when the status was not a success or the body
            // could not be parsed.
            return (statusCode, (nodes, pages));
        }

        /// <summary>
        /// nodeId is concatenated into the path without URL encoding, so it must already be
        /// path-safe. Paging is passed as null, leaving downgrade as the only parameter that can be
        /// added.
        /// </summary>
        public async Task<(HttpStatusCode Status, NmosNode? Node)> GetNodeAsync(string nodeId, string? queryDowngrade = null)
        {
            var parameters = new Dictionary<string, object>();

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(null, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "nodes/" + nodeId, parameters);

            // Execute request
            var (statusCode, (node, _)) = await ExecuteGetAsync<NmosNode>(requestStr).ConfigureAwait(false);

            return (statusCode, node);
        }

        /// <summary>
        /// Same pattern as GetNodesAsync, against the flows collection.
        /// </summary>
        public async Task<(HttpStatusCode Status, (List<NmosFlow> Flows, NmosPaging Paging)?)> GetFlowsAsync(NmosFlow? flow = null, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            Dictionary<string, object>? parameters = GetParametersFromNmosResource(flow);

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(paging, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "flows", parameters);

            // Execute request
            var (statusCode, (flows, pages)) = await ExecuteGetAsync<List<NmosFlow>>(requestStr).ConfigureAwait(false);

            return (statusCode, (flows, pages));
        }

        /// <summary>
        /// Single-flow read; any non-success status yields a null flow alongside that status.
        /// </summary>
        public async Task<(HttpStatusCode Status, NmosFlow? Flow)> GetFlowAsync(string flowId, string? queryDowngrade = null)
        {
            var parameters = new Dictionary<string, object>();

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(null, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "flows/" + flowId, parameters);

            // Execute request
            var (statusCode, (flow, _)) = await ExecuteGetAsync<NmosFlow>(requestStr).ConfigureAwait(false);

            return (statusCode, flow);
        }

        /// <summary>
        /// Same pattern as GetNodesAsync, against the sources collection.
        /// </summary>
        public async Task<(HttpStatusCode Status, (List<NmosSource> Sources, NmosPaging Paging)?)> GetSourcesAsync(NmosSource? source = null, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            Dictionary<string, object>? parameters = GetParametersFromNmosResource(source);

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(paging, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "sources", parameters);

            // Execute request
            var (statusCode, (sources, pages)) = await ExecuteGetAsync<List<NmosSource>>(requestStr).ConfigureAwait(false);

            return (statusCode, (sources, pages));
        }

        public async Task<(HttpStatusCode Status, NmosSource? Source)> GetSourceAsync(string sourceId, string? queryDowngrade = null)
        {
            var parameters = new Dictionary<string, object>();

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(null, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "sources/" + sourceId, parameters);

            // Execute request
            var (statusCode, (source, _)) = await ExecuteGetAsync<NmosSource>(requestStr).ConfigureAwait(false);

            return (statusCode, source);
        }

        /// <summary>
        /// Unlike the other list methods, this returns the ExecuteGetAsync tuple as is. Its body
        /// tuple is not nullable, so a failed read gives a tuple holding a null list and a fresh
        /// NmosPaging rather than a null body.
        /// </summary>
        public async Task<(HttpStatusCode Status, (List<NmosDevice> Devices, NmosPaging Paging) body)> GetDevicesAsync(NmosDevice? device = null, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            Dictionary<string, object>? parameters = GetParametersFromNmosResource(device);

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(paging, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "devices", parameters);

            // Execute request
            var ret = await ExecuteGetAsync<List<NmosDevice>>(requestStr).ConfigureAwait(false);

            return ret;
        }

        public async Task<(HttpStatusCode Status, NmosDevice? Device)> GetDeviceAsync(string deviceId, string? queryDowngrade = null)
        {
            var parameters = new Dictionary<string, object>();

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(null, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "devices/" + deviceId, parameters);

            // Execute request
            var (statusCode, (device, _)) = await ExecuteGetAsync<NmosDevice>(requestStr).ConfigureAwait(false);

            return (statusCode, device);
        }

        public async Task<(HttpStatusCode Status, (List<NmosSender> Senders, NmosPaging Paging)?)> GetSendersAsync(NmosSender? sender = null, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            Dictionary<string, object>? parameters = GetParametersFromNmosResource(sender);

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(paging, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "senders", parameters);

            // Execute request
            var (statusCode, (senders, pages)) = await ExecuteGetAsync<List<NmosSender>>(requestStr).ConfigureAwait(false);

            return (statusCode, (senders, pages));
        }

        /// <summary>
        /// Besides putting senderId in the path, this sends it as an "id" query parameter too, so
        /// the URL reads senders/{id}?id={id} followed by any downgrade value.
        /// </summary>
        public async Task<(HttpStatusCode Status, NmosSender? Sender)> GetSenderAsync(string senderId, string? queryDowngrade = null)
        {
            var parameters = new Dictionary<string, object>
            {
                { "id", senderId },
            };
            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(null, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "senders/" + senderId, parameters);

            // Execute request
            var (statusCode, (sender, _)) = await ExecuteGetAsync<NmosSender>(requestStr).ConfigureAwait(false);

            return (statusCode, sender);
        }

        public async Task<(HttpStatusCode Status, (List<NmosReceiver> Receivers, NmosPaging Paging)?)> GetReceiversAsync(NmosReceiver? receiver = null, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            Dictionary<string, object>? parameters = GetParametersFromNmosResource(receiver);

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(paging, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "receivers", parameters);

            // Execute request
            var (statusCode, (receivers, pages)) = await ExecuteGetAsync<List<NmosReceiver>>(requestStr).ConfigureAwait(false);

            return (statusCode, (receivers, pages));
        }

        public async Task<(HttpStatusCode Status, NmosReceiver? Receiver)> GetReceiverAsync(string receiverId, string? queryDowngrade = null)
        {
            var parameters = new Dictionary<string, object>();

            // Add paging parameters to query
            parameters = parameters.AddPagingAndDowngradeParams(null, queryDowngrade);

            // Build request URL
            var requestStr = BuildRequestStringFromParams(ApiBaseUrl + "receivers/" + receiverId, parameters);

            // Execute request
            var (statusCode, (receiver, _)) = await ExecuteGetAsync<NmosReceiver>(requestStr).ConfigureAwait(false);

            return (statusCode, receiver);
        }

        /// <summary>
        /// Overload that cannot be cancelled; it delegates with CancellationToken.None.
        /// </summary>
        public async Task<(HttpStatusCode Status, (NmosSubscription? Subscription, string WebsocketLink)?)> PostSubscriptionAsync(NmosSubscription sub)
        {
            return await PostSubscriptionAsync(sub, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Validates and serializes the subscription, then POSTs it to the subscriptions
        /// collection. It returns the created subscription together with a link built from the
        /// Location header. A failure status or an unreadable body yields a null subscription and
        /// an empty link.
        /// </summary>
        public async Task<(HttpStatusCode Status, (NmosSubscription? Subscription, string WebsocketLink)?)> PostSubscriptionAsync(NmosSubscription sub, CancellationToken cancellationToken)
        {
            // All four must be set, or the call throws before any request is sent; a MaxUpdateRate
            // of 0 counts as missing, so a zero rate cannot be requested.
            if (sub.MaxUpdateRate == 0 ||
                sub.ShouldPersist == null ||
                sub.ResourcePath == null ||
                sub.Parameters == null)
            {
                throw new Exception("Missing required paramters in subscription. Required parameters are:\n max_update_rate_ms\n persist\n resource_path\n params");
            }
            // The whole subscription is serialized with default options, so its JSON attribute
            // names become the body's field names.
            var json = JsonSerializer.Serialize(sub);
            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // Execute post
            var response = await httpClient.PostAsync(ApiBaseUrl + "subscriptions", content, cancellationToken).ConfigureAwait(false);
            // Only a success status reads the body; any other status returns the server's code
            // with no subscription and an empty link.
            if (response.IsSuccessStatusCode)
            {
                string wsl = $"http://{nmosServerAddress}:{nmosServerPort}";
                wsl += response.Headers.TryGetValues("Location", out IEnumerable<string>? location) ? location.FirstOrDefault(string.Empty) : string.Empty;
                // The content stream is read synchronously, with the caller's token applied to the
                // read.
                var responseStream = response.Content.ReadAsStream(cancellationToken);
                try
                {
                    var newSub = JsonSerializer.Deserialize<NmosSubscription>(responseStream);
                    return (response.StatusCode, (newSub, wsl));
                }
                catch
                {
                    // A body that is not valid subscription JSON is reported as 500 with no
                    // subscription, even though the server answered with success; the link built
                    // above is discarded.
                    return (HttpStatusCode.InternalServerError, (null, string.Empty));
                }
            }
            else
            {
                return (response.StatusCode, (null, string.Empty));
            }
        }

        /// <summary>
        /// Overload that cannot be cancelled; it delegates with CancellationToken.None.
        /// </summary>
        public async Task<(HttpStatusCode, (T?, NmosPaging))> ExecuteGetAsync<T>(string url)
        {
            return await ExecuteGetAsync<T>(url, CancellationToken.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the server's status together with the body and header paging. T is the whole
        /// expected body shape: a list for collection endpoints, a single object for an id lookup.
        /// </summary>
        public async Task<(HttpStatusCode, (T? dataStream, NmosPaging paging))> ExecuteGetAsync<T>(string url, CancellationToken cancellationToken)
        {
            // Transport failures and cancellation are not caught in this method, so they reach the
            // caller as exceptions.
            var response = await httpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                NmosPaging paging = new();
                // For any other apiName, paging keeps the values of a newly constructed
                // NmosPaging.
                if (this.apiName == "query")
                {
                    // PAGING INFO
                    // Parse 'X-Paging-Limit' header value if available
                    if (response.Headers.TryGetValues("X-Paging-Limit", out IEnumerable<string>? pagingLimit) && pagingLimit.Any())
                    {
                        // int.Parse throws on a non-numeric header, and because this runs outside
                        // the try below, that exception propagates to the caller.
                        paging.Limit = int.Parse(pagingLimit.First());
                    }

                    // Parse 'X-Paging-Since' header value if available
                    if (response.Headers.TryGetValues("X-Paging-Since", out IEnumerable<string>? pagingSince) && pagingSince.Any())
                    {
                        // Since and Until both go through Utils.ParsePagingTimestamp, and only the
                        // first value of each header is used.
                        paging.Since = Utils.ParsePagingTimestamp(pagingSince.First());
                    }

                    // Parse 'X-Paging-Until' header value if available
                    if (response.Headers.TryGetValues("X-Paging-Until", out IEnumerable<string>? pagingUntil) && pagingUntil.Any())
                    {
                        paging.Until = Utils.ParsePagingTimestamp(pagingUntil.First());
                    }
                }

                // Synchronous read of the content stream, with the caller's token applied.
                var responseStream = response.Content.ReadAsStream(cancellationToken);
                try
                {
                    // Default JsonSerializer options apply, so property matching follows the
                    // types' JSON attributes and is case-sensitive.
                    var ret = JsonSerializer.Deserialize<T>(responseStream);
                    return (response.StatusCode, (ret, paging));
                }
                catch
                {
                    // Any deserialization exception, including one from an empty body, becomes 500
                    // with a default body while the header paging read above is kept.
                    return (HttpStatusCode.InternalServerError, (default(T), paging));
                }
            }
            else
            {
                // A non-success status is passed through with a default body and a fresh
                // NmosPaging; paging headers are not read on this path.
                return (response.StatusCode, (default(T), new NmosPaging()));
            }
        }

        #region Query string building
        /// <summary>
        /// Turns a filter object into query parameters. Each public property carrying
        /// JsonPropertyName contributes its JSON name as the key and its current value, passed
        /// through AddIfNotNull. A null filter gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, object> GetParametersFromNmosResource(NmosResource? res)
        {
            var result = new Dictionary<string, object>();
            if (res != null)
            {
                // GetType() returns the runtime type, so properties declared on a derived resource
                // class are included.
                foreach (PropertyInfo p in res.GetType().GetProperties())
                {
                    // Properties without the attribute are skipped, which keeps every key equal to
                    // a wire name.
                    if (Attribute.GetCustomAttribute(p, typeof(JsonPropertyNameAttribute)) is JsonPropertyNameAttribute att)
                    {
                        result.AddIfNotNull(att.Name, p.GetValue(res));
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Renders resourcePath plus a query string, with one rule per value type. Values whose
        /// type matches no case, such as long or double, are dropped without notice. Lists
        /// contribute only their first element, so a filter matches on at most one item of a
        /// list-valued field.
        /// </summary>
        private static string BuildRequestStringFromParams(string resourcePath, Dictionary<string, object>? parameters = null)
        {
            var stringBuilder = new StringBuilder(resourcePath);
            // For null or empty parameters no '?' is added, and the string passes straight to the
            // final ReplaceFirst.
            if (!parameters.IsNullOrEmpty())
            {
                // Every entry below begins with '&', so the string briefly reads "?&..."; the
                // leading '&' is removed at the end.
                _ = stringBuilder.Append('?');
                foreach (var key in parameters.Keys)
                {
                    object? o = parameters[key];
                    switch (parameters[key])
                    {
                        // Scalars become key=value, with their ToString form URL-encoded; e.g.
                        // label "cam 1" becomes label=cam+1.
                        case string or uint or ushort or int:
                            _ = stringBuilder.Append($"&{key}={HttpUtility.UrlEncode(o.ToString())}");
                            break;
                        // Booleans are sent in the lowercase text form returned by ToLowerString.
                        case bool b:
                            _ = stringBuilder.Append($"&{key}={HttpUtility.UrlEncode(b.ToLowerString())}");
                            break;
                        // Only the first element is sent: ["a","b"] under key k gives k=a.
                        case List<string>:
                            if (!((List<string>)o).IsNullOrEmpty())
                            {
                                _ = stringBuilder.AppendIfNotNull((List<string>)o, $"&{key}={HttpUtility.UrlEncode(((List<string>)o)[0])}");
                            }
                            break;
                        // Each entry becomes a dotted key: {"x":"y"} under key k gives k.x=y; only
                        // the value is URL-encoded, not the entry key.
                        case Dictionary<string, string>:
                            foreach (var item in (Dictionary<string, string>)o)
                            {
                                _ = stringBuilder.Append($"&{key}.{item.Key}={HttpUtility.UrlEncode(item.Value)}");
                            }
                            break;
                        // Every entry is written, but only with its first value, and entries
                        // holding an empty list are skipped; e.g. k = {"a":["x","y"], "b":[]}
                        // gives just k.a=x.
                        case Dictionary<string, List<string>>:
                            foreach (var item in (Dictionary<string, List<string>>)o)
                            {
                                if (!item.Value.IsNullOrEmpty())
                                {
                                    _ = stringBuilder.Append($"&{key}.{item.Key}={HttpUtility.UrlEncode(item.Value[0])}");
                                }
                            }
                            break;
                        // Nested API data is flattened into dotted keys: only the first version
                        // and the first endpoint are sent, e.g.
                        // k.versions=v1.3&k.endpoints.host=....
                        case NmosNodeApi:
                            List<NmosNodeApiEndpoint>? endpoints = ((NmosNodeApi)o).Endpoints;

                            if (!((NmosNodeApi)o).Versions.IsNullOrEmpty())
                            {
                                _ = stringBuilder.Append($"&{key}.versions={HttpUtility.UrlEncode(((NmosNodeApi)o).Versions[0])}");
                            }
                            if (!endpoints.IsNullOrEmpty())
                            {
                                var endpoint = endpoints[0];
                                _ = stringBuilder.AppendIfNotNull(endpoint.Host, $"&{key}.endpoints.host={HttpUtility.UrlEncode(endpoint.Host)}");
                                // Port and authorization are encoded through the UrlEncode
                                // extension on their own values rather than through HttpUtility.
                                _ = stringBuilder.AppendIfNotNull(endpoint.Port, $"&{key}.endpoints.port={endpoint.Port?.UrlEncode()}");
                                _ = stringBuilder.AppendIfNotNull(endpoint.Protocol, $"&{key}.endpoints.protocol={HttpUtility.UrlEncode(endpoint.Protocol)}");
                                _ = stringBuilder.AppendIfNotNull(endpoint.RequiresAuth, $"&{key}.endpoints.authorization={endpoint.RequiresAuth?.UrlEncode()}");
                            }
                            break;
                        // First service only, with its href, type and authorization written as
                        // dotted keys.
                        case List<NmosNodeService>:
                            List<NmosNodeService>? services = (List<NmosNodeService>?)o;
                            if (!services.IsNullOrEmpty())
                            {
                                NmosNodeService service = services[0];
                                _ = stringBuilder.AppendIfNotNull(service.Href, $"&{key}.href={HttpUtility.UrlEncode(service.Href)}");
                                _ = stringBuilder.AppendIfNotNull(service.Type, $"&{key}.type={HttpUtility.UrlEncode(service.Type)}");
                                _ = stringBuilder.AppendIfNotNull(service.RequiresAuth, $"&{key}.authorization={HttpUtility.UrlEncode(service.RequiresAuth?.ToLowerString())}");
                            }

                            break;
                        // First clock only; its fields map to the wire names name, ref_type,
                        // traceable, version, gmid and locked.
                        case List<NmosNodeClock>:
                            List<NmosNodeClock>? clocks = (List<NmosNodeClock>?)o;
                            if (!clocks.IsNullOrEmpty())
                            {
                                NmosNodeClock clock = clocks[0];
                                _ = stringBuilder.AppendIfNotNull(!string.IsNullOrEmpty(clock.Name), $"&{key}.name={HttpUtility.UrlEncode(clock.Name)}");
                                _ = stringBuilder.AppendIfNotNull(clock.RefType, $"&{key}.ref_type={HttpUtility.UrlEncode(clock.RefType)}");
                                _ = stringBuilder.AppendIfNotNull(clock.IsTraceable, $"&{key}.traceable={HttpUtility.UrlEncode((clock.IsTraceable?.ToLowerString()))}");
                                _ = stringBuilder.AppendIfNotNull(clock.Version, $"&{key}.version={HttpUtility.UrlEncode(clock.Version)}");
                                _ = stringBuilder.AppendIfNotNull(!string.IsNullOrEmpty(clock.Gmid), $"&{key}.gmid={HttpUtility.UrlEncode(clock.Gmid)}");
                                _ = stringBuilder.AppendIfNotNull(clock.IsLocked, $"&{key}.locked={HttpUtility.UrlEncode(clock.IsLocked?.ToLowerString())}");
                            }

                            break;
                        // First interface only, sent as name, chassis_id and port_id.
                        case List<NmosNodeInterface>:
                            List<NmosNodeInterface>? interfaces = (List<NmosNodeInterface>?)o;
                            if (!interfaces.IsNullOrEmpty())
                            {
                                NmosNodeInterface iface = interfaces[0];
                                _ = stringBuilder.AppendIfNotNull(!string.IsNullOrEmpty(iface.Name), $"&{key}.name={HttpUtility.UrlEncode(iface.Name)}");
                                _ = stringBuilder.AppendIfNotNull(iface.ChassisId, $"&{key}.chassis_id={HttpUtility.UrlEncode(iface.ChassisId)}");
                                _ = stringBuilder.AppendIfNotNull(iface.PortId, $"&{key}.port_id={HttpUtility.UrlEncode(iface.PortId)}");
                            }

                            break;
                        // First control only, sent as href, type and authorization.
                        case List<NmosDeviceControl>:
                            List<NmosDeviceControl>? controls = (List<NmosDeviceControl>?)o;
                            if (!controls.IsNullOrEmpty())
                            {
                                NmosDeviceControl control = controls[0];
                                _ = stringBuilder.AppendIfNotNull(control.Href, $"&{key}.href={HttpUtility.UrlEncode(control.Href)}");
                                _ = stringBuilder.AppendIfNotNull(control.Type, $"&{key}.type={HttpUtility.UrlEncode(control.Type)}");
                                _ = stringBuilder.AppendIfNotNull(control.RequiresAuth, $"&{key}.authorization={HttpUtility.UrlEncode(control.RequiresAuth?.ToLowerString())}");
                            }

                            break;
                        // The Id here is sent as key.sender_id, whereas for NmosSenderSubscription
                        // below it is sent as key.receiver_id.
                        case NmosReceiverSubscription:
                            NmosReceiverSubscription? receiverSubscription = (NmosReceiverSubscription?)o;
                            _ = stringBuilder.AppendIfNotNull(receiverSubscription.Id, $"&{key}.sender_id={HttpUtility.UrlEncode(receiverSubscription.Id)}");
                            _ = stringBuilder.AppendIfNotNull(receiverSubscription.IsActive, $"&{key}.active={HttpUtility.UrlEncode(receiverSubscription.IsActive?.ToLowerString())}");
                            break;
                        case NmosSenderSubscription:
                            NmosSenderSubscription? senderSubscription = (NmosSenderSubscription?)o;
                            _ = stringBuilder.AppendIfNotNull(!string.IsNullOrEmpty(senderSubscription.Id), $"&{key}.receiver_id={HttpUtility.UrlEncode(senderSubscription.Id)}");
                            _ = stringBuilder.AppendIfNotNull(senderSubscription.IsActive, $"&{key}.active={HttpUtility.UrlEncode(senderSubscription.IsActive?.ToLowerString())}");
                            break;
                        // A rate becomes two dotted keys: 25/1 under key k gives
                        // k.numerator=25&k.denominator=1.
                        case NmosRate:
                            NmosRate? rateRes = (NmosRate?)o;
                            _ = stringBuilder.AppendIfNotNull(rateRes.Numerator, $"&{key}.numerator={rateRes.Numerator?.UrlEncode()}");
                            _ = stringBuilder.AppendIfNotNull(rateRes.Denominator, $"&{key}.denominator={rateRes.Denominator.UrlEncode()}");
                            break;
                        // First component only: name, width, height and bit_depth.
                        case List<NmosFlowComponent>:
                            List<NmosFlowComponent>? components = (List<NmosFlowComponent>?)o;
                            if (!components.IsNullOrEmpty())
                            {
                                NmosFlowComponent c = components[0];
                                _ = stringBuilder.AppendIfNotNull(c.Name, $"&{key}.name={HttpUtility.UrlEncode(c.Name)}");
                                _ = stringBuilder.AppendIfNotNull(c.Width, $"&{key}.width={c.Width?.UrlEncode()}");
                                _ = stringBuilder.AppendIfNotNull(c.Height, $"&{key}.height={c.Height?.UrlEncode()}");
                                _ = stringBuilder.AppendIfNotNull(c.BitDepth, $"&{key}.bit_depth={c.BitDepth?.UrlEncode()}");
                            }

                            break;
                        // First channel only: label and symbol.
                        case List<NmosAudioChannel>:
                            List<NmosAudioChannel>? channels = (List<NmosAudioChannel>?)o;
                            if (!channels.IsNullOrEmpty())
                            {
                                NmosAudioChannel c = channels[0];
                                _ = stringBuilder.AppendIfNotNull(!string.IsNullOrEmpty(c.Label), $"&{key}.label={HttpUtility.UrlEncode(c.Label)}");
                                _ = stringBuilder.AppendIfNotNull(c?.Symbol, $"&{key}.symbol={HttpUtility.UrlEncode(c?.Symbol)}");
                            }
                            break;
                    }
                }
            }
            // Traced: path ".../nodes" with {label:"cam 1", id:"n1"} builds
            // ".../nodes?&label=cam+1&id=n1", and removing the first '&' gives
            // ".../nodes?label=cam+1&id=n1".
            return stringBuilder.ToString().ReplaceFirst("&", string.Empty);
        }
        #endregion
    }
}
