using System.Collections.Concurrent;
using FrameworkExt;
using Microsoft.AspNetCore.SignalR;
using SignalR.Connection;
using SignalR.Events;
using DataOperation = SignalR.Events.DataOperation;


namespace SignalRHub {
    /// <summary>
    /// Tracks the connections to the SignalR Hubs and registers the connections to the data updates notifications.
    /// </summary>
    public class SignalRConnectionsTracker : ISignalRConnectionsTracker {
        /// <summary>
        /// The token authentication method for the Web UI.
        /// </summary>
        public const string TokenAuthMethodWebUI = "authentication";

        // The list of internal event sources.
        private readonly List<IInternalDataEventSource> internalEventSources;
        // The list of public event sources.
        private readonly List<IPublicDataEventSource> publicEventSources;
        // The list of hubs connection trackers.
        private readonly List<SingleHubConnectionsTracker> hubClients;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalRConnectionsTracker" /> class.
        /// </summary>
        /// <param name="webUiHubContext">The Web UI hub context.</param>
        /// <param name="vitalSignsHubContext">The vital signs hub context.</param>
        /// <param name="internalSources">The internal sources.</param>
        /// <param name="externalSources">The external sources.</param>
        /// <param name="converter">The converter.</param>
        public SignalRConnectionsTracker(IHubContext<WebUIHub> webUiHubContext,
            IHubContext<VitalSignsHub> vitalSignsHubContext,
            IEnumerable<IInternalDataEventSource> internalSources,
            IEnumerable<IPublicDataEventSource> externalSources,
            SignalRDtoProvider converter) {
            // Sources are copied once here, so sources added to the container later are never
            // subscribed.
            this.internalEventSources = internalSources.ToList();
            this.publicEventSources = externalSources.ToList();
            // Every connection is added to both trackers regardless of which hub it came through,
            // so each tracker holds every connection id.
            this.hubClients = new List<SingleHubConnectionsTracker> {
                new SingleHubConnectionsTracker(webUiHubContext, converter),
                new SingleHubConnectionsTracker(vitalSignsHubContext, converter)
            };
        }


        /// <inheritdoc />
        /// <summary>
        /// Registers the connection to the list of connections to be notified.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="subscriptionKey">The SignalR subscription key.</param>
        public void RegisterSignalRConnection(string connectionId, string subscriptionKey) {
            // Loop through the Connection Trackers of the different hubs.
            foreach (var hubConnectionTracker in this.hubClients) {
                // Add the connection to the ConnectionIds prop of the current hubConnectionTracker variable.
                if (hubConnectionTracker.ConnectionIds.TryAdd(connectionId, default)) {
                    // If the subscription key is Vital signs...
                    if (subscriptionKey == VitalSignsHub.DatastoreMethodVitalSigns) {
                        // Loop through all the Internal Event Sources registered in the controllers and listening to changes in the data.
                        foreach (var internalEventSource in this.internalEventSources) {
                            // Register the connection to the notifications thanks to the controller events.
                            hubConnectionTracker.RegisterSignalRUpdates(connectionId, subscriptionKey, internalEventSource, null);
                        }
                        
                        // Loop through all the Public Event Sources registered hub changes in the data.
                        foreach (var publicEventSource in this.publicEventSources) {
                            // Register the connection to the notifications thanks to the Main Hub events (in this case, Vital Signs Hub events)
                            hubConnectionTracker.RegisterSignalRUpdates(connectionId, subscriptionKey, null,
                                publicEventSource);
                        }
                    }
                    // If the subscription key is the Web UI...
                    if (subscriptionKey == WebUIHub.DatastoreMethodWebUI) {
                        // Loop through all the Public Event Sources registered Web UI hub changes in the data.
                        foreach (var publicEventSource in this.publicEventSources) {
                            // Register the connection to the notifications thanks to the Main Hub events (in this case, Web UI Hub events)
                            hubConnectionTracker.RegisterSignalRUpdates(connectionId, subscriptionKey, null,
                                publicEventSource);
                        }
                    }
                }
            }
        }


        /// <inheritdoc />
        /// <summary>
        /// Unregisters a connection from the list of connections to be notified.
        /// </summary>
        /// <param name="connectionId">The connection id.</param>
        /// <param name="methodName">The name of the SignalR Hub method to trigger.</param>
        public void UnregisterSignalRConnection(string connectionId, string methodName) {
            // Loop through the Connection Trackers of the different hubs.
            foreach (var hubConnectionTracker in this.hubClients) {
                // If the Connection ID is in the ConnectionIds prop of the current hubConnectionTracker instance...
                if (hubConnectionTracker.ConnectionIds.TryRemove(new KeyValuePair<string, short>(connectionId, 0))) {
                    // Loop through all the Public Event Sources registered in the main hub and listening to changes in the data.
                    foreach (var publicEventSource in this.publicEventSources) {
                        // Unregister the connection to the notifications thanks to the MainHub events
                        hubConnectionTracker.UnregisterSignalRUpdates(connectionId, null, publicEventSource);
                    }

                    // Loop through all the Internal Event Sources registered in the controllers and listening to changes in the data...
                    foreach (var internalEventSource in this.internalEventSources) {
                        // Unregister the connection to the notifications thanks to the controller events.
                        hubConnectionTracker.UnregisterSignalRUpdates(connectionId, internalEventSource);
                    }
                }
            }
        }


        /// <summary>
        /// Represents a connection tracker for a single SignalR hub.
        /// </summary>
        private class SingleHubConnectionsTracker {
            // Lock to ensure thread safety when accessing the callbacks dictionary.
            private readonly object callbacksLock = new object();
            
