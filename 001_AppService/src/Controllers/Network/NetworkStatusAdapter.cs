/*
 * Keeps locked caches of public network status built from an internal status manager. There are
 * three caches: one entry per interface, one per connector that groups every interface mapping to
 * that connector, and one global status with connector ids, hostname and SFP module speed. The
 * constructor subscribes to the manager's InternalDataChanged event and then builds all three from
 * the manager's current statuses. On each interface status event, the handler reads the cached
 * entries, rebuilds the affected interface and connector from the manager's full status map, and
 * rebuilds the global status. It then raises PublicDataChanged three times, for the connector, the
 * global status and the interface, in that order.
 */
using System.Diagnostics.CodeAnalysis;
using AppService.Controllers.Network.Extensions;
using AppService.Network;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Network;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using DataOperation = SignalR.Events.DataOperation;

namespace AppService.Controllers.Network
{
    /// <inheritdoc cref="INetworkStatusAdapter" />
    public class NetworkStatusAdapter : INetworkStatusAdapter, IPublicDataEventSource
    {
        /// <summary>
        /// Guards the three caches; every public reader and both update methods take it.
        /// </summary>
        private readonly object adapterLock = new();
        /// <summary>
        /// Each value combines all interfaces whose internal name maps to the same connector, keyed
        /// by the public connector id.
        /// </summary>
        private readonly Dictionary<NetworkConnectorId, NetworkConnectorStatusWithInterfaceIds> publicConnectorsStatus = new();
        /// <summary>
        /// Keyed by public interface name, for example "SFP2 Media" for the internal "lan2".
        /// </summary>
        private readonly Dictionary<string, NetworkInterfaceStatus> publicInterfacesStatus = new();
        private readonly ILogger<NetworkStatusAdapter> logger;
        private readonly IMapper mapper;
        private readonly INetworkStatusManager manager;
        /// <summary>
        /// Replaced as a whole by UpdateGlobalStatus after every change, so an instance already
        /// returned stays unchanged.
        /// </summary>
        private NetworkStatus publicNetworkStatus = new();

        /// <summary>
        ///     Constructor that allows for dependency injection.
        /// </summary>
        /// <param name="logger">the logger to be used</param>
        /// <param name="manager">Used to get the network status from.</param>
        /// <param name="mapper">Used to map the settings to the AppService models.</param>
        public NetworkStatusAdapter(ILogger<NetworkStatusAdapter> logger, INetworkStatusManager manager, IMapper mapper)
        {
            this.logger = logger;
            this.mapper = mapper;

            this.manager = manager;
            // The handler is attached before the cache is filled.
            this.manager.InternalDataChanged += InternalDataChangedHandler;
            InitCache();
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }
        
        /// <inheritdoc />
        public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

        /// <inheritdoc />
        public NetworkStatus PublicNetworkStatus
        {
            get
            {
                lock (adapterLock)
                {
                    return publicNetworkStatus;
                }
            }
        }

        /// <inheritdoc />
        public List<NetworkConnectorStatusWithInterfaceIds> AllPublicNetworkConnectorIdStatus
        {
            get
            {
                lock (adapterLock)
                {
                    // Sorted by connector id, with entries whose Status is null sorting first
                    // because the default comparer orders null below any value.
                    return publicConnectorsStatus.Values.OrderBy(x => x.Status?.ConnectorId).ToList();
                }
            }
        }

        /// <inheritdoc />
        public List<NetworkInterfaceStatus> AllPublicNetworkInterfaceStatus
        {
            get
            {
                lock (adapterLock)
                {
                    return publicInterfacesStatus.Values.OrderBy(x => x.Name).ToList();
                }
            }
        }
        
        private static string AdapterTag => "[Adapter/Status/Network]";
        
        /// <inheritdoc />
        public bool TryGetPublicNetworkConnectorIdStatus(NetworkConnectorId networkConnectorId,
                                                         [NotNullWhen(true)]
                                                         out NetworkConnectorStatusWithInterfaceIds? connectorStatus)
        {
            lock (adapterLock)
            {
                // A miss leaves connectorStatus null and returns false.
                connectorStatus = publicConnectorsStatus.GetValueOrDefault(networkConnectorId);
            }

            return connectorStatus is not null;
        }

        /// <inheritdoc />
        public bool TryGetPublicNetworkInterfaceStatus(string publicInterfaceName,
                                                       [NotNullWhen(true)] out NetworkInterfaceStatus? interfaceStatus)
        {
            lock (adapterLock)
            {
                interfaceStatus = publicInterfacesStatus.GetValueOrDefault(publicInterfaceName);
            }

            return interfaceStatus is not null;
        }

