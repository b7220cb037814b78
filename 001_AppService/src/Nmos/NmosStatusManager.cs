/*
 * Tracks the NMOS node status and the registry-connection status, and keeps the R5 side and the
 * query discovery client in step with settings. Change events from the settings, network and
 * status sources become typed entries on a DeviceQueue, and ProcessConsumption dispatches each one
 * by type, blocking on any async work. A discovery-settings entry restarts or stops automatic
 * registry discovery and then queues a connected-server entry. That entry picks a registry, pushes
 * its registration endpoint to R5 and stores the result. Node entries rebuild the node status from
 * device identity, node settings and the last registration state reported by R5, and every update
 * replaces the shared status record and signals observers.
 */
using AppService.DeviceData;
using AppService.Managers;
using AppService.Network;
using AppService.NetworkDiscoverySettings;
using ConvertIP;
using ConvertIP.Types;
using Discovery.Interfaces;
using Discovery.Nmos;
using Discovery.NmosRegister;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Network;
using InternalTypes.Nmos;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NmosApiVersion = InternalTypes.Nmos.NmosApiVersion;
using ConvertIpApiVersion = ConvertIP.Types.NmosApiVersion;

namespace AppService.Nmos
{
    /// <summary>
    /// Manager describing the NMOS Status. (node and registry)
    /// </summary>
    public class NmosStatusManager : ManagerBase<NmosStatusData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, INmosStatusManager
    {
        /// <summary>
        /// Logger created for this class in the constructor; the node-status builder writes through
        /// the base class's Logger property instead.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Gives access to R5: the registration endpoint is written through it, and node label,
        /// description, interface and port are read through it when the device identity is empty.
        /// </summary>
        private readonly IConvertIP convertIP;
        /// <summary>
        /// Runs automatic registry discovery, resolves manual addresses and holds the current list
        /// of discovered servers.
        /// </summary>
        private readonly INmosRegistryServerProvider nmosRegistryProvider;
        /// <summary>
        /// Query-side discovery client; it receives the selected registry's query endpoint, or
        /// null, after every connected-server evaluation.
        /// </summary>
        private readonly IDeviceDiscoveryClient nmosDiscoveryClient;
        private readonly INmosSettingsManager nmosSettingsManager;
        private readonly IDeviceSettingsManager deviceSettingsManager;
        private readonly INetworkSettingsManager networkSettings;
        private readonly INetworkControlInterfaceManager networkControlInterface;
        private readonly IR5StatusProvider statusProvider;
        private readonly INetworkStatusManager networkStatus;
        private readonly INetworkDiscoverySettingsManager networkDiscovery;
        /// <summary>
        /// Last registration state reported by the R5 status provider. It is set only when an
        /// UpdateNodeRegistrationStatusEntry is consumed, and it is copied into every node status
        /// that is built.
        /// </summary>
        private bool isRegistered;

        /// <summary>
        /// Constructor for the <see cref="NmosStatusManager"/> with all dependencies injected
        /// </summary>
        public NmosStatusManager(ILoggerFactory loggerFactory,
                                 IConvertIP convertIP,
                                 INmosRegistryServerProvider nmosRegistryProvider,
                                 IEnumerable<IDeviceDiscoveryClient> discoveryClients,
                                 INmosSettingsManager nmosSettingsManager,
                                 IDeviceSettingsManager deviceSettingsManager,
                                 INetworkControlInterfaceManager networkControlInterface,
                                 IR5StatusProvider r5statusProvider,
                                 INetworkSettingsManager networkSettings,
                                 INetworkStatusManager networkStatus,
                                 INetworkDiscoverySettingsManager networkDiscovery)
            : base(new DeviceQueue(loggerFactory), loggerFactory)
        {
            // Stores each injected dependency so that the event handlers and queue processing can
            // use it later.
            this.logger = loggerFactory.CreateLogger<NmosStatusManager>();
            this.convertIP = convertIP;
            this.nmosRegistryProvider = nmosRegistryProvider;
            this.nmosSettingsManager = nmosSettingsManager;
            this.deviceSettingsManager = deviceSettingsManager;
            this.networkControlInterface = networkControlInterface;
            this.networkSettings = networkSettings;
            this.statusProvider = r5statusProvider;
            this.networkStatus = networkStatus;
            this.networkDiscovery = networkDiscovery;
            // Uses the first NmosRegistryDiscoveryClient among the injected clients and ignores
            // the rest; First throws InvalidOperationException when there is none, so construction
            // fails in that case.
            this.nmosDiscoveryClient = discoveryClients.OfType<NmosRegistryDiscoveryClient>().First();
        }
        #region Properties

