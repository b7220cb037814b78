using Discovery.Interfaces;
using Discovery.NmosQueryClient;
using Discovery.Types;
using Microsoft.Extensions.Logging;
using NmosTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Discovery.Nmos
{
    internal class NmosWebSocketService
    {
        private readonly ILogger logger;
        private readonly IHttpClientProvider httpProvider;
        private readonly Action<DeviceUpdatedEventArgs> deviceUpdatedCallback;
        private bool serviceRunning;
        private Dictionary<string, DeviceType> deviceTypesByNodeId = new();

        /// <summary>
        /// Creates an instance of <see cref="NmosWebSocketService"/>
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance for service logging.</param>
        /// <param name="deviceUpdatedCallback">A <see cref="Action"/> that executes callback functionality for device updated events.</param>
        public NmosWebSocketService(ILogger logger, Action<DeviceUpdatedEventArgs> deviceUpdatedCallback, IHttpClientProvider httpProvider)
        {
            this.logger = logger;
            this.deviceUpdatedCallback = deviceUpdatedCallback;
            this.httpProvider = httpProvider;
        }

        /// <summary>
        /// Registers this instance for device updated events and initiates the listening loop.
        /// </summary>
        /// <param name="address">The address to connect to.</param>
        /// <param name="port">The port to connect to.</param>
        /// <returns>A <see cref="Task{TResult}"/> with <see cref="bool"/> as return type.</returns>
        public async Task<bool> StartService(string address, int port)
        {
            serviceRunning = true;

            logger.LogTrace("Starting NMOS subscription web service.");

            var queryProvider = new NmosQueryProvider(address, port, httpProvider.Client, "query", "v1.3");

#if !NET48
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls13;
#endif
            var jsonDeserializationOptions = new JsonSerializerOptions
            {
                Converters = { new Discovery.NmosQueryClient.Converters.NmosResourceConverter() }
            };

            var nodeSubscriptionParams = new NmosSubscription
            {
                MaxUpdateRate = 1000,
                Parameters = new(),
                ShouldPersist = false,
                ResourcePath = "/nodes",
                IsSecure = false,
            };

            var deviceSubscriptionParams = new NmosSubscription
            {
                MaxUpdateRate = 1000,
                Parameters = new(),
                ShouldPersist = false,
                ResourcePath = "/devices",
                IsSecure = false,
            };

            (var nodeResponseStatusCode, var nodeSubscriptionResult) = await queryProvider.PostSubscriptionAsync(nodeSubscriptionParams);

            if (nodeSubscriptionResult?.Item1?.WebSocketHref == null)
            {
                logger.LogWarning("Couldn't retrieve a subscription URL from the query API. Server {address} returned code {ServerCode}", $"{address}:{port}/{"nodes"}", nodeResponseStatusCode);
                return false;
            }

            nodeSubscriptionParams = nodeSubscriptionParams with
            {
                Id = (nodeSubscriptionResult?.Item1?.Id),
                WebSocketHref = (nodeSubscriptionResult?.Item1?.WebSocketHref)
            };

            new Task(() => ListenAsync(nodeSubscriptionParams, queryProvider, jsonDeserializationOptions)).Start();

            return true;
        }

        /// <summary>
        /// Stops the websocket service.
        /// </summary>
        public void StopService()
        {
            serviceRunning = false;

            logger.LogTrace("Stopped NMOS subscription web service.");
        }

        private static DeviceType GetDeviceTypeFromNmosDevice(NmosDevice device)
        {
            var deviceType = DeviceType.Unknown;

            if (device.Tags?.TryGetValue("urn:x-nmos:tag:asset:function/v1.0", out List<string>? values) == true)
            {
                deviceType = values?.FirstOrDefault() switch
                {
                    "Receiver" => DeviceType.Receiver,
                    "Sender" => DeviceType.Transmitter,
                    "Other" => DeviceType.Other,
                    _ => DeviceType.Unknown,
                };
            }
            else if (device.Receivers?.Any() == true)
            {
                deviceType = DeviceType.Receiver;
            }
            else if (device.Senders?.Any() == true)
            {
                deviceType = DeviceType.Transmitter;
            }

            return deviceType;
        }

        /// <summary>
        /// Creates a websocket and initiates the corresponding listen loop.
        /// </summary>
        private async void ListenAsync(NmosSubscription subscriptionUrl, NmosQueryProvider queryProvider, JsonSerializerOptions jsonDeserializationOptions)
        {
            ClientWebSocket webSocket = new();
            try
            {
                await webSocket.ConnectAsync(new Uri(subscriptionUrl.WebSocketHref ?? string.Empty), CancellationToken.None);

                string jsonResult = string.Empty;
                var messageBytes = new List<byte>();

                logger.LogInformation("Nmos WebSocket listening started on: {Address}.", subscriptionUrl.WebSocketHref);

                while (webSocket.CloseStatus is null && serviceRunning)
                {
                    var buffer = new byte[4096];
                    var receiveResult = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);

                    if (receiveResult.MessageType == WebSocketMessageType.Close)
                    {
                        logger.LogInformation("Nmos WebSocket connection closure requested by the server.");
                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Connection closure requested by the server.", CancellationToken.None);
                        serviceRunning = webSocket.CloseStatus is null;
                    }
                    else
                    {
                        try
                        {
                            messageBytes.AddRange(new ArraySegment<byte>(buffer, 0, receiveResult.Count));
                            if (receiveResult.EndOfMessage)
                            {
                                var messageData = messageBytes.ToArray();
                                messageBytes.Clear();
                                jsonResult = Encoding.UTF8.GetString(messageData);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Couldn't get UTF8 encoded JSON string from buffer.");
                        }

                        if (receiveResult.EndOfMessage)
                        {
                            int index = jsonResult.IndexOf('\0');
                            if (index >= 0)
                            {
                                jsonResult = jsonResult.Substring(0, index);
                            }

                            try
                            {
                                var updateResult = JsonSerializer.Deserialize<NmosGrain>(jsonResult, jsonDeserializationOptions);

                                if (updateResult?.Grain?.Data is not null)
                                {
                                    foreach (var gr in updateResult.Grain.Data.ToList())
                                    {
                                        var updateType = gr.Post is null
                                            ? DeviceUpdateType.Removed
                                            : DeviceUpdateType.AddedOrUpdated;

                                        NmosResource? data = gr.Post ?? gr.Pre;

                                        if (data is NmosNode node)
                                        {
                                            if ((node.Tags?.TryGetValue("urn:x-nmos:tag:asset:product/v1.0", out var productTag) == true) && productTag.Contains("Avio 2"))
                                            {
                                                var nodeId = data.Id ?? string.Empty;
                                                var serialNumber = node.Tags?.TryGetValue("urn:x-nmos:tag:asset:instance-id/v1.0", out var serialTags) == true ? serialTags!.First() : nodeId;
                                                var hostname = serialNumber.StartsWith("X") ? "mtxav2-" + serialNumber : "mtxcip-" + serialNumber;
                                                var label = node.Label ?? serialNumber;
                                                var address = new Uri(node.Href ?? string.Empty).Host;

                                                if (!deviceTypesByNodeId.TryGetValue(nodeId, out DeviceType deviceType) || deviceType == DeviceType.Unknown)
                                                {
                                                    await UpdateDeviceTypes(queryProvider);
                                                    deviceTypesByNodeId.TryGetValue(nodeId, out deviceType);
                                                }

                                                var addresses = new Dictionary<string, (bool, DateTimeOffset)>
                                                {
                                                    { address, (true, DateTimeOffset.Now) },
                                                };

                                                deviceUpdatedCallback(new DeviceUpdatedEventArgs(new Device(hostname, addresses, serialNumber, deviceType, label), updateType));
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.LogError(ex, "Error while parsing NMOS grain response.");
                            }

                            jsonResult = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error with NMOS server websocket.");
                StopService();
            }
            finally
            {
                webSocket.Dispose();

                logger.LogInformation("Nmos WebSocket listening stopped for. {Address}", subscriptionUrl.WebSocketHref);
            }
        }

        private async Task UpdateDeviceTypes(NmosQueryProvider queryProvider)
        {
            var newDict = new Dictionary<string, DeviceType>();
            var devices = (await queryProvider.GetDevicesAsync(null, null, null)).Item2.Item1;
            var keyValues = devices?.Select(n => (key: n.NodeId ?? string.Empty, value: GetDeviceTypeFromNmosDevice(n))).ToList() ?? new();

            foreach (var kv in keyValues)
            {
                newDict[kv.key] = kv.value;
            }

            deviceTypesByNodeId = newDict;
        }
    }
}
