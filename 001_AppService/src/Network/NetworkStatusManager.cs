/*
 * Tracks the status of the host's network interfaces and of the ports reported by convertIp, and
 * keeps them in one dictionary keyed by interface name inside BaseObject. Two sources feed it:
 * operating system address and availability events trigger a full scan of local interfaces, and
 * convertipStatus events carry single port updates. Both are turned into entries on the base class
 * queue. ProcessConsumption applies each entry by copying the dictionary, merging the new values
 * and swapping in a new read-only dictionary, then signals each interface with its previous value.
 * InitializeManagerAsync must run first: it subscribes to the events, loads the converter ports
 * and the SFP speed, and awaits the first local scan; Dispose removes the subscriptions.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using AppService.Managers;
using ConvertIP;
using ConvertIP.Types;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Network;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using NetworkInterface = ConvertIP.Types.NetworkInterface;

namespace AppService.Network;

/// <summary>
/// Monitors the network interfaces of the R5 for their current status and publishes the values out to the SignalR hub.
/// </summary>
public class NetworkStatusManager : ManagerBase<NetworkStatusData, NetworkStatusPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, INetworkStatusManager
{
    /// <summary>
    /// Name of the converter port that is dropped both when the ports are first loaded and when a
    /// single port update arrives.
    /// </summary>
    private static readonly string Lan0 = "lan0";

    private readonly IConvertIP convertIp;
    private readonly IR5StatusProvider convertipStatus;
    private readonly ILinkSpeedParser linkSpeedParser;
    private bool isDisposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkStatusManager" /> class.
    /// </summary>
    /// <param name="loggerFactory">The logger factory.</param>
    /// <param name="convertIp">The convert ip.</param>
    /// <param name="convertipStatus">The convertip status.</param>
    /// <param name="linkSpeedParser">The link speed parser.</param>
    public NetworkStatusManager(
        ILoggerFactory loggerFactory,
        IConvertIP convertIp,
        IR5StatusProvider convertipStatus,
        ILinkSpeedParser linkSpeedParser)
        : base(new NetworkQueue(loggerFactory), loggerFactory)
    {
        this.convertIp = convertIp;
        this.convertipStatus = convertipStatus;
        this.linkSpeedParser = linkSpeedParser;
    }

    /// <inheritdoc/>
    public SfpModuleSpeed SfpModuleSpeed => this.BaseObject.SfpModuleSpeed;

    /// <inheritdoc/>
    public ReadOnlyDictionary<string, EthernetInterfaceStatus> AllInterfaceStatuses => this.BaseObject.NetworkInterfacesStatuses;

    /// <inheritdoc/>
    protected override string ManagerTag => "[Status/Network]";

    /// <inheritdoc/>
    public bool TryGetInterfaceStatus(string name, [NotNullWhen(true)] out EthernetInterfaceStatus? interfaceStatus)
    {
        // The lookup uses the dictionary key, so a local interface whose name contains spaces is
        // found under its underscored key (for example "Ethernet_2"), not under its Name.
        interfaceStatus = this.BaseObject.NetworkInterfacesStatuses.GetValueOrDefault(name);

        return interfaceStatus is not null;
    }

    /// <inheritdoc/>
    public override async Task<OperationOutcome> InitializeManagerAsync()
    {
        OperationOutcome result = OperationOutcome.Success;

        // The InitDone guard makes repeated calls return Success without subscribing the handlers
        // a second time.
        if (!this.InitDone)
        {
            // Both operating system events share one handler, and each of them queues a complete
            // rescan of all local interfaces.
            NetworkChange.NetworkAddressChanged += this.OnNetworkChanged;

            NetworkChange.NetworkAvailabilityChanged += this.OnNetworkChanged;
            this.convertipStatus.NetworkStatusChanged += this.UpdateCipStatus;

            // The converter's ports are loaded before the first local scan; the scan only adds
            // the local interfaces and keeps the ports already in BaseObject.
            this.InitializeCipStatus();
            this.InitSfpSpeed();

            // Pushes the default data for the current consumers
            this.FireFirstEventToInitializeObserver();

            // Awaiting the queued scan means the manager reports itself initialized only once the
            // first local snapshot has been handed to the queue and its outcome returned.
            await this.NetworkChangedHandler();
            this.InitDone = true;
        }

        // Always Success; failures while scanning single interfaces are logged and those
        // interfaces are left out.
        return result;
    }

    /// <inheritdoc/>
    protected override NetworkStatusData InitBaseObject() => new();

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        // The flag makes repeated Dispose calls unsubscribe and call the base class only once.
        if (this.isDisposed)
        {
            return;
        }

        this.isDisposed = true;

        NetworkChange.NetworkAddressChanged -= this.OnNetworkChanged;
        NetworkChange.NetworkAvailabilityChanged -= this.OnNetworkChanged;
        this.convertipStatus.NetworkStatusChanged -= this.UpdateCipStatus;

        base.Dispose(disposing);
    }

    /// <inheritdoc/>
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
    {
        // Local scans carry a whole set of interfaces, while converter updates carry one port; any
        // other entry type is logged and completed with DataNotFound.
        if (entry?.Value is NetworkStatusChangeEntry networkStatusChangeEntry)
        {
            // A copy is merged so that the dictionary already published in BaseObject, and anyone
            // holding it, is never changed in place.
            IDictionary<string, EthernetInterfaceStatus> existingValues = this.BaseObject.NetworkInterfacesStatuses.ToDictionary();
            // The old snapshot is captured before BaseObject is replaced, because the loop below
            // needs each interface's previous status for its change signal and its log line.
            ReadOnlyDictionary<string, EthernetInterfaceStatus> existingBaseObjectValues = this.BaseObject.NetworkInterfacesStatuses;
            Dictionary<string, EthernetInterfaceStatus> newStatusValues = networkStatusChangeEntry.NetworkStatus;

            foreach ((string key, EthernetInterfaceStatus newStatus) in newStatusValues)
            {
                existingValues[key] = newStatus;
            }

            this.BaseObject = this.BaseObject with
            {
                NetworkInterfacesStatuses = new ReadOnlyDictionary<string, EthernetInterfaceStatus>(existingValues),
            };

            foreach ((string key, EthernetInterfaceStatus newStatus) in newStatusValues)
            {
                // An interface seen for the first time has no previous status, so both sides of
                // the comparison below differ and it is always logged.
                EthernetInterfaceStatus? existingStatus = existingBaseObjectValues.GetValueOrDefault(key);

                if (existingStatus?.IPv4Address != newStatus.IPv4Address || existingStatus?.OperationalStatus != newStatus.OperationalStatus)
                {
                    this.Logger.LogInformation("[IPCHANGE] {InterfaceName} is {Status}, IPv4={IPAddress}.", newStatus.InterfaceID, newStatus.OperationalStatus, newStatus.IPv4Address?.Address);
                }

                // The signal is sent for every scanned interface, even if nothing changed; only
                // the log line is filtered.
                this.SignalInternalDataChanged(this, DataOperation.Update, newStatus, existingStatus);
            }

            networkStatusChangeEntry.TaskCompletionSource?.SetResult(OperationOutcome.Success);
        }
        else if (entry?.Value is ConvertIpStatusChangedEntry convertIpStatusChangedEntry)
        {
            bool status = this.ProcessUpdateCipStatus(convertIpStatusChangedEntry.InterfaceStatus);

            convertIpStatusChangedEntry.TaskCompletionSource.SetResult(status ? OperationOutcome.Success : OperationOutcome.InternalServerError);
        }
        else
        {
            this.Logger.LogError("{ControllerTag} Unknown action request {Entry} - no processing done !", this.ManagerTag, entry);
            entry?.Value?.TaskCompletionSource?.SetResult(OperationOutcome.DataNotFound);
        }
    }

    /// <summary>
    /// Reads the current status of the monitoring interfaces.
    /// </summary>
    /// <param name="availableInterfaces">Holds the available network interfaces.</param>
    /// <param name="globalProperties">Holds the system ip address properties.</param>
    /// <returns>The ethernet interface information.</returns>
    protected Dictionary<string, EthernetInterfaceStatus> PopulateMonitoringInterfaces(System.Net.NetworkInformation.NetworkInterface[] availableInterfaces, IPGlobalProperties globalProperties)
    {
        // Starts empty and holds only the scanned interfaces; interfaces that no longer appear in
        // availableInterfaces keep their last recorded status in BaseObject rather than being removed.
        Dictionary<string, EthernetInterfaceStatus> newValues = new();

        foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in availableInterfaces)
        {
            try
            {
                // The checks are substring matches, so any name containing "lo", "Lo" or "sit" is
                // skipped, not only names equal to them.
                if (!networkInterface.Name.Contains("lo") && !networkInterface.Name.Contains("Lo") && !networkInterface.Name.Contains("sit"))
                {
                    IpConfiguration ipConfig = IpConfiguration.None;

                    if (networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        ipConfig |= IpConfiguration.IPv4;
                    }

                    if (networkInterface.Supports(NetworkInterfaceComponent.IPv6))
                    {
                        ipConfig |= IpConfiguration.IPv6;
                    }

                    // When no link speed can be read the value is -1, so the stored LinkSpeed text
                    // becomes "-1".
                    if (!this.linkSpeedParser.TryGetLinkSpeedFromEthTool(networkInterface.Name, out int? linkSpeed))
                    {
                        linkSpeed = -1;
                    }

                    IPInterfaceProperties properties = networkInterface.GetIPProperties();
                    string pAddress = networkInterface.GetPhysicalAddress().ToFormattedString();

                    // Hostname is the machine-wide host name, so every scanned interface carries
                    // the same value.
                    EthernetInterfaceStatus parsedValues = new()
                    {
                        InterfaceID = networkInterface.Id,
                        Name = networkInterface.Name,
                        PhysicalAddress = pAddress,
                        LinkSpeed = linkSpeed.ToString(),
                        OperationalStatus = networkInterface.OperationalStatus,
                        MTU = properties.GetIPv4Properties().Mtu,
                        IpConfig = ipConfig,
                        Hostname = globalProperties.HostName,
                    };

                    List<UnicastIPAddressInformation> unicastAddresses = new();
                    properties.UnicastAddresses.ForEach(unicastAddresses.Add);

                    List<GatewayIPAddressInformation> gatewayAddresses = new();
                    properties.GatewayAddresses.ForEach(gatewayAddresses.Add);

                    List<string> dnsAddresses = properties.DnsAddresses.Select(x => x.ToString()).ToList();

                    // Only the first IPv4 unicast address is kept; any further IPv4 addresses on
                    // the interface are not stored.
                    UnicastIPAddressInformation? ipv4 = unicastAddresses.Where(p => p.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).FirstOrDefault();

                    if (ipv4 is not null)
                    {
                        parsedValues = parsedValues with
                        {
                            IPv4Address = new IPv4Address
                            {
                                Address = ipv4.Address.ToString(),
                                NetMask = ipv4.IPv4Mask.ToString(),
                            },
                        };
                    }

                    // Every IPv6 unicast address is appended, each with its own prefix length.
                    List<IPv6Address> ipv6Addresses = parsedValues.IPv6Addresses is not null ? new(parsedValues.IPv6Addresses) : new List<IPv6Address>();

                    foreach (UnicastIPAddressInformation ipv6Addr in unicastAddresses.Where(p => p.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6))
                    {
                        ipv6Addresses.Add(new IPv6Address { Address = ipv6Addr.Address.ToString(), PrefixLength = ipv6Addr.PrefixLength });
                    }

                    // For each gateway family only the first entry is kept, and an empty string is
                    // stored when there is none.
                    parsedValues = parsedValues with
                    {
                        IPv6Addresses = ipv6Addresses,
                        Ipv4Gateway = gatewayAddresses.FirstOrDefault(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.Address.ToString() ?? string.Empty,
                        Ipv6Gateway = gatewayAddresses.FirstOrDefault(x => x.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)?.Address.ToString() ?? string.Empty,
                        DnsAddresses = dnsAddresses,
                    };

                    // The key replaces spaces with underscores while the Name field inside the
                    // record keeps the spaces.
                    newValues[networkInterface.Name.Replace(' ', '_')] = parsedValues;
                }
            }
            catch (Exception ex)
            {
                // A failure for one interface leaves it out of this scan only, so its earlier
                // status stays in BaseObject and the other interfaces are still returned.
                this.Logger.LogError(ex, "{ManagerTag} Unexpected exception while parsing network status for interface {InterfaceName}", this.ManagerTag, networkInterface.Name);
            }
        }

        return newValues;
    }

    private void UpdateCipStatus(object? sender, R5StatusChangedEventArgs<NetworkInterface> args)
    {
        // Queuing the update routes converter changes through the same consumer as local scans, so
        // the two never merge into BaseObject at the same time.
        _ = this.EnqueueItem(new ConvertIpStatusChangedEntry { InterfaceStatus = args.Status }, NetworkStatusPriority.NetworkStatusUpdate);
    }

    private bool InitializeCipStatus()
    {
        // Only the interface list (Item1) is used; the second part of the returned pair is
        // ignored.
        IList<NetworkInterface> status = this.convertIp.GetNetworkAndPtpStatus().Item1;

        // Omitting lan0 as it's virtual
        status = status.Where(x => x.Name != Lan0).ToList();

        if (!status.IsNullOrEmpty())
        {
            // As in ProcessConsumption, the old snapshot is kept so each signal can carry the
            // port's previous value.
            ReadOnlyDictionary<string, EthernetInterfaceStatus> existingBaseObjectValues = this.BaseObject.NetworkInterfacesStatuses;
            IDictionary<string, EthernetInterfaceStatus> existingValues = this.BaseObject.NetworkInterfacesStatuses.ToDictionary();

            // First initialize the existing values with the found info
            foreach (NetworkInterface eth in status)
            {
                EthernetInterfaceStatus networkEth = this.CipStatusToNetworkStatus(eth);
                existingValues[networkEth.Name] = networkEth;
            }

            this.BaseObject = this.BaseObject with
            {
                NetworkInterfacesStatuses = new ReadOnlyDictionary<string, EthernetInterfaceStatus>(existingValues),
            };

            // Then fire the status change events
            foreach (NetworkInterface eth in status)
            {
                // Read back from the new BaseObject, so the signalled value is exactly the record
                // that was stored.
                EthernetInterfaceStatus newValues = this.BaseObject.NetworkInterfacesStatuses[eth.Name];
                EthernetInterfaceStatus? oldValues = existingBaseObjectValues.GetValueOrDefault(newValues.Name);

                this.SignalInternalDataChanged(this, DataOperation.Update, newValues, oldValues);
            }
        }

        // True when at least one port other than lan0 was found and stored.
        return !status.IsNullOrEmpty();
    }

    private bool InitSfpSpeed()
    {
        // Only the entry at index 1 is checked: exactly 10000 gives SFP_10GB and any other value,
        // including 0, gives SFP_1GB.
        SfpModuleSpeed sfpSpeed = this.convertipStatus.SfpHardwareDetectedSpeeds[1] == 10000 ? SfpModuleSpeed.SFP_10GB : SfpModuleSpeed.SFP_1GB;
        this.Logger.LogInformation("R5 SFP module speed is {LinkSpeed}.", sfpSpeed);

        // BaseObject is updated before the signal, so consumers reacting to it already see the new
        // speed through SfpModuleSpeed.
        this.BaseObject = this.BaseObject with { SfpModuleSpeed = sfpSpeed };
        this.SignalInternalDataChanged(this, DataOperation.Update, sfpSpeed);

        return true;
    }

    private EthernetInterfaceStatus CipStatusToNetworkStatus(NetworkInterface eth)
    {
        // Empty or whitespace address strings count as missing, so the matching IpConfiguration
        // flag is not set and IPv4Address stays null.
        bool hasIpv4 = !string.IsNullOrWhiteSpace(eth.IPv4Address);
        bool hasIpv6 = !string.IsNullOrWhiteSpace(eth.IPv6Address);
        IpConfiguration ipConfig = IpConfiguration.None;

        List<IPv6Address> ipv6Addresses = new();

        if (hasIpv4)
        {
            ipConfig |= IpConfiguration.IPv4;
        }

        if (hasIpv6)
        {
            ipConfig |= IpConfiguration.IPv6;
            // Converter ports report at most one IPv6 address, so the list holds zero or one
            // entries.
            ipv6Addresses.Add(
                new IPv6Address
                {
                    Address = eth.IPv6Address!,
                    PrefixLength = (int)eth.IPv6PrefixLen,
                });
        }

        string hostName = string.Empty;

        // The converter gives no host name, so the first monitoring interface already recorded in
        // BaseObject with an IPv4 address lends its Hostname. At start-up the converter ports are
        // loaded before the first local scan, so they get an empty host name unless such an
        // interface is already present.
        foreach (string monitoringInterface in NetworkConnector.Control.InternalNetworkConnectorToInterfaceId().Where(NetworkConnectorUtils.IsNotR5InterfaceId))
        {
            if (this.BaseObject.NetworkInterfacesStatuses.TryGetValue(monitoringInterface, out EthernetInterfaceStatus? monitoringStatus))
            {
                if (!string.IsNullOrWhiteSpace(monitoringStatus?.IPv4Address?.Address))
                {
                    hostName = monitoringStatus.Hostname;
                    break;
                }
            }
        }

        // Converter ports are always reported with an MTU of 1500, whatever the port actually
        // uses.
        const int mtu = 1500;

        return new EthernetInterfaceStatus
        {
            Name = eth.Name,
            InterfaceID = eth.Name,
            OperationalStatus = eth.IsConnected ? OperationalStatus.Up : OperationalStatus.Down,
            Hostname = hostName,
            MTU = mtu,
            IPv4Address = !hasIpv4 ? null : new IPv4Address
            {
                Address = eth.IPv4Address!,
                NetMask = eth.IPv4Netmask!,
            },
            Ipv4Gateway = eth.IPv4Gateway!,
            LinkSpeed = eth.LinkSpeed.ToString(),
            Ipv6Gateway = eth.IPv6Gateway!,
            IpConfig = ipConfig,
            IPv6Addresses = ipv6Addresses,
            PhysicalAddress = eth.MacAddress.ToFormattedString(),
        };
    }

    private bool ProcessUpdateCipStatus(NetworkInterface interfaceStatus)
    {
        // The lan0 filter here matches the one used when the ports are first loaded, so lan0 never
        // enters the dictionary.
        if (interfaceStatus.Name != Lan0) // Omitting lan0 as it's virtual
        {
            IDictionary<string, EthernetInterfaceStatus> newValues = this.BaseObject.NetworkInterfacesStatuses.ToDictionary();

            EthernetInterfaceStatus networkEth = this.CipStatusToNetworkStatus(interfaceStatus);
            newValues[networkEth.Name] = networkEth;

            // Read from the current BaseObject before it is replaced, so this is the port's
            // previous record, or null for a new port.
            EthernetInterfaceStatus? oldValues = this.BaseObject.NetworkInterfacesStatuses.GetValueOrDefault(networkEth.Name);

            this.BaseObject = this.BaseObject with
            {
                NetworkInterfacesStatuses = new ReadOnlyDictionary<string, EthernetInterfaceStatus>(newValues),
            };

            this.SignalInternalDataChanged(this, DataOperation.Update, networkEth, oldValues);
        }

        // Always true, so converter updates are always completed with Success.
        return true;
    }

    /// <summary>
    /// The returned task is discarded because event handlers cannot await it; the scan outcome is
    /// not observed here.
    /// </summary>
    private void OnNetworkChanged(object? sender, EventArgs e) => _ = this.NetworkChangedHandler();

    private Task<OperationOutcome> NetworkChangedHandler()
    {
        // The scan of all interfaces runs on the calling thread before the entry is queued; only
        // the merge into BaseObject happens in ProcessConsumption.
        return this.EnqueueItem(
            new NetworkStatusChangeEntry { NetworkStatus = this.PopulateMonitoringInterfaces(System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces(), IPGlobalProperties.GetIPGlobalProperties()) }, NetworkStatusPriority.NetworkChange);
    }

    /// <summary>
    /// Defines a network status change entry.
    /// </summary>
    protected class NetworkStatusChangeEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets the network status values.
        /// </summary>
        public Dictionary<string, EthernetInterfaceStatus> NetworkStatus { get; init; } = new();
    }

    /// <summary>
    /// Defines a intern status change entry.
    /// </summary>
    protected class ConvertIpStatusChangedEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets the updated interface status.
        /// </summary>
        public required NetworkInterface InterfaceStatus { get; init; }
    }
}