        /// <inheritdoc/>
        public NmosNodeStatus NmosNodeStatus
            => this.BaseObject.NodeStatus;

        /// <inheritdoc/>
        public NmosRegistryServiceStatus ConnectedNmosRegistryRegistrationStatus
            => this.BaseObject.ConnectedRegistryStatus.Registration;

        /// <inheritdoc/>
        public NmosRegistryServiceStatus ConnectedNmosRegistryQueryStatus
            => this.BaseObject.ConnectedRegistryStatus.Query;

        /// <inheritdoc/>
        public List<NmosRegistryServerInformation> AvailableRegistryServers
            => this.nmosRegistryProvider.ServerList;

        /// <inheritdoc/>
        protected override string ManagerTag
            => "[Status/Nmos]";
        #endregion

        #region ManagerOverrides

        /// <inheritdoc/>
        public override Task<OperationOutcome> InitializeManagerAsync()
        {
            // Stays Failure when the manager is already initialized, so a second call returns
            // Failure without subscribing again.
            OperationOutcome returnValue = OperationOutcome.Failure;

            if (!this.InitDone)
            {
                // Node status is built directly here, outside the queue, so observers get a node
                // status before any event has been handled.
                returnValue = this.UpdateNmosNodeInformationStatus();

                // The NMOS settings manager drives two handlers: one filters for registry settings
                // and one filters for node settings.
                this.nmosSettingsManager.InternalDataChanged += this.NmosRegistrySettingsChangedHandler;
                this.nmosSettingsManager.InternalDataChanged += this.NmosNodeStatusChangedHandler;
                // Device identity changes reach the node-status handler, which rebuilds the name
                // and description.
                this.deviceSettingsManager.InternalDataChanged += this.NmosNodeStatusChangedHandler;
                // R5 registration-state changes are queued as registration-status entries, and
                // these update isRegistered.
                this.statusProvider.NmosResourceRegisteredStateChanged += this.UpdateNmosRegisteredStatus;
                // A change in the discovered server list triggers re-selection of the connected
                // server.
                this.nmosRegistryProvider.NmosServerStateChanged += this.UpdateNmosRegisteredServerList;
                // All four network sources share one handler; any change restarts discovery with
                // fresh interfaces and search domains.
                this.networkControlInterface.InternalDataChanged += this.NetworkStateChangedHandler;
                this.networkSettings.InternalDataChanged += this.NetworkStateChangedHandler;
                this.networkStatus.InternalDataChanged += this.NetworkStateChangedHandler;
                this.networkDiscovery.InternalDataChanged += this.NetworkStateChangedHandler;
                this.FireFirstEventToInitializeObserver();
                // Starts the first discovery cycle; once processed, it queues the first
                // connected-server evaluation.
                this.EnqueueItem(new UpdateDiscoverySettingsEntry(), DeviceEventsPriority.DeviceChange);

                // Set last, after every subscription is in place.
                this.InitDone = true;
            }

            return Task.FromResult(returnValue);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        internal async Task<OperationOutcome> UpdateNmosDiscoverySettings()
        {
            // All three values are read once at the start, so the whole discovery restart uses one
            // consistent snapshot of the settings.
            NmosRegistryServerSettings nmosSettings = this.nmosSettingsManager.RegistrySettings;
            NmosNodeSettings nodeSettings = this.nmosSettingsManager.NodeSettings;
            bool isNmosEnabled = this.nmosSettingsManager.IsEnabled;

            if (isNmosEnabled)
            {
                // Automatic discovery modes are flag tests, so DnsSd|Mdns enables both. A pure
                // Manual setting still restarts discovery, with both modes false.
                bool isRegDiscoSupported = nmosSettings.DiscoveryMethod.HasFlag(NmosRegistryDiscoveryMethod.DnsSd);
                bool isSearchDomSupported = nmosSettings.DiscoveryMethod.HasFlag(NmosRegistryDiscoveryMethod.Mdns);
                // Collects the DNS search domains from every network interface into one list;
                // interfaces without nameserver search data add nothing.
                var defaultSearchDomains = this.networkSettings.AllNetworkInterfaceSettings.SelectMany(x => x.Value.Nameservers?.Search ?? new List<string>()).ToList();
                // A connector override in the node settings takes precedence over the current
                // control interface.
                var interfaceIds = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(nodeSettings.ConnectorOverride ?? this.networkControlInterface.ControlInterface);
                // Only interface ids that are not R5 interfaces are passed to the discovery
                // restart.
                var interfaceIdList = interfaceIds.Where(NetworkConnectorUtils.IsNotR5InterfaceId).ToList();

                await this.nmosRegistryProvider.RestartAutomaticDiscoveryAsync(isRegDiscoSupported, isSearchDomSupported, interfaceIdList, defaultSearchDomains);
            }
            else
            {
                // With NMOS disabled, automatic discovery is stopped; the queued connected-server
                // entry then clears the R5 registry settings.
                await this.nmosRegistryProvider.StopAutomaticDiscoverAsync();
            }

            // This will be processed after all discovery requests are completed.
            this.EnqueueItem(new UpdateConnectedServerEntry(), DeviceEventsPriority.UpdateConnectedServer);

            // Always Success; failures inside the provider calls are not turned into an outcome
            // here.
            return OperationOutcome.Success;
        }

        /// <inheritdoc/>
        internal async Task<OperationOutcome> UpdateCurrentlyConnectedServer()
        {
            // Starts from an empty status. If no branch fills it, both endpoints stay null and the
            // retry path runs.
            NmosRegistryServerSettings nmosSettings = this.nmosSettingsManager.RegistrySettings;
            bool isNmosEnabled = this.nmosSettingsManager.IsEnabled;
            // Stays Success in three cases: the status is unchanged, only a query endpoint was
            // found, or R5 accepted the new registration.
            OperationOutcome returnCode = OperationOutcome.Success;
            NmosRegistryServerStatus status = new();

            // Management of the manual setting selection
            if (nmosSettings.DiscoveryMethod != NmosRegistryDiscoveryMethod.Unknown)
            {
                // Discovery method is known from here on. With NMOS enabled, a status is resolved,
                // and otherwise R5 is cleared.
                if (isNmosEnabled)
                {
                    // Manual configuration is matched by equality, while the automatic methods are
                    // matched by flag. A value combining manual with another flag is handled by
                    // the automatic branch if it carries a DnsSd or Mdns flag.
                    if (nmosSettings.DiscoveryMethod == NmosRegistryDiscoveryMethod.Manual)
                    {
                        // Manual selection management
                        this.logger.LogTrace("{ManagerTag} Trying to contact NMOS server at address: {ServerAddress}...", this.ManagerTag, nmosSettings.ManualAddress);
                        // Manual resolution probes the configured address, and the result may hold
                        // neither endpoint if it is unreachable.
                        NmosRegistryServerInformation registryInfo = await this.nmosRegistryProvider.TryGetManualServerAddress(nmosSettings);
                        // Takes the status for the newest version the server reports. The
                        // configured ApiVersion is then stamped onto each endpoint that exists.
                        status = registryInfo.GetStatusFromLatestVersion();

                        // Status must also be updated with provided version
                        if (status.Query != null)
                        {
                            // Records are copied with 'with' rather than mutated, so the stored
                            // ConnectedRegistryStatus is not touched until the final assignment.
                            status = status with { Query = status.Query with { ApiVersion = nmosSettings.ApiVersion } };
                        }
                        if (status.Registration != null)
                        {
                            status = status with { Registration = status.Registration with { ApiVersion = nmosSettings.ApiVersion } };
                        }
                    }
                    else if (nmosSettings.DiscoveryMethod.HasFlag(NmosRegistryDiscoveryMethod.DnsSd) ||
                             nmosSettings.DiscoveryMethod.HasFlag(NmosRegistryDiscoveryMethod.Mdns))
                    {
                        // Automatic selection
                        var serverList = this.nmosRegistryProvider.ServerList;
                        // An empty server list leaves status empty, which falls into the retry
                        // path below.
                        if (serverList.Any())
                        {
                            // Picks the first server whose query or registration side lists the
                            // configured version. Example: the configured version is v1_3, A
                            // supports only v1_2, and B's query side supports v1_3, so B is
                            // chosen.
                            var selection = serverList.FirstOrDefault(x => (x.Query?.SupportedVersions.Contains(nmosSettings.ApiVersion) ?? false) || (x.Registration?.SupportedVersions.Contains(nmosSettings.ApiVersion) ?? false));

                            if (selection != null)
                            {
                                // Status is built for the configured version, not the newest one,
                                // so the endpoint pushed to R5 matches the requested API version.
                                status = selection.GetStatusFromVersion(nmosSettings.ApiVersion);
                            }
                            else
                            {
                                this.logger.LogWarning("{ManagerTag} No registry server supporting API version {RequestedNmosVersion} available.", this.ManagerTag, nmosSettings.ApiVersion);
                            }
                        }
                        else
                        {
                            this.logger.LogWarning("{ManagerTag} No registry server available.", this.ManagerTag);
                        }
                    }

                    // Updating internal status and forwarding to R5
                    if (status.Registration == null && status.Query == null)
                    {
                        // No endpoint was found, so the evaluation re-queues itself at retry
                        // priority. This repeats until a registry is found or the settings change
                        // what is resolved.
                        this.EnqueueItem(new UpdateConnectedServerEntry(), DeviceEventsPriority.UpdateConnectedServerRetry);
                        this.logger.LogTrace("{ManagerTag} Failed to establish connection with an NMOS registration API. Retrying...", this.ManagerTag);
                        returnCode = OperationOutcome.NmosRegistrationApiConnectionFailed;
                    }
                    else if (status.Registration != null && status != BaseObject.ConnectedRegistryStatus)
                    {
                        // Pushed only when a registration endpoint exists and differs from the
                        // stored status, so an unchanged selection does not rewrite R5. The
                        // selection type is always Manual because the address has already been
                        // resolved here.
                        var success = convertIP.SetNmosRegistryServerSettings(GetConvertIpEnum(NmosRegistryDiscoveryMethod.Manual), GetConvertIpEnum(status.Registration.ApiVersion), status.Registration.AuthenticationRequired, status.Registration.Address, status.Registration.Port);

                        // R5 reported whether it accepted the settings; a rejection becomes
                        // NmosInvalidSelectedRegistrationService. The status is still stored
                        // below.
                        if (success)
                        {
                            this.logger.LogTrace("{ManagerTag} Successfully established connection with NMOS registration API at {Address}:{Port}", this.ManagerTag, status.Registration.Address, status.Registration.Port);
                            returnCode = OperationOutcome.Success;
                        }
                        else
                        {
                            this.logger.LogError("{ManagerTag} Couldn't set Nmos registry server address: {Address}:{Port} on R5.", this.ManagerTag, status.Registration.Address, status.Registration.Port);
                            returnCode = OperationOutcome.NmosInvalidSelectedRegistrationService;
                        }
                    }
                }
                else
                {
                    // Clears the R5 registry selection with an unknown version, a zero address and
                    // port 0. The call's success result is not checked.
                    this.convertIP.SetNmosRegistryServerSettings(GetConvertIpEnum(NmosRegistryDiscoveryMethod.Manual), GetConvertIpEnum(NmosApiVersion.UNKNOWN), false, "0.0.0.0", 0);
                    this.logger.LogWarning("{ManagerTag} NMOS is not enabled.", this.ManagerTag);
                    returnCode = OperationOutcome.NmosNotEnabled;
                }
            }
            else
            {
                // Unknown discovery method: nothing is pushed to R5, and the empty status below
                // clears the query client and the stored connection.
                this.logger.LogWarning("{ManagerTag} Unknown discovery method.", this.ManagerTag);
                returnCode = OperationOutcome.NmosInvalidSelectedRegistrationService;
            }

            // Update query service connection.
            this.nmosDiscoveryClient.UpdateSettings(status.Query);

            // Updates the internal status.
            this.BaseObject = this.BaseObject with { ConnectedRegistryStatus = status };

            // Signal change
            base.SignalInternalDataChanged(this, DataOperation.Update, status);

            // Reached after the query client, BaseObject and observers have been updated on every
            // path, including the failure and retry paths.
            return returnCode;
        }

        /// <inheritdoc/>
        protected override NmosStatusData InitBaseObject()
            => new();

        /// <inheritdoc/>
        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
        {
            // Each branch runs its update synchronously, logs the outcome and completes the
            // entry's TaskCompletionSource, so any caller awaiting the enqueued task receives the
            // same outcome.
            if (entry?.Value is UpdateDiscoverySettingsEntry discoverySettingsUpdate)
            {
                // Blocks the consumer on the async discovery restart, so the connected-server
                // entry it queues cannot run until this call returns.
                var result = this.UpdateNmosDiscoverySettings().GetAwaiter().GetResult();

                if (result == OperationOutcome.Success)
                {
                    this.logger.LogTrace("{ManagerTag} Successfully updated the NMOS discovery settings.", this.ManagerTag);
                }
                else
                {
                    this.logger.LogError("{ManagerTag} Failed to update the NMOS discovery settings. Error: {Error}.", this.ManagerTag, result);
                }

                // Completed after logging, with the outcome of the discovery update.
                discoverySettingsUpdate.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is UpdateConnectedServerEntry connectedServerUpdate)
            {
                // Blocks on the connected-server evaluation; a retry entry queued inside it is
                // handled in a later consumption.
                var result = this.UpdateCurrentlyConnectedServer().GetAwaiter().GetResult();

                if (result == OperationOutcome.Success)
                {
                    this.logger.LogTrace("{ManagerTag} Successfully contacted an NMOS registry server.", this.ManagerTag);
                }
                else
                {
                    this.logger.LogError("{ManagerTag} Failed to contact an NMOS registry server. Error: {Error}.", this.ManagerTag, result);
                }

                connectedServerUpdate.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is UpdateNmosNodeInformationEntry update)
            {
                // Rebuilds the node status from the current identity and settings without changing
                // the registration flag.
                var result = this.UpdateNmosNodeInformationStatus();

                if (result == OperationOutcome.Success)
                {
                    this.logger.LogTrace("{ManagerTag} Successfully updated Nmos node status.", this.ManagerTag);
                }
                else
                {
                    this.logger.LogError("{ManagerTag} Nmos node status update failed. Error: {Error}.", this.ManagerTag, result);
                }

                update.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is UpdateNodeRegistrationStatusEntry registrationStatus)
            {
                // Registration flag is stored first so that the rebuilt node status carries the
                // new value.
                this.isRegistered = registrationStatus.IsRegistered;
                var result = this.UpdateNmosNodeInformationStatus();

                if (result == OperationOutcome.Success)
                {
                    this.logger.LogTrace("{ManagerTag} Successfully updated Nmos node registration status.", this.ManagerTag);
                }
                else
                {
                    this.logger.LogError("{ManagerTag} Nmos node registration status update failed. Error: {Error}.", this.ManagerTag, result);
                }

                registrationStatus.TaskCompletionSource.SetResult(result);
            }
            else
            {
                // Entry types without a branch, or a null entry, are only logged.
                this.logger.LogError("{ManagerTag} Unknown action request {QueueEntryType} - no processing done !", this.ManagerTag, entry?.Value?.GetType().Name ?? "null");
            }
        }

        /// <summary>
        /// Within this class it is called only with Manual, so R5 always receives the Manual
        /// selection type.
        /// </summary>
        private static NmosRegistryServerSelectionType GetConvertIpEnum(NmosRegistryDiscoveryMethod method)
        {
            // DnsSd combined with Mdns maps to DnsMdns. Any other combination, including
            // one with the manual flag, maps to Disabled.
            return method switch
            {
                NmosRegistryDiscoveryMethod.Manual => NmosRegistryServerSelectionType.Manual,
                NmosRegistryDiscoveryMethod.DnsSd | NmosRegistryDiscoveryMethod.Mdns => NmosRegistryServerSelectionType.DnsMdns,
                NmosRegistryDiscoveryMethod.DnsSd => NmosRegistryServerSelectionType.Dns,
                NmosRegistryDiscoveryMethod.Mdns => NmosRegistryServerSelectionType.Mdns,
                NmosRegistryDiscoveryMethod.Unknown => NmosRegistryServerSelectionType.Disabled,
                _ => NmosRegistryServerSelectionType.Disabled,
            };
        }

        /// <summary>
        /// Maps the internal API version enum to the ConvertIP one; unlisted values fall back to
        /// the target enum's default value.
        /// </summary>
        private static ConvertIpApiVersion GetConvertIpEnum(NmosApiVersion version)
        {
            return version switch
            {
                NmosApiVersion.v1_3 => ConvertIpApiVersion.V1_3,
                NmosApiVersion.v1_2 => ConvertIpApiVersion.V1_2,
                NmosApiVersion.V1_1 => ConvertIpApiVersion.V1_1,
                NmosApiVersion.UNKNOWN => ConvertIpApiVersion.None,
                _ => default,
            };
        }

        #endregion

        #region event

        private void UpdateNmosRegisteredStatus(object? sender, R5StatusChangedEventArgs<bool> args)
        {
            // The returned task is not awaited, so the status provider's event is not blocked by
            // queue processing.
            this.EnqueueItem(new UpdateNodeRegistrationStatusEntry { IsRegistered = args.Status }, DeviceEventsPriority.NodeStatusChange).ConfigureAwait(false);
        }

        /// <summary>
        /// Always returns Success; a missing device identity is logged as a warning, not reported
        /// as an error.
        /// </summary>
        private OperationOutcome UpdateNmosNodeInformationStatus()
        {
            OperationOutcome returnCode = OperationOutcome.Success;
            // Starts from the stored registration flag, with every other field defaulted.
            NmosNodeStatus nmosStatus = new() { IsRegistered = this.isRegistered };
            // Identity is read once; both empty checks below use this same snapshot.
            DeviceIdentity deviceIdentity = deviceSettingsManager.DeviceIdentity;

            // Name and description comes from device settings.
            if (deviceIdentity != DeviceIdentity.Empty)
            {
                // Label and description are used for both the node and the device fields.
                nmosStatus = nmosStatus with
                {
                    NodeName = deviceIdentity.Label,
                    DeviceName = deviceIdentity.Label,
                    NodeDescription = deviceIdentity.Description,
                    DeviceDescription = deviceIdentity.Description
                };
            }
            else
            {
                this.Logger.LogWarning("{ManagerTag} Device identity was not initialized.", this.ManagerTag);
            }

            // Port comes from nmos settings and network configuration.
            var nmosSettings = nmosSettingsManager.NodeSettings;
            // Connector and port come from local settings here, but the R5 fallback below
            // overrides them.
            nmosStatus = nmosStatus with
            {
                NetworkConnectorId = networkControlInterface.ControlInterface,
                PortNumber = nmosSettings.Port,
            };

            // Use R5 labels if device identity is empty.
            if (deviceIdentity == DeviceIdentity.Empty)
            {
                // When the identity is empty, the whole status is rebuilt from R5 node settings;
                // any locally set connector and port are discarded.
                var nmosSettingsR5 = convertIP.GetNmosNodeSettings();
                
                // A null R5 result gives fixed placeholder texts, an empty interface name and port
                // -1, so observers still receive a complete status.
                var nodeName = nmosSettingsR5?.Label ?? "NMOS label unavailable";
                var nodeDescription = nmosSettingsR5?.Description ?? "NMOS description unavailable";
                var r5InterfaceName = nmosSettingsR5?.InterfaceName ?? string.Empty;
                var r5PortNumber = nmosSettingsR5?.Port ?? -1;

                // Update status.
                nmosStatus = new()
                {
                    IsRegistered = this.isRegistered,
                    DeviceName = nodeName,
                    NodeName = nodeName,
                    DeviceDescription = nodeDescription,
                    NodeDescription = nodeDescription,
                    NetworkConnectorId = NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector(r5InterfaceName),
                    PortNumber = r5PortNumber,
                };
            }

            // Update internal data, update all observers and log change.
            this.BaseObject = this.BaseObject with { NodeStatus = nmosStatus };

            // Observers receive the node status itself as the event payload, which distinguishes
            // it from registry-status updates.
            this.SignalInternalDataChanged(this, DataOperation.Update, nmosStatus);

            return returnCode;
        }


        /// <summary>
        /// Reacts only when the payload is NmosSettingsData; node-settings payloads from the same
        /// manager go to the node handler.
        /// </summary>
        private void NmosRegistrySettingsChangedHandler(object? sender, EventArgs<(DataOperation operation, object? eventData)> args)
        {
            // Pattern test on the payload type; other payloads from this manager are ignored here.
            if (args.Value.eventData is NmosSettingsData)
            {
                // Queues a full discovery restart at DeviceChange priority.
                this.EnqueueItem(new UpdateDiscoverySettingsEntry(), DeviceEventsPriority.DeviceChange).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// No payload filtering: every network-related change restarts discovery, because
        /// interfaces and search domains may have changed.
        /// </summary>
        private void NetworkStateChangedHandler(object? sender, EventArgs<(DataOperation operation, object? eventData)> args)
        {
            // Queued at NetworkStateChanged priority, separate from settings-driven restarts.
            this.EnqueueItem(new UpdateDiscoverySettingsEntry(), DeviceEventsPriority.NetworkStateChanged).ConfigureAwait(false);
        }

        /// <summary>
        /// Node settings or device identity payloads rebuild the node status; anything else is
        /// ignored.
        /// </summary>
        private void NmosNodeStatusChangedHandler(object? sender, EventArgs<(DataOperation operation, object? eventData)> args)
        {
            // Both payload types are accepted because they come from different managers that share
            // this handler.
            if (args.Value.eventData is NmosNodeSettings || args.Value.eventData is DeviceIdentity)
            {
                // Queued rather than run inline, so the rebuild uses the queue's consumer like
                // every other update.
                this.EnqueueItem(new UpdateNmosNodeInformationEntry(), DeviceEventsPriority.DeviceChange).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A new server list may change which registry matches the configured version, so the
        /// selection is re-evaluated.
        /// </summary>
        private void UpdateNmosRegisteredServerList(object? sender, List<NmosRegistryServerInformation> args)
        {
            // Re-evaluation is queued at DeviceChange priority, while the list signal below goes
            // out immediately.
            this.EnqueueItem(new UpdateConnectedServerEntry(), DeviceEventsPriority.DeviceChange).ConfigureAwait(false);

            // Observers get the raw server list as the payload right away, before the queued
            // re-evaluation runs.
            base.SignalInternalDataChanged(this, DataOperation.Update, args);
        }

        #endregion event

        #region entries

        /// <summary>
        /// Entry for updating nmos node information
        /// </summary>
        protected class UpdateNmosNodeInformationEntry : ManagerEntry<OperationOutcome>
        {
        }

        /// <summary>
        /// Entry for updating registry server list
        /// </summary>
        protected class UpdateRegistryServerListEntry : ManagerEntry<OperationOutcome>
        {
        }

        /// <summary>
        /// Entry for updating connected server
        /// </summary>
        protected class UpdateConnectedServerEntry : ManagerEntry<OperationOutcome>
        {
        }

        /// <summary>
        /// Entry for updating node registration status
        /// </summary>
        protected class UpdateNodeRegistrationStatusEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Required at creation; the consumer copies it into isRegistered before rebuilding the
            /// node status.
            /// </summary>
            public required bool IsRegistered { get; init; }
        }

        /// <summary>
        /// Entry for updating discovery settings
        /// </summary>
        protected class UpdateDiscoverySettingsEntry : ManagerEntry<OperationOutcome>
        {
        }
        #endregion entries
    }
}