            // Registered callbacks for specific connection and source hash code combinations
            private readonly
                Dictionary<(string ConnectionId, int SourceHasCode), EventHandler<EventArgs<(DataOperation, object)>>>
                callbacks = new();

            // The hub context associated with the connection tracker.
            private readonly IHubContext<Hub> hubContext;

            // The converter used for converting data.
            private readonly SignalRDtoProvider converter;


            /// <summary>
            /// Gets or sets the connection ids tracked by the SignalR connection tracker.
            /// </summary>
            public ConcurrentDictionary<string, short> ConnectionIds { get; set; } = new();


            /// <summary>
            /// Initializes a new instance of the <see cref="SingleHubConnectionsTracker" /> class.
            /// </summary>
            /// <param name="hubContext">The hub context.</param>
            /// <param name="converter">The signalr dto converter.</param>
            public SingleHubConnectionsTracker(
                IHubContext<Hub> hubContext, 
                SignalRDtoProvider converter
            ) {
                // The hub context is shared by every callback this tracker creates; sends go
                // through it, not through a hub instance.
                this.hubContext = hubContext;
                this.converter = converter;
            }


            /// <summary>
            /// Gets the type of the hub.
            /// </summary>
            public Type GetHubType() {
                // Returns the runtime type of the context object, not the hub class itself.
                return this.hubContext.GetType();
            }


            /// <summary>
            /// Registers a connection ID to receive SignalR updates from either an internal source or an external source.
            /// </summary>
            /// <param name="connectionId">The connection ID.</param>
            /// <param name="methodName">The name of the SignalR method to invoke.</param>
            /// <param name="internalEventSource">The object sending events to be notified about.</param>
            /// <param name="publicEventSource">The (prettier) Dictionary id of the object sending events to be notified about.</param>
            public void RegisterSignalRUpdates(string connectionId, 
                string methodName, 
                IInternalDataEventSource? internalEventSource = null,
                IPublicDataEventSource? publicEventSource = null
            ) {
                // Obtener el hash correspondiente para el evento interno o público actual.
                int? eventHash = internalEventSource?.GetHashCode() == default
                                     ? publicEventSource?.GetHashCode()
                                     : internalEventSource?.GetHashCode();

                // Chequear si el evento interno o público sigue existiendo.
                if (eventHash != null) {
                    // The lock keeps TryAdd and the event subscription together, so two
                    // registrations for the same connection and source cannot both subscribe a
                    // handler.
                    lock (this.callbacksLock) {
                        // Add the callback to the dictionary of events, so it can be removed later.
                        if (this.callbacks.TryAdd((connectionId, eventHash.Value),
                                async (sender, args) => {
                                    try {
                                        // Convert the data change into the DTO sent to the client.
                                        var updateDto = this.converter.GetDatastoreUpdateDTO(args);
                                        // A null DTO means the converter has nothing to send for this
                                        // change, and the client is skipped.
                                        if (updateDto != null) {
                                            // The handler is async void from the event's point of
                                            // view: the source never waits for the send, and an
                                            // exception thrown here is not returned to the raiser.
                                            await this.hubContext.Clients.Client(connectionId).SendAsync(methodName, updateDto);
                                        }
                                    }
                                    catch (Exception) {
                                        // A failed conversion or send drops this update for this
                                        // client only; later updates are still sent.
                                    }
                                })) {
                            // Subscribe to the sources of data modified...
                            if (internalEventSource != null) {
                                // Internal sources are chosen first; when both sources are passed,
                                // only the internal one is subscribed, although the key may come
                                // from either.
                                internalEventSource.InternalDataChanged +=
                                    this.callbacks[(connectionId, eventHash.Value)];
                            }
                            else if (publicEventSource != null) {
                                // The stored delegate is used so the same instance can later be
                                // removed with -=, which needs an equal delegate.
                                publicEventSource.PublicDataChanged +=
                                    this.callbacks[(connectionId, eventHash.Value)];
                            }
                        }
                    }
                }
            }


            /// <summary>
            /// Unregisters a connection ID from the SignalR updates of either an internal source or an external source.
            /// </summary>
            /// <param name="connectionId">The connection ID.</param>
            /// <param name="internalEventSource"></param>
            /// <param name="publicEventSource"></param>
            public void UnregisterSignalRUpdates(
                string connectionId, 
                IInternalDataEventSource? internalEventSource = null,
                IPublicDataEventSource? publicEventSource = null
            ) {
                // Obtener el hash correspondiente para el evento interno o público actual.
                int? eventHash = internalEventSource?.GetHashCode() == default
                                     ? publicEventSource?.GetHashCode()
                                     : internalEventSource?.GetHashCode();

                // Chequear si el evento interno o público sigue existiendo.
                if (eventHash != null) {
                    (string ConnectionId, int SourceHasCode) key = (connectionId, eventHash.Value);

                    // Removing the key and unsubscribing inside one lock stops a concurrent
                    // register from adding a new handler between the two steps.
                    lock (this.callbacksLock) {
                        // An absent key means nothing was subscribed for this pair, so the call
                        // does nothing; this makes repeated unregisters harmless.
                        if (this.callbacks.Remove(key,
                                out EventHandler<EventArgs<(DataOperation, object)>>? callback)) {
                            // Unsubscribe the callback from the source of data modified...
                            if (internalEventSource != null) {
                                // Delegate removal matches the exact instance stored at register
                                // time; a newly built lambda would not be removed.
                                internalEventSource.InternalDataChanged -= callback;
                            }
                            else if (publicEventSource != null) {
                                // Keys use the source's hash code, so two distinct sources with
                                // equal hash codes share one entry and only the first is
                                // subscribed for a connection.
                                publicEventSource.PublicDataChanged -= callback;
                            }
                        }
                    }
                }
            }
        }
    }


}
