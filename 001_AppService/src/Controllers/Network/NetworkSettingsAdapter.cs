/*
 * Keeps a locked cache of the public network settings, built from an internal settings manager and
 * a control-interface manager, and passes settings writes back to those managers. The constructor
 * subscribes one handler to both managers' InternalDataChanged events and then fills the cache
 * from their current values. The handler picks a branch from the runtime type of each payload. A
 * string sets the hostname, control-interface data sets the control connector, and an IGMP value
 * sets the IGMP mode. Interface configurations update a per-interface dictionary keyed by public
 * name. Each accepted change raises PublicDataChanged. The setter methods do not touch the cache;
 * it changes only when a manager reports back through its event.
 */
using System.Diagnostics.CodeAnalysis;
using AppService.Controllers.Network.Extensions;
using AppService.Controllers.PublicDataAdapters.Network;
using AppService.Network;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using DataOperation = SignalR.Events.DataOperation;
using IgmpControl = AppService.Controllers.IgmpControl;

namespace AppService.Controllers.Network
{
    /// <inheritdoc cref="INetworkSettingsAdapter"/>
    public class NetworkSettingsAdapter : INetworkSettingsAdapter, IPublicDataEventSource
    {
        /// <summary>
        /// Guards both networkInterfaceSettings and the publicNetworkSettings reference; the public
        /// readers take it before reading either one.
        /// </summary>
        private readonly object adapterLock = new();
        private readonly ILogger<NetworkSettingsAdapter> logger;
        private readonly INetworkSettingsManager networkSettingsManager;
        private readonly INetworkControlInterfaceManager controlInterfaceManager;
        private readonly IMapper mapper;
        /// <summary>
        /// Keyed by the public interface name from PublicInterfaceNameUtils.ToPublic, so the
        /// internal "lan1" is stored under "SFP1 Media".
        /// </summary>
        private readonly Dictionary<string, NetworkInterfaceSettings> networkInterfaceSettings = new();
        /// <summary>
        /// Replaced by a new object on every change instead of being mutated, so an instance
        /// already handed out by PublicNetworkSettings keeps the values it had when it was read.
        /// </summary>
        private NetworkSettings publicNetworkSettings = new();