        /// <inheritdoc />
        public NetworkInterfaceStatus GetControlInterfaceStatusOfConnectionId(NetworkConnectorId networkConnectorId)
        {
            // Works on sorted snapshots from the two list properties, each taken under its own
            // lock, not on a single consistent view.
            var connectorStatus =
                AllPublicNetworkConnectorIdStatus.FirstOrDefault(networkStatusAdapter => networkStatusAdapter.Status?.ConnectorId ==
                                                                    networkConnectorId);
            // The first interface id listed for the connector is used as that connector's control
            // interface.
            var interfaceName = connectorStatus?.InterfaceIds?.First();
            
            var networkInterfaceStatus = AllPublicNetworkInterfaceStatus.FirstOrDefault(na => na.Name == interfaceName);
            return networkInterfaceStatus;
        }
        
        /// <summary>
        ///     Initializes the public data with the values the internal manager has.
        /// </summary>
        private void InitCache()
        {
            // Every interface the manager knows is added through the same path that change events
            // use.
            foreach (var pair in manager.AllInterfaceStatuses)
            {
                UpdatePublicData(false,  pair.Value);
            }

            // Runs after the interfaces are added so that the global status covers the same set of
            // interfaces.
            UpdateGlobalStatus();
        }

        /// <summary>
        /// Updating the public connectorStatus to correspond to the new background status.
        /// </summary>
        /// <param name="isDelete"></param>
        /// <param name="changedEthernetInterfaceStatus"></param>
        private void UpdatePublicData(bool isDelete, EthernetInterfaceStatus changedEthernetInterfaceStatus)
        {
            lock (adapterLock)
            {
                var eth = changedEthernetInterfaceStatus.Name;
                // An interface status with a blank name is ignored and changes nothing.
                if (string.IsNullOrWhiteSpace(eth))
                {
                    return;
                }

                var visibleLanId = PublicInterfaceNameUtils.ToPublic(eth);
                // Connector entries are rebuilt from the manager's full status map, not from this
                // cache, so they reflect everything the manager currently reports.
                var internalInterfaceStatus = manager.AllInterfaceStatuses;
                if (isDelete)
                {
                    if (!publicInterfacesStatus.Remove(visibleLanId))
                    {
                        logger.LogWarning("{AdapterTag} Couldn't remove {InterfaceName}: Interface was not present in the dictionary.",
                                          AdapterTag, visibleLanId);
                    }

                    // Interfaces are matched to the deleted one's connector by comparing the
                    // ToString of their internal connector values.
                    var deletedConnectorId = NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector(eth);
                    var deletedConnectorConfig = mapper.Map<NetworkConnectorId>(deletedConnectorId);
                    // The deleted interface is excluded by name in case the manager still lists
                    // it, so only its siblings on the same connector remain.
                    var remainingInterfaces = internalInterfaceStatus
                        .Where(pair => pair.Key != eth &&
                                       NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector(pair.Key).ToString() ==
                                       deletedConnectorId.ToString())
                        .ToDictionary(pair => PublicInterfaceNameUtils.ToPublic(pair.Key), pair => pair.Value);
                    // If no sibling is left, the connector entry is removed as well; otherwise it
                    // is rebuilt from the siblings alone.
                    if (remainingInterfaces.Count == 0)
                    {
                        publicConnectorsStatus.Remove(deletedConnectorConfig);
                    }
                    else
                    {
                        publicConnectorsStatus[deletedConnectorConfig] =
                            NetworkStatusAdapterExtensions.ToDTO(remainingInterfaces, deletedConnectorConfig);
                    }
                }
                else
                {
                    var internalConnectorId = NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector(eth);
                    var connectorConfig = mapper.Map<NetworkConnectorId>(internalConnectorId);

                    var ethernetConnectorStatusWithInterfaceNames = new Dictionary<string, EthernetInterfaceStatus>();

                    // Collects every interface the manager reports on the same connector,
                    // including the changed one in the form the manager holds it, keyed by public
                    // name.
                    var internalStatusDictionaryIdsAndConnectorOfThisInterface = internalInterfaceStatus.Where(eth =>
                           InternalTypes.Network.NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector(eth.Key).ToString() ==
                           internalConnectorId.ToString());
                    foreach (var idEthernetInterfaceStatusPair in internalStatusDictionaryIdsAndConnectorOfThisInterface)
                    {
                        var visibleInterfaceId = PublicInterfaceNameUtils.ToPublic(idEthernetInterfaceStatusPair.Key);
                        ethernetConnectorStatusWithInterfaceNames.Add(visibleInterfaceId, idEthernetInterfaceStatusPair.Value);
                    }
                    
                    // Overwrites the connector's entry with a new one built from that group.
                    publicConnectorsStatus[connectorConfig] =
                        NetworkStatusAdapterExtensions.ToDTO(ethernetConnectorStatusWithInterfaceNames, connectorConfig);

                    // The interface entry itself uses the status object that came with the event,
                    // not the manager's copy.
                    publicInterfacesStatus[visibleLanId] =
                        NetworkStatusAdapterExtensions.ToDTO(changedEthernetInterfaceStatus,
                                                                                visibleLanId, connectorConfig);
                }
            }
        }