        /// <summary>
        ///     Constructor that allows for dependency injection.
        /// </summary>
        /// <param name="logger">the logger to be used</param>
        /// <param name="mapper">The mapper to be used, to convert settings. </param>
        /// <param name="manager">Used to get the network settings from. </param>
        /// <param name="controlInterfaceManager">Used to set the control interface and related settings</param>
        public NetworkSettingsAdapter(ILogger<NetworkSettingsAdapter> logger, IMapper mapper, INetworkSettingsManager manager,
                                      INetworkControlInterfaceManager controlInterfaceManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            networkSettingsManager = manager;
            this.controlInterfaceManager = controlInterfaceManager;

            // Both managers share one handler, which tells their payloads apart by type rather
            // than by sender.
            networkSettingsManager.InternalDataChanged += InternalDataChangedHandler;
            this.controlInterfaceManager.InternalDataChanged += InternalDataChangedHandler;
            InitCache();
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        /// <inheritdoc />
        public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

        /// <inheritdoc />
        public NetworkSettings PublicNetworkSettings
        {
            get
            {
                lock (adapterLock)
                {
                    // Returns the shared instance; later updates swap the field and do not change
                    // this object.
                    return publicNetworkSettings;
                }
            }
        }

        /// <inheritdoc />
        public List<NetworkInterfaceSettings> AllPublicNetworkInterfaceSettings
        {
            get
            {
                lock (adapterLock)
                {
                    // Builds a new list sorted by Name on every call, so callers can reorder or
                    // shrink it without affecting the dictionary; the settings objects themselves
                    // are shared.
                    return networkInterfaceSettings.Values.OrderBy(x => x.Name).ToList();
                }
            }
        }

        private static string AdapterTag => "[Adapter/Settings/Network]";

        /// <inheritdoc />
        public bool TryGetPublicNetworkInterfaceSettings(string publicInterfaceName, [NotNullWhen(true)] out NetworkInterfaceSettings? interfaceSettings)
        {
            lock (adapterLock)
            {
                // The lookup expects the public name, such as "SFP1 Media", not the internal one;
                // a miss leaves interfaceSettings null and returns false.
                interfaceSettings = networkInterfaceSettings.GetValueOrDefault(publicInterfaceName);
            }

            return interfaceSettings is not null;
        }

        /// <inheritdoc />
        public Task<OperationOutcome> SetNetworkInterfaceSettingsAsync(NetworkInterfaceSettings netParams,
                                                                       string interfaceName)
        {
            // The public name is translated back to the internal id, for example "SFP1 Media" to
            // "lan1", while unknown names pass through unchanged; the cache is only updated later
            // through the manager's change event.
            return networkSettingsManager.SetNetworkInterfaceSettingsAsync(netParams.ToInternal(),
                                                                           PublicInterfaceNameUtils.ToInternal(interfaceName));
        }

        /// <inheritdoc />
        public async Task<IDictionary<GlobalNetworkSettingId, OperationOutcome>> SetGlobalNetworkSettingsAsync(NetworkSettings settings)
        {
            // Only fields that differ from the cached values are sent, and only those get an entry
            // in the result, so passing settings identical to the cache returns an empty
            // dictionary.
            var operationResults = new Dictionary<GlobalNetworkSettingId, OperationOutcome>();

            if (settings.HostName != publicNetworkSettings.HostName)
            {
                var hostnameResult = await networkSettingsManager.SetHostnameAsync(settings.HostName);
                operationResults[GlobalNetworkSettingId.Hostname] = hostnameResult;
            }

            if (settings.ControlNetworkConnector != publicNetworkSettings.ControlNetworkConnector)
            {
                // Unlike the hostname and IGMP calls, the control interface change is dispatched
                // synchronously and its outcome is taken without awaiting.
                var controlInterfaceResult =
                    controlInterfaceManager.DispatchSetControlInterface(mapper.Map<InternalTypes.Network.NetworkConnector>(settings.ControlNetworkConnector));
                operationResults[GlobalNetworkSettingId.ControlNetworkConnector] = controlInterfaceResult;
            }

            if (settings.IgmpControl != publicNetworkSettings.IgmpControl)
            {
                var igmpControlResult = await networkSettingsManager.SetIgmpAsync(mapper.Map<InternalTypes.Network.IgmpControl>(settings.IgmpControl));
                operationResults[GlobalNetworkSettingId.Igmp] = igmpControlResult;
            }

            return operationResults;
        }

        private void InitCache()
        {
            foreach (var (interfaceName, configuration) in networkSettingsManager.AllNetworkInterfaceSettings)
            {
                // Each existing configuration goes through the same add path that change events
                // use, so the initial entries have the same shape as later ones.
                UpdatePublicData(false, new EthernetInterfaceConfigJsonSerializable(interfaceName, configuration));
            }

            lock (adapterLock)
            {
                // The three global values are read from the managers and mapped to the public
                // types in one step, producing the first settings object.
                publicNetworkSettings = new NetworkSettings
                                        {
                                            ControlNetworkConnector = mapper.Map<NetworkConnectorId>(controlInterfaceManager.ControlInterface),
                                            HostName = networkSettingsManager.Hostname,
                                            IgmpControl = mapper.Map<IgmpControl>(networkSettingsManager.IgmpControl),
                                        };
            }
        }

        /// <summary>
        ///     Update public ntwSettings data when a SetConfig was requested
        /// </summary>
        /// <param name="isDelete"></param>
        /// <param name="configuration"></param>
        private void UpdatePublicData(bool isDelete, EthernetInterfaceConfigJsonSerializable configuration)
        {
            lock (adapterLock)
            {
                // A delete removes the entry by its public name; a missing entry is only logged as
                // a warning, not treated as an error.
                if (isDelete)
                {
                    if (!networkInterfaceSettings.Remove(PublicInterfaceNameUtils.ToPublic(configuration.Name)))
                    {
                        logger.LogWarning("{AdapterTag} Couldn't remove {InterfaceName}: Interface was not present in the dictionary.",
                                          AdapterTag, configuration.Name);
                    }
                }
                else
                {
                    // The connector is derived from the internal interface name and mapped to the
                    // public NetworkConnectorId, which is stored with the interface's settings.
                    var internalConnectorId =
                        InternalTypes.Network.NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector(configuration.Name);

                    var connectorConfig = mapper.Map<NetworkConnectorId>(internalConnectorId);
                    var ethConfig = configuration;
                    var eth = PublicInterfaceNameUtils.ToPublic(configuration.Name);
                    // Indexer assignment overwrites any existing entry, so a first add and a later
                    // update take the same path.
                    networkInterfaceSettings[eth] = ethConfig.ToPublicNetworkInterfaceSettings(eth, connectorConfig);
                }
            }
        }

        /// <summary>
        ///     Event handler for DataChanged event received from the InternalManager.
        /// </summary>
        /// <param name="sender">The EventSource instance that sent the event.</param>
        /// <param name="args">The arguments of the event.</param>
        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation theEvent, object? args)> args)
        {
            // Which part of the cache changes depends only on the runtime type of eventArgs; the
            // operation value is just passed through to subscribers.
            var (theEvent, eventArgs) = args.Value;
            if (eventArgs is string hostName)
            {
                lock (adapterLock)
                {
                    // A new object copies the other two fields, so only the hostname changes.
                    publicNetworkSettings = new NetworkSettings
                                            {
                                                HostName = hostName,
                                                ControlNetworkConnector = publicNetworkSettings.ControlNetworkConnector,
                                                IgmpControl = publicNetworkSettings.IgmpControl
                                            };
                }

                // Subscribers always receive the whole global settings object, not just the field
                // that changed.
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation theEvent, object data)>((theEvent, publicNetworkSettings)));
            }
            else if (eventArgs is InternalTypes.Network.NetworkControlInterfaceData controlInterfaceData)
            {
                lock (adapterLock)
                {
                    // The control connector is mapped from its internal form, while hostname and
                    // IGMP are copied from the current object.
                    publicNetworkSettings = new NetworkSettings
                                            {
                                                HostName = publicNetworkSettings.HostName,
                                                ControlNetworkConnector = mapper.Map<NetworkConnectorId>(controlInterfaceData.ControlConnector),
                                                IgmpControl = publicNetworkSettings.IgmpControl,
                                            };
                }

                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation theEvent, object data)>((theEvent, publicNetworkSettings)));
            }
            else if (eventArgs is InternalTypes.Network.IgmpControl igmpControl)
            {
                // Only the IGMP mode is replaced; hostname and control connector are carried over
                // from the current object.
                publicNetworkSettings = new NetworkSettings
                                        {
                                            HostName = publicNetworkSettings.HostName,
                                            ControlNetworkConnector = publicNetworkSettings.ControlNetworkConnector,
                                            IgmpControl = mapper.Map<IgmpControl>(igmpControl),
                                        };

                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation theEvent, object data)>((theEvent, publicNetworkSettings)));
            }
            else if (eventArgs is EthernetInterfaceConfigJsonSerializable internalData)
            {
                // The public name is the key shared by the cache lookup and the notification.
                var eth = PublicInterfaceNameUtils.ToPublic(internalData.Name);
                NetworkInterfaceSettings? changedSettings;
                lock (adapterLock)
                {
                    // A deleted entry is read before its removal, so the notification carries its
                    // last known state.
                    networkInterfaceSettings.TryGetValue(eth, out changedSettings);
                    // UpdatePublicData takes adapterLock again; this works because a C# lock can
                    // be re-entered by the thread that already holds it.
                    UpdatePublicData(theEvent == DataOperation.Delete, internalData);
                    if (theEvent != DataOperation.Delete)
                    {
                        // For every operation except Delete, the entry just written is what gets
                        // reported.
                        changedSettings = networkInterfaceSettings[eth];
                    }
                }

                // A Delete for an interface that was never cached finds no entry and raises no
                // event.
                if (changedSettings is not null)
                {
                    PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation theEvent, object data)>((theEvent, changedSettings)));
                }
            }
            else
            {
                // Reached for null and for any payload of a type not matched above.
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            }
        }
    }
}