        /// <summary>
        /// Updates the global status that consists of connectorIds, Hostname and SfpModuleSpeed
        /// </summary>
        private void UpdateGlobalStatus()
        {
            lock (adapterLock)
            {
                var internalInterfaceStatus = manager.AllInterfaceStatuses;
                // Maps every known interface to its public connector id and removes duplicates, so
                // two interfaces on one connector give one id.
                var networkConnectorIds = internalInterfaceStatus.Select(pair => pair.Key)
                                                                 .Select(NetworkConnectorUtils.InterfaceIdToInternalNetworkConnector)
                                                                 .Select(intern => mapper.Map<NetworkConnectorId>(intern)).Distinct().ToList();

                //Move the control connector to front of list.
                networkConnectorIds = networkConnectorIds.OrderBy(x => x != NetworkConnectorId.Control).ThenBy(x => x).ToList();
                // Takes the first non-blank hostname in the manager's enumeration order; with no
                // interfaces, or only blank hostnames, the global hostname is "localhost".
                var hostname = internalInterfaceStatus.Select(pair => pair.Value)
                                                      .Where(x => !string.IsNullOrWhiteSpace(x.Hostname))
                                                      .FirstOrDefault()?.Hostname ?? "localhost";

                // The SFP module speed comes straight from the manager and is mapped to the public
                // type.
                var sfpSpeed = mapper.Map<SfpModuleSpeed>(manager.SfpModuleSpeed);
                
                publicNetworkStatus = new NetworkStatus(networkConnectorIds, hostname, sfpSpeed);
            }
        }

        /// <summary>
        ///     Event handler for DataChanged event received from the InternalManager.
        /// </summary>
        /// <param name="sender">The EventSource instance that sent the event.</param>
        /// <param name="args">The arguments of the event.</param>
        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation theEvent, object? args)> args)
        {
            var (theEvent,  eventArgs) = args.Value;
            // Any payload that is not an interface status, including null, is logged and dropped.
            if (eventArgs is not EthernetInterfaceStatus internalData)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null or wrong type. data: {Data}", AdapterTag, eventArgs);
                return;
            }

            var ethId = PublicInterfaceNameUtils.ToPublic(internalData.Name);
            // The entries are taken before the update, so that a Delete can still report them.
            TryGetPublicNetworkInterfaceStatus(ethId, out var previousInterfaceStatus);
            // The cached connector entry is looked up before the update through the cached
            // interface's connector; when the interface is not cached yet, the Control connector
            // is used as a fallback key.
            TryGetPublicNetworkConnectorIdStatus(previousInterfaceStatus?.ConnectorId ?? NetworkConnectorId.Control,
                                                 out var previousConnectorStatus);

            // Every operation other than Delete is treated as an add or update.
            UpdatePublicData(theEvent == DataOperation.Delete, internalData);
            // The global status is rebuilt on every event, because connector ids and hostname can
            // change with any interface.
            UpdateGlobalStatus();

            // After a Delete the interface entry is gone, so the entry taken before the update is
            // reported instead.
            if (!TryGetPublicNetworkInterfaceStatus(ethId, out var interfaceStatus))
            {
                // Reached after a Delete, or when the interface has a blank name and so was never
                // stored.
                interfaceStatus = previousInterfaceStatus;
            }

            var networkId = interfaceStatus?.ConnectorId;
            // If the connector entry was removed because its last interface was deleted, the entry
            // read before the update is reported instead.
            if (!TryGetPublicNetworkConnectorIdStatus(networkId ?? NetworkConnectorId.Control, out var connectorStatus))
            {
                connectorStatus = previousConnectorStatus;
            }

            // Without an interface or connector entry there is nothing to report, so no event is
            // raised.
            if (interfaceStatus is null || connectorStatus is null)
            {
                logger.LogWarning("{AdapterTag} Couldn't raise events for {InterfaceName}: no public data present.", AdapterTag, ethId);
                return;
            }

            // The connector, the global status and the interface are reported in that order, all
            // with the same operation value as the incoming event.
            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation theEvent, object data)>((theEvent, connectorStatus)));
            PublicDataChanged?.Invoke(this,
                                      new EventArgs<(DataOperation theEvent, object data)>((theEvent, publicNetworkStatus)));
            PublicDataChanged?.Invoke(this,
                                      new EventArgs<(DataOperation, object data)>((theEvent, interfaceStatus)));
        }
    }
}
