/*
 * Keeps the device's network settings in one NetworkSettingsData record that joins the netplan
 * ethernets (A53Configuration), the interfaces set through the CIP provider (R5Configuration), the
 * hostname and the IGMP control. Initialization must run first. It reads and normalizes the
 * netplan YAML, writes it back and starts watching the file, then reads the R5 settings and keeps
 * them as the startup snapshot that reboot decisions compare against. Public setters only wrap a
 * request in a queue entry. ProcessConsumption then sends each known entry type to a Process
 * method, which persists the change, replaces BaseObject with a new copy, signals observers and
 * completes the entry's TaskCompletionSource.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using AppService.Managers;
using AppService.Network.Managers;
using AppService.Reboot;
using AutoMapper;
using ConvertIP;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Network;
using LinuxExt;
using LinuxExt.FileOperation;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using YamlDotNet.Core;
using YamlDotNet.RepresentationModel;

namespace AppService.Network;

/// <summary>
/// Class which contains the Network Settings R5.
/// Handles settings retrieval, set operations and monitors the netplan file to listen to external changes.
/// </summary>
public class NetworkSettingsManager : ManagerBase<NetworkSettingsData, NetworkSettingsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, INetworkSettingsManager, INetworkSettingsManagerGetters, INetworkSettingsManagerSetters
{
    /// <summary>
    /// Used both as the executable name for 'netplan apply' and as a folder name in the fallback
    /// development paths built in the constructor and in BuildFileSystemWatcher.
    /// </summary>
    private const string NetplanCommand = "netplan";
    private const string NetplanParameters = "apply";

    private readonly ILinuxProcessControlProvider linuxProcess;
    private readonly IMapper mapper;
    private readonly INetworkStatusManagerGetters networkStatus;
    private readonly ICipNetworkProvider cipNetworkProvider;
    private readonly INetworkConfigurationSerializerProvider networkConfigurationSerializer;
    private readonly IFileSystemOperationProvider fileSystemOperationProvider;
    private readonly IRebootListenerProvider rebootListenerProvider;
    private readonly ILinuxHostnameProvider linuxHostnameProvider;
    private readonly IConvertIP convertIP;
    /// <summary>
    /// Read only by ProcessSetIgmpSettings, to refuse IGMPv3 on a Transmitter.
    /// </summary>
    private readonly DeviceData.IDeviceStatusGetters deviceStatus;
    /// <summary>
    /// These three fields are set once, by InitializeR5InterfacesSettings after a successful R5
    /// read. The hostname, IGMP and R5 interface setters compare against them to tell the reboot
    /// listener whether the current values differ from those at startup. Until that read succeeds,
    /// the hostname is empty and the interface dictionary is empty.
    /// </summary>
    private IgmpControl initialIgmpControl;
    private string initialHostname = string.Empty;
    private Dictionary<string, EthernetInterfaceConfig> initialInterfaceConfigs = new Dictionary<string, EthernetInterfaceConfig>();

    /// <summary>
    /// The path of the netplan configuration file for the network settings. 
    /// Should be '/etc/netplan/00-installer-config.yaml' on a standard device.
    /// It can be different in case of a development in windows environment.
    /// </summary>
    protected string NetplanConfigFilePath { get; set; } = string.Empty;

    /// <summary>
    /// Creates the network settings manager.
    /// </summary>
    public NetworkSettingsManager(ILoggerFactory loggerFactory, ILinuxProcessControlProvider linuxProcess, IMapper mapper,
        INetworkStatusManagerGetters networkStatus,
        ICipNetworkProvider cipNetworkProvider,
        INetworkConfigurationSerializerProvider networkConfigurationSerializer,
        IFileSystemOperationProvider fileSystemOperationProvider,
        IRebootListenerProvider rebootListenerProvider,
        ILinuxHostnameProvider hostnameProvider,
        IConvertIP convertIP,
        DeviceData.IDeviceStatusGetters deviceStatus,
        string netplanConfigPath = "/etc/netplan/00-installer-config.yaml") : base(new BasicImplementationQueue<NetworkSettingsPriority, ManagerEntry<OperationOutcome>>(loggerFactory), loggerFactory)
    {
    
        this.linuxProcess = linuxProcess;
        this.mapper = mapper;
        this.networkStatus = networkStatus;
        this.cipNetworkProvider = cipNetworkProvider;
        this.networkConfigurationSerializer = networkConfigurationSerializer;
        this.fileSystemOperationProvider = fileSystemOperationProvider;
        this.rebootListenerProvider = rebootListenerProvider;
        this.linuxHostnameProvider = hostnameProvider;
        this.convertIP = convertIP;
        this.deviceStatus = deviceStatus;
        

        // When the standard netplan file is absent, this falls back to
        // windows-dev-config/netplan/config.yaml under the current directory. That fallback is not
        // checked here; BuildFileSystemWatcher, when it runs, switches to yet another path if this
        // file is also missing.
        NetplanConfigFilePath = fileSystemOperationProvider.File.Exists(netplanConfigPath) ? 
            netplanConfigPath : 
            Path.Combine(fileSystemOperationProvider.Directory.GetCurrentDirectory(), "windows-dev-config", NetplanCommand, "config.yaml");
    }

    /// <summary>
    /// Gets the current hostname of the device.
    /// </summary>
    public string Hostname => linuxHostnameProvider.CurrentHostname;

    #region Properties
    
    /// <summary>
    /// Extracts all the network interfaces of the device where NTP is enabled.
    /// </summary>
    public ReadOnlyCollection<string> NtpEnabledInterfaces =>
        new(BaseObject.A53Configuration.Ethernets.Where(v => (v.Value.Dhcp4Overrides?.UseNtp ?? false) || (v.Value.Dhcp6Overrides?.UseNtp ?? false)).Select(v => v.Key).ToList());
    
    /// <summary>
    /// Contains all the network interfaces of the device, including the ones with default configuration.
    /// </summary>
    public ReadOnlyDictionary<string, EthernetInterfaceConfig> AllNetworkInterfaceSettings => 
        new(BaseObject.A53Configuration.Ethernets.Concat(BaseObject.R5Configuration).GroupBy(x => x.Key).ToDictionary(g => g.Key, g => g.First().Value));

    /// <summary>
    /// Tells if the client should be allowed to send IGMP queries
    /// </summary>
    public IgmpControl IgmpControl => BaseObject.IgmpControl;
    

    /// <inheritdoc />
    protected override string ManagerTag => "[Settings/Network]";

    /// <summary>
    /// Used to know if the netplan configuration file has been changed from outside the app.
    /// </summary>
    protected IFileSystemWatcherWrapper? NetplanWatcher { get; set; }

    #endregion
    
    /// <inheritdoc />
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        // Passing null makes InitializeNetplanInterfacesSettings build a watcher on the real
        // netplan file; the overload below lets a caller inject its own.
        return InitializeManagerAsync(null);
    }

    public Task<OperationOutcome> InitializeManagerAsync(IFileSystemWatcherWrapper? watcher)
    {
        // Runs only once: when InitDone is already set, it returns NoOperation without touching
        // any state.
        if (!InitDone)
        {
            // Netplan settings are loaded before R5 settings, and both loads run even when the
            // first fails, so the R5 data and hostname are still read. When both fail, the netplan
            // failure is the one returned.
            var operationResult = InitializeNetplanInterfacesSettings(watcher);
            //R5 interface is instantiated after so R5 settings are accordingly to R5
            var r5Result = InitializeR5InterfacesSettings();
            
            // Fired before the results are checked, so observers are initialized even when one of
            // the two loads failed.
            FireFirstEventToInitializeObserver();
            
            if (operationResult.IsFailure())
            {
                Logger.LogError("{ManagerTag} Error when initializing netplan network interfaces: {Error}", ManagerTag, operationResult);
                return Task.FromResult(operationResult);
            }

            if (r5Result.IsFailure())
            {
                Logger.LogError("{ManagerTag} Error when initializing R5 network interfaces: {Error}", ManagerTag, r5Result);
                return Task.FromResult(r5Result);
            }
            
            Logger.LogTrace("{ManagerTag} Network settings successfully initialized", ManagerTag);

            return Task.FromResult(OperationOutcome.Success);
        }

        Logger.LogTrace("{ManagerTag} Network settings already initialized", ManagerTag);
        return Task.FromResult(OperationOutcome.NoOperation);
    }

    /// <summary>
    /// Gets the settings of a network interface. It can come for netplan configuration or local settings. R5 adapters are excluded
    /// </summary>
    /// <param name="interfaceName">The Network Interface to be modified/retrieved. It's the OS name, so it either starts with "lan" (on Transmitter) or "eth" (on Receiver).</param>
    /// <param name="config">The settings for this Network Interface.</param>
    /// <returns>True when settings were found.</returns>
    public bool TryGetInterfaceSettings(string interfaceName, [NotNullWhen(true)] out EthernetInterfaceConfig? config)
    {
        // A netplan entry takes precedence over an R5 entry with the same name.
        config = BaseObject.A53Configuration.Ethernets.GetValueOrDefault(interfaceName) ??
                 BaseObject.R5Configuration.GetValueOrDefault(interfaceName);
        return config is not null;
    }

    /// <summary>
    /// Asynchronous, changes the settings of the network interface.
    /// </summary>
    /// <param name="netParams">The parameters of the interface.</param>
    /// <param name="interfaceName">The OS Name of the target interface.</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    public async Task<OperationOutcome> SetNetworkInterfaceSettingsAsync(EthernetInterfaceConfig netParams, string interfaceName)
    {
        var settingsQueueEntry = new NetworkInterfaceSettingsChangeEntry(netParams, interfaceName);

        // The change itself is made by ProcessConsumption when this entry is consumed; this method
        // only builds and enqueues it.
        return await EnqueueItem(settingsQueueEntry, NetworkSettingsPriority.ChangeSettings);
    }

    /// <summary>
    /// Asynchronous, changes the device networks hostname to the specified one.
    /// </summary>
    /// <param name="newHostname">The new hostname of the device.</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    public async Task<OperationOutcome> SetHostnameAsync(string newHostname)
    {
        var hostnameQueueEntry = new HostnameChangeEntry(newHostname);

        return await EnqueueItem(hostnameQueueEntry, NetworkSettingsPriority.ChangeSettings);
    }

    /// <summary>
    /// Asynchronous, sets the network interfaces on which NTP server should be enabled.
    /// </summary>
    /// <param name="interfaces">list of network interfaces on which NTP should be enabled</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    public async Task<OperationOutcome> SetControlInterfacesAsync(List<string> interfaces)
    {
        var settingsQueueEntry = new ControlInterfacesChangedEntry(interfaces);

        return await EnqueueItem(settingsQueueEntry, NetworkSettingsPriority.ChangeSettings);
    }

    /// <summary>
    /// Asynchronous, sets the IGMP control so the transmitter is or isn't allowed to send IGMPv3 queries to the network
    /// </summary>
    /// <param name="controlSetting">Should the IGMP Queries be enabled.</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    public Task<OperationOutcome> SetIgmpAsync(IgmpControl controlSetting)
    {
        var entry = new IgmpEntry(controlSetting);

        return EnqueueItem(entry, NetworkSettingsPriority.ChangeSettings);
    }

    /// <summary>
    /// Enqueues a request to apply the network settings changes.
    /// </summary>
    protected void ApplyNetworkSettings()
    {
        // The returned task is not awaited, so the caller does not wait for the entry to be
        // consumed.
        var settingsQueueEntry = new NetworkSettingsApplyEntry();
        EnqueueItem(settingsQueueEntry, NetworkSettingsPriority.ApplySettings);
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // The handler is detached and events are switched off before base disposal, so file
        // changes stop enqueuing work.
        if (NetplanWatcher != null)
        {
            NetplanWatcher.EnableRaisingEvents = false;
            NetplanWatcher.Changed -= OnFileChanged;
        }
        
        base.Dispose(disposing);
    }

    /// <inheritdoc />
    protected override NetworkSettingsData InitBaseObject()
    {
        // Starts empty; InitializeManagerAsync fills the netplan, R5, hostname and IGMP parts.
        return new NetworkSettingsData();
    }

    /// <inheritdoc />
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
    {
        if (entry?.Value is NetworkInterfaceSettingsChangeEntry settingsChangedEntry)
        {
            var (netParams, interfaceOsName) = settingsChangedEntry.Infos;
            
            OperationOutcome processResult;
            // Interfaces unknown to the network status manager are rejected with
            // UnsupportedParameters before any file or provider is touched.
            if(!networkStatus.AllInterfaceStatuses.ContainsKey(interfaceOsName))
            {
                Logger.LogWarning("{ManagerTag} Interface {InterfaceName} is not present on the device.", ManagerTag, interfaceOsName);
                processResult = OperationOutcome.UnsupportedParameters;
            }
            else
            {
                // Names recognized as R5 interface ids go to the CIP provider; all others are
                // written to the netplan file and applied with netplan.
                processResult = NetworkConnectorUtils.IsR5InterfaceId(interfaceOsName) ?
                    ProcessConvertIpInterfaceChanged(interfaceOsName, netParams) :
                    ProcessNetplanInterfaceChanged(interfaceOsName, netParams);
            }

            if (processResult.IsSuccess())
                Logger.LogTrace("{QueueEntryType} Settings changed for interface {InterfaceName}",
                    nameof(NetworkInterfaceSettingsChangeEntry), interfaceOsName);
            else
                Logger.LogError("{QueueEntryType} Network settings change failed for interface {InterfaceName}. Error: {Error}",
                    nameof(NetworkInterfaceSettingsChangeEntry), interfaceOsName, processResult);

            // Completing the source hands the outcome to whatever awaits this entry; each known
            // branch below does the same with its own result.
            settingsChangedEntry.TaskCompletionSource.SetResult(processResult);
        }
        else if (entry?.Value is HostnameChangeEntry hostnameEntry)
        {
            var processResult = ProcessHostnameChanged(hostnameEntry.NewHostname);

            if (processResult.IsSuccess())    
                Logger.LogTrace("{QueueEntryType} Network Settings Changed", nameof(HostnameChangeEntry));
            else
                Logger.LogError("{QueueEntryType} Network settings Change failed. Error: {ReturnCode}", nameof(HostnameChangeEntry), processResult);

            hostnameEntry.TaskCompletionSource.SetResult(processResult);
        }
        else if (entry?.Value is ControlInterfacesChangedEntry ntpEnabledInterfacesEntry)
        {
            var processResult = ProcessControlInterfacesChanged(ntpEnabledInterfacesEntry.Interfaces);

            if (processResult.IsSuccess())
                Logger.LogTrace("{QueueEntryType} Network Time Settings Changed", nameof(ControlInterfacesChangedEntry));
            else
                Logger.LogError("{QueueEntryType} Network Time settings Change failed. Error: {ReturnCode}", nameof(ControlInterfacesChangedEntry), processResult);

            ntpEnabledInterfacesEntry.TaskCompletionSource.SetResult(processResult);
        }
        else if (entry?.Value is IgmpEntry setIgmpEntry)

        {
            Logger.LogTrace("{ManagerTag} IGMP changed event.", ManagerTag);
            
            var result = ProcessSetIgmpSettings(setIgmpEntry.ControlSetting);
            
            setIgmpEntry.TaskCompletionSource.SetResult(result);
        }
        else
        {
            // With a null entry or a null value this only logs, and nothing is completed.
            Logger.LogError("{ControllerTag} Unknown action request {QueueEntryType} - no processing done !", ManagerTag, entry?.Value?.GetType().Name ?? "null");
            entry?.Value?.TaskCompletionSource.SetResult(OperationOutcome.UnsupportedParameters);
        }
    }

    /// <summary>
    /// Tries to change the device hostname.
    /// </summary>
    /// <param name="hostname">requested hostname</param>
    /// <returns><see cref="OperationOutcome"/></returns>
    protected OperationOutcome ProcessHostnameChanged(string hostname)
    {
        // Null and empty names are rejected; no other validation of the name is done here.
        if (string.IsNullOrEmpty(hostname))
        {
            Logger.LogError("Cannot set empty hostname.");
            return OperationOutcome.NullDataPassed;
        }

        // The comparison ignores case, so changing 'Device' to 'device' counts as no change and
        // returns NoOperation.
        if (string.Equals(Hostname, hostname, StringComparison.OrdinalIgnoreCase)) // No need to process, hostname already set.
            return OperationOutcome.NoOperation;

        // The R5 side is written first; if that write fails, the Linux hostname and BaseObject
        // stay unchanged.
        if (!cipNetworkProvider.WriteHostname(hostname))
        {
            Logger.LogError("{ManagerTag} Failed to set hostname on R5.", ManagerTag);
            return OperationOutcome.Error;
        }
        else
        {
            linuxHostnameProvider.SetHostname(hostname);

            // The reboot flag is true only while the new name differs, case-sensitively, from the
            // startup hostname. Example: startup 'rx-1', set to 'rx-2' passes true; setting 'rx-1'
            // again passes false.
            rebootListenerProvider.SignalRebootNeeded(nameof(BaseObject.Hostname), hostname != initialHostname);
                
            // BaseObject is replaced by a copy rather than mutated, and observers then receive the
            // new hostname string.
            BaseObject = BaseObject with { Hostname = hostname };

            SignalInternalDataChanged(this, DataOperation.Add, hostname);
        }
        
        // Success is returned only when the R5 write succeeded.
        return OperationOutcome.Success;        
    }

    /// <summary>
    /// Sets the network interfaces on which NTP server should be enabled.
    /// </summary>
    /// <param name="interfaces">list of network interfaces on which NTP should be enabled</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    protected OperationOutcome ProcessControlInterfacesChanged(List<string> interfaces)
    {
        // An empty list is refused with ListTooSmall and leaves every interface unchanged.
        if (interfaces.Count == 0)
        {
            Logger.LogInformation("{ManagerTag} No interfaces to enable NTP on, interface list is empty.", ManagerTag);
            return OperationOutcome.ListTooSmall;
        }

        var networkConfiguration = BaseObject.A53Configuration;
        // Works on a copy of the ethernets dictionary. Requested names that are not netplan
        // ethernets are ignored, and R5 ids are skipped.
        var updatedEthernetsConfiguration = new Dictionary<string, EthernetInterfaceConfig>(networkConfiguration.Ethernets);
        foreach (var interfaceCommandId in networkConfiguration.Ethernets.Keys.Where(NetworkConnectorUtils.IsNotR5InterfaceId))
        {
            // One flag drives NTP, DNS and domains together for both DHCP families. Example: with
            // ethernets eth0 and eth1 and the request ['eth1'], eth1 gets all three set true and
            // eth0 gets all three set false.
            bool useNtp = interfaces.Contains(interfaceCommandId);

            var previousNetworkInterfaceConfig = networkConfiguration.Ethernets[interfaceCommandId];
            // Missing override blocks are created with the interface's route metric; existing
            // blocks keep their other fields, including their route metric.
            EthernetInterfaceConfig newNetworkInterfaceConfig = previousNetworkInterfaceConfig with
            {
                Dhcp4Overrides = (previousNetworkInterfaceConfig?.Dhcp4Overrides is null) ? new DhcpOverrides
                {
                    UseNtp = useNtp, UseDns = useNtp, UseDomains = useNtp,
                    RouteMetric = NetworkConnectorUtils.GetRouteMetricForInterface(interfaceCommandId)
                }
                    : previousNetworkInterfaceConfig.Dhcp4Overrides with
                {
                    UseNtp = useNtp, UseDns = useNtp, UseDomains = useNtp
                },
                Dhcp6Overrides = (previousNetworkInterfaceConfig?.Dhcp6Overrides is null) ? new DhcpOverrides
                {
                    UseNtp = useNtp, UseDns = useNtp, UseDomains = useNtp,
                    RouteMetric = NetworkConnectorUtils.GetRouteMetricForInterface(interfaceCommandId)
                }
                    : previousNetworkInterfaceConfig.Dhcp6Overrides with
                {
                    UseNtp = useNtp, UseDns = useNtp, UseDomains = useNtp
                }
            };
            
            updatedEthernetsConfiguration[interfaceCommandId] = newNetworkInterfaceConfig;
        }
        
        // BaseObject is replaced before the file is written, so the in-memory state already holds
        // the new flags when SaveFileContent runs.
        BaseObject = BaseObject with {A53Configuration = networkConfiguration with { Ethernets = new Dictionary<string, EthernetInterfaceConfig>(updatedEthernetsConfiguration) } };

        var serializedNetplanConfiguration = networkConfigurationSerializer.Serialize(new NetplanConfiguration
        {
            Network = BaseObject.A53Configuration
        });
        
        // Each rewritten interface is signalled with its new configuration.
        foreach (var kv in updatedEthernetsConfiguration.Where(kv => NetworkConnectorUtils.IsNotR5InterfaceId(kv.Key)))
            SignalInternalDataChanged(this, DataOperation.Add, 
                new EthernetInterfaceConfigJsonSerializable(kv.Key, kv.Value));

        // No netplan apply runs here; the outcome returned is that of the file write.
        return SaveFileContent(serializedNetplanConfiguration);
    }

    /// <summary>
    /// Process the request to change the network interfaces settings for the interface supplied in parameters.
    /// </summary>
    /// <param name="interfaceOsName">target interface os name (eth0, lan0, etc.)</param>
    /// <param name="netParams">The requested network interface settings.</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    protected OperationOutcome ProcessNetplanInterfaceChanged(string interfaceOsName, EthernetInterfaceConfig? netParams)
    {
        // A null request changes nothing and is reported as ListTooSmall.
        if (netParams is null)
        {
            Logger.LogInformation("{ManagerTag} No settings to configure for interface {InterfaceName}.", ManagerTag, interfaceOsName);
            return OperationOutcome.ListTooSmall;
        }
        
        // The current configuration is kept so it can be written back if netplan apply fails.
        var oldConfiguration = new NetplanConfiguration { Network = BaseObject.A53Configuration};
        // Any DHCP overrides in the request are replaced with blocks that carry the interface's
        // current NTP/DNS choice, so that choice survives an address change.
        var currentInterfaceConfiguration = ConfigureDhcpOverrides(netParams, interfaceOsName);
            
        var networkSettings = new Dictionary<string, EthernetInterfaceConfig>(BaseObject.A53Configuration.Ethernets)
        {
            [interfaceOsName] = currentInterfaceConfiguration
        };
        
        // The new configuration holds only the ethernets dictionary, with the target entry
        // replaced or added.
        var newConfiguration = new NetplanConfiguration
        {
            Network = new NetworkConfiguration 
            { 
                Ethernets = networkSettings
            }
        };
        
        var serializedNetplanConfiguration = networkConfigurationSerializer.Serialize(newConfiguration);

        var saveResult = SaveFileContent(serializedNetplanConfiguration);
        
        if (saveResult.IsSuccess())
        {
            // netplan apply runs as a separate process; any non-zero exit code counts as failure.
            var applyResult = linuxProcess.Execute(NetplanCommand, NetplanParameters, ProcessStartType.SeparateProcess, out _, false, out _, null);

            // On failure, the previous YAML is written back and BaseObject is left as it was, so
            // memory and file both keep the old settings.
            if (applyResult != 0)
            {
                Logger.LogTrace("{QueueEntryType} Failed to apply network settings changes. \"{Command} {CommandArgs}\" command returned : {ReturnCode}",
                    nameof(NetworkSettingsApplyEntry), NetplanCommand, NetplanParameters, applyResult);

                // revert to old configuration  
                SaveFileContent(networkConfigurationSerializer.Serialize(oldConfiguration));
                return OperationOutcome.Error;
            }

            // State and observers are updated only after apply has succeeded; observers receive
            // the parameters as passed in.
            BaseObject = BaseObject with { A53Configuration = newConfiguration.Network };
            SignalInternalDataChanged(this, DataOperation.Add, new EthernetInterfaceConfigJsonSerializable(interfaceOsName, netParams));
            
            Logger.LogTrace("{QueueEntryType} Network settings changes successfully applied for interface {InterfaceNAme}", nameof(NetworkSettingsApplyEntry), interfaceOsName);
            return OperationOutcome.Success;
        }

        return saveResult;
    }

    /// <summary>
    /// Process the request to change the network interfaces settings for the interface supplied in parameters.
    /// </summary>
    /// <param name="interfaceOsName">target interface os name (lan1, lan2, wan, etc.)</param>
    /// <param name="netParams">The requested network interface settings.</param>
    /// <returns><see cref="OperationOutcome"/> indicating the status of the queue entry.</returns>
    protected OperationOutcome ProcessConvertIpInterfaceChanged(string interfaceOsName, EthernetInterfaceConfig netParams)
    {
        // The config is converted to the provider's DTO and written in one call. If the write
        // reports false, nothing else changes and Error is returned.
        var cipDto = netParams.ToCipDto(interfaceOsName);
        bool result = cipNetworkProvider.WriteNetworkSettings(cipDto);
        
        if (result)
        {
            // A new dictionary is built, so the startup snapshot in initialInterfaceConfigs, which
            // refers to the earlier dictionary, is not modified.
            var r5Settings = new Dictionary<string, EthernetInterfaceConfig>(BaseObject.R5Configuration)
            {
                [interfaceOsName] = netParams
            };
            
            BaseObject = BaseObject with { R5Configuration = r5Settings };

            SignalInternalDataChanged(this, DataOperation.Add, new EthernetInterfaceConfigJsonSerializable(interfaceOsName, netParams));
            
            // Stays true while the R5 settings still match the startup snapshot; its negation is
            // what goes to the reboot listener.
            bool rebootSituationCalculated = true;  
            
            // A different number of interfaces from startup counts as a change without further
            // checks.
            if (r5Settings.Count != initialInterfaceConfigs.Count)
                rebootSituationCalculated = false;

            else
            {
                foreach (var kv in r5Settings)
                {
                    // Only lan1 and lan2 are compared, so a change to any other R5 interface alone
                    // leaves the flag true.
                    if (kv.Key is "lan1" or "lan2")
                    {
                        // A missing startup entry, or a switch between DHCP and static, counts as
                        // a change. For static entries, addresses are compared with ContentEqual,
                        // nameservers as sets and routes as sets of their Via values. Two null
                        // route lists match, but a null list does not match a non-null one.
                        if (!initialInterfaceConfigs.TryGetValue(kv.Key, out var initialInterface))
                            rebootSituationCalculated = false;
                        else if (initialInterface.Dhcp4 != kv.Value.Dhcp4)
                            rebootSituationCalculated = false;
                        else if (initialInterface.Dhcp4 == false)
                        {
                            // Null nameservers count as an empty set. Example: startup [a, b]
                            // against a request of [b, a] matches; startup null against []
                            // matches; [a, b] against [a] sets a reboot.
                            var initialNameservers = initialInterface.Nameservers?.Addresses?.ToHashSet() ?? new HashSet<string>();
                            var newNameservers = kv.Value.Nameservers?.Addresses?.ToHashSet() ?? new HashSet<string>();

                            if (!initialInterface.Addresses.ContentEqual(kv.Value.Addresses) ||
                                !newNameservers.SetEquals(initialNameservers) ||
                                (initialInterface.Routes != null || kv.Value.Routes != null) &&
                                (initialInterface.Routes == null || kv.Value.Routes == null ||
                                 !new HashSet<string>(initialInterface.Routes.Select(x => x.Via)).SetEquals(new HashSet<string>(kv.Value.Routes.Select(x => x.Via)))))
                                rebootSituationCalculated = false;
                        }
                    }

                    if (!rebootSituationCalculated)
                        break;
                }
            }
            
            // Passes true when a reboot is needed, and false when the settings match the startup
            // ones again.
            rebootListenerProvider.SignalRebootNeeded("Network", !rebootSituationCalculated);
        }

        if (!result)
            return OperationOutcome.Error;
        
        return OperationOutcome.Success;
    }

    /// <summary>
    /// Take the file content and save it to the concerned file
    /// </summary>
    /// <param name="content"> The value to save </param>
    /// <returns> OperationOutcome </returns>
    private OperationOutcome SaveFileContent(string content)
    {
        // The .tmp copy sits next to the netplan file and exists only while the write runs. Any
        // leftover copy is removed first, so the copy has no existing target.
        var backupPath = NetplanConfigFilePath + ".tmp";
        
        // Save a backup in case of write errors or errors on file watching. 
        if (fileSystemOperationProvider.File.Exists(backupPath))
            fileSystemOperationProvider.File.Delete(backupPath);

        fileSystemOperationProvider.File.Copy(NetplanConfigFilePath, backupPath);
        
        // Exceptions from copy, write or delete are not caught here.
        // InitializeNetplanInterfacesSettings catches them; the queue processing methods let them
        // through.
        fileSystemOperationProvider.File.WriteAllText(NetplanConfigFilePath, content);

        fileSystemOperationProvider.File.Delete(backupPath);

        return OperationOutcome.Success;
    }

    /// <summary>
    /// Called on a file changed event. Applies the network settings.
    /// </summary>
    private void OnFileChanged(object sender, FileSystemEventArgs args)
    {
        // Runs on the watcher's event and only enqueues an apply entry, without waiting for it to
        // be processed.
        ApplyNetworkSettings();
    }

    /// <summary>
    /// If the configured file is missing, this creates a netplan folder and an empty config.yaml
    /// under the current directory. It then redirects NetplanConfigFilePath there, so later saves
    /// use that file.
    /// </summary>
    private FileSystemWatcher BuildFileSystemWatcher()
    {
        if(!fileSystemOperationProvider.File.Exists(NetplanConfigFilePath))
        {
            var netplanDirectory = Path.Combine(fileSystemOperationProvider.Directory.GetCurrentDirectory(), NetplanCommand);
            fileSystemOperationProvider.Directory.CreateDirectory(netplanDirectory);
            var netplanFile = Path.Combine(netplanDirectory, "config.yaml");
            if (!fileSystemOperationProvider.File.Exists(netplanFile))
                fileSystemOperationProvider.File.Create(netplanFile);
            NetplanConfigFilePath = netplanFile;
        }

        var folderPath = Path.GetDirectoryName(NetplanConfigFilePath) ?? string.Empty;
            
        // Watches the file's directory, filtered to the file's name, for size, last-write and
        // creation-time changes. Events stay off until the caller sets EnableRaisingEvents.
        var watcher = new FileSystemWatcher(folderPath)
        {
            Filter = Path.GetFileName(NetplanConfigFilePath),
            NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime
        };
        
        return watcher;
    }
    
    /// <summary>
    /// Both override blocks are rebuilt. NTP and DNS flags come from the interface's existing
    /// netplan entry, taking Dhcp4Overrides first, then Dhcp6Overrides, else false; UseDomains
    /// follows UseDns and RouteMetric is recomputed. Example: existing Dhcp4Overrides null and
    /// Dhcp6Overrides.UseNtp true gives UseNtp true in both new blocks.
    /// </summary>
    private EthernetInterfaceConfig ConfigureDhcpOverrides(EthernetInterfaceConfig newSettings, string interfaceName)
    {
        EthernetInterfaceConfig networkInterfaceResult = newSettings;

        var existingNetworkConfig = BaseObject.A53Configuration.Ethernets.GetValueOrDefault(interfaceName);

        bool useNtp = existingNetworkConfig?.Dhcp4Overrides?.UseNtp ?? existingNetworkConfig?.Dhcp6Overrides?.UseNtp ?? false;
        bool useDns = existingNetworkConfig?.Dhcp4Overrides?.UseDns ?? existingNetworkConfig?.Dhcp6Overrides?.UseDns ?? false;

        networkInterfaceResult = networkInterfaceResult with
        {
            Dhcp4Overrides = new DhcpOverrides
            {
                UseNtp = useNtp,
                UseDns = useDns,
                UseDomains = useDns,
                RouteMetric = NetworkConnectorUtils.GetRouteMetricForInterface(interfaceName)
            },
            Dhcp6Overrides = new DhcpOverrides
            {
                UseNtp = useNtp,
                UseDns = useDns,
                UseDomains = useDns,
                RouteMetric = NetworkConnectorUtils.GetRouteMetricForInterface(interfaceName)
            }
        };

        return networkInterfaceResult;
    }

    /// <summary>
    /// A YAML failure returns before any watcher is attached, leaving the netplan part of
    /// BaseObject at its default.
    /// </summary>
    private OperationOutcome InitializeNetplanInterfacesSettings(IFileSystemWatcherWrapper? watcher)
    {
        try
        {
            var deserializationResult = networkConfigurationSerializer.Deserialize(fileSystemOperationProvider.File.ReadAllText(NetplanConfigFilePath));
            BaseObject = BaseObject with { A53Configuration = deserializationResult.Network ?? new NetworkConfiguration() };
        }
        catch (YamlException e)
        {
            Logger.LogError(e, "{ManagerTag} Error when deserializing.", ManagerTag);
            return OperationOutcome.NetworkSettingsInitDeserializationFailed;
        }

        // The watcher is attached and enabled before the normalized file is written below, so that
        // write can itself raise a change notification.
        watcher ??= new FileSystemWatcherWrapper(BuildFileSystemWatcher());
        watcher.Changed += OnFileChanged;
        watcher.EnableRaisingEvents = true;
        NetplanWatcher = watcher;

        var settings = new Dictionary<string, EthernetInterfaceConfig>(BaseObject.A53Configuration.Ethernets);
        
        // Interfaces reported by the status manager but absent from the file get a default entry:
        // DHCPv4 on, DHCPv6 off, no router advertisements, IPv4 link-local, and DNS and domains
        // off.
        foreach (var interfaceOsName in networkStatus.AllInterfaceStatuses.Keys.Where(NetworkConnectorUtils.IsNotR5InterfaceId))
        {
            if (!settings.ContainsKey(interfaceOsName))
            {
                settings[interfaceOsName] = new EthernetInterfaceConfig
                {
                    Dhcp4 = true,
                    Dhcp6 = false,
                    Dhcp4Overrides = new DhcpOverrides
                    {
                        UseDns = false,    
                        UseDomains = false,
                        RouteMetric = NetworkConnectorUtils.GetRouteMetricForInterface(interfaceOsName)
                    },
                    AcceptRa = false,
                    LinkLocal = new YamlSequenceNode("ipv4")
                };
            }
        }

        // Every entry gets its Dhcp4Overrides RouteMetric recomputed. The DNS/domains-true
        // defaults here apply only to file entries that had no Dhcp4Overrides, because the entries
        // added above already carry overrides.
        foreach (var interfaceOsName in settings.Keys.ToList())
        {
            settings[interfaceOsName] = settings[interfaceOsName] with
            {
                Dhcp4Overrides = (settings[interfaceOsName].Dhcp4Overrides ?? new DhcpOverrides 
                                  { 
                                      UseDns = true, 
                                      UseDomains = true,
                                  }
                              ) with { RouteMetric = NetworkConnectorUtils.GetRouteMetricForInterface(interfaceOsName) }
            };
        }
        
        var previousNetworkConfiguration = BaseObject.A53Configuration;
        BaseObject = BaseObject with {A53Configuration = previousNetworkConfiguration with { Ethernets = settings } };
        
        try
        {
            // The normalized configuration is written back even when nothing changed. A failure
            // here is returned after BaseObject has already been updated.
            var serializedNetworkConfiguration = networkConfigurationSerializer.Serialize(new NetplanConfiguration
            {
                Network = BaseObject.A53Configuration
            });

            SaveFileContent(serializedNetworkConfiguration);
        }
        catch (YamlException e)
        {
            Logger.LogError(e,"{ManagerTag} Serialization error.", ManagerTag);
            return OperationOutcome.NetworkSettingsInitSerializationFailed;
        }
        catch (Exception e)
        {
            Logger.LogError(e,"{ManagerTag} Unknown error occurred when persisting settings.", ManagerTag);
            return OperationOutcome.Error;
        }

        // Observers receive every netplan ethernet, but only once the save has succeeded.
        foreach (var kv in BaseObject.A53Configuration.Ethernets)
            SignalInternalDataChanged(this, DataOperation.Add, new EthernetInterfaceConfigJsonSerializable(kv.Key, kv.Value));
            
        return OperationOutcome.Success;
    }

    private OperationOutcome InitializeR5InterfacesSettings()
    {
        // One call returns the interfaces, the hostname and the IGMP setting. If it fails, nothing
        // below runs and the startup snapshot keeps its defaults.
        if (cipNetworkProvider.TryReadNetworkSettings(out var dtoInterfaces, out var currentHostname, out var currentIgmpControl))
        {
            var r5NetworkSettings = new Dictionary<string, EthernetInterfaceConfig>();
            
            foreach (var dtoInterface in dtoInterfaces)
            {
                if (dtoInterface.Name == "lan0")
                    continue; // Technical interface
                
                var newSetting = NetworkSettingsExtension.ToNetworkConfig(dtoInterface);
                
                r5NetworkSettings[dtoInterface.Name] = newSetting;
                
                // Observers receive the bare config here, not the name-carrying wrapper used by
                // the other methods.
                SignalInternalDataChanged(this, DataOperation.Add, newSetting);
            }

            // If the hostname on R5 is set to localhost, the linux hostname won't be override since it may be a real
            // user defined hostname of the device.
            if (currentHostname == "localhost" || string.IsNullOrEmpty(currentHostname) || linuxHostnameProvider.CurrentHostname != currentHostname)
            {
                // The Linux hostname wins: it is pushed through both the CIP provider and
                // ConvertIP, and only the ConvertIP result is checked.
                cipNetworkProvider.WriteHostname(linuxHostnameProvider.CurrentHostname);
                if (!convertIP.SetHostname(Hostname))
                    Logger.LogError("{ManagerTag} Error when initializing hostname on R5.", ManagerTag);
            }
            
            // R5 values are stored only after the hostname sync, and then captured as the startup
            // snapshot for reboot decisions.
            BaseObject = BaseObject with 
            { 
                Hostname = linuxHostnameProvider.CurrentHostname,
                R5Configuration = r5NetworkSettings,
                IgmpControl = mapper.Map<IgmpControl>(currentIgmpControl)
            };
        
            initialHostname = BaseObject.Hostname;
            initialIgmpControl = BaseObject.IgmpControl;
            initialInterfaceConfigs = BaseObject.R5Configuration;
            
            return OperationOutcome.Success;
        }

        Logger.LogError("{ManagerTag} Error when trying to read the R5 network settings.", ManagerTag);
        return OperationOutcome.NetworkSettingsR5InitFailed;
    }

    private OperationOutcome ProcessSetIgmpSettings(IgmpControl control)
    {
        // Checked before the comparison with the current value, so IGMPv3 on a Transmitter is
        // always refused.
        if (deviceStatus.OperationalModeStatus == OperationalMode.Transmitter && control == IgmpControl.IGMPv3)
        {
            Logger.LogInformation("{ManagerTag} IGMPv3 can't be configured on a Transmitter device.", ManagerTag);
            return OperationOutcome.UnsupportedParameters;
        }
        
        // Update Igmp only when update is done in R5
        if (control == BaseObject.IgmpControl)
        {
            Logger.LogInformation("{ManagerTag} IGMP setting is already configured to {IgmpControl}.", ManagerTag, control);
            return OperationOutcome.NoOperation;
        }
        
        // The internal enum is mapped to the provider's enum through AutoMapper before writing.
        var cipIgmpControl = mapper.Map<ConvertIP.Types.IgmpControl>(control);

        if (cipNetworkProvider.WriteIgmpControl(cipIgmpControl))
        {
            // A reboot is flagged only while the value differs from the one read at startup.
            rebootListenerProvider.SignalRebootNeeded("Igmp", control != initialIgmpControl);
            
            BaseObject = BaseObject with { IgmpControl = control };

            SignalInternalDataChanged(this, DataOperation.Add, control);

            return OperationOutcome.Success;
        }
        Logger.LogError("{ManagerTag} Failed to set IGMP setting to {IgmpControl} on R5.", ManagerTag, cipIgmpControl);
        return OperationOutcome.Error;
    }

    /// <summary>
    /// Adapts a FileSystemWatcher to IFileSystemWatcherWrapper by re-raising its Changed events as
    /// its own. With a null watcher, it never raises events by itself: EnableRaisingEvents reads
    /// false and ignores writes, and FireEvent is the only way to raise Changed.
    /// </summary>
    protected class FileSystemWatcherWrapper : IFileSystemWatcherWrapper
    {
        private readonly FileSystemWatcher? watcher;

        public FileSystemWatcherWrapper(FileSystemWatcher? watcher)
        {
            this.watcher = watcher;
            if (watcher != null)
                watcher.Changed += (sender, args) => Changed?.Invoke(sender, args);
        }

        public event FileSystemEventHandler? Changed;

        public bool EnableRaisingEvents
        {
            get => watcher?.EnableRaisingEvents ?? false;
            set
            {
                if (watcher != null)
                    watcher.EnableRaisingEvents = value;
            }
        }
        
        /// <summary>
        /// Raises Changed directly, with this wrapper as sender and an empty path, without any file
        /// change.
        /// </summary>
        public void FireEvent()
        {
            Changed?.Invoke(this, new FileSystemEventArgs(WatcherChangeTypes.Changed, string.Empty, null));
        }
    }
    
    #region Queue entries

    /// <summary>
    /// Class storing information needed to process NetworkInterfaceSettingChanged Queue entries.
    /// </summary>
    protected class NetworkInterfaceSettingsChangeEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Carries the requested config, which may be null, and the target OS interface name;
        /// ProcessConsumption reads them back as a tuple.
        /// </summary>
        public NetworkInterfaceSettingsChangeEntry(EthernetInterfaceConfig? netParams, string interfaceOsName)
        {
            Infos = (netParams, interfaceOsName);
        }

        public (EthernetInterfaceConfig? netParams, string interfaceOsName) Infos { get; private set; }
    }
    
    /// <summary>
    /// Class storing information needed to process HostnameChangeEntry Queue entries.
    /// </summary>
    protected class HostnameChangeEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Holds the requested name as given; validation happens in ProcessHostnameChanged.
        /// </summary>
        public HostnameChangeEntry(string hostname)
        {
            NewHostname = hostname;
        }

        public string NewHostname { get; private set; }
    }

    /// <summary>
    /// Class storing information needed to process NtpEnabledInterfaces Queue entries.
    /// </summary>
    protected class ControlInterfacesChangedEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Stores the caller's list reference without copying it, so the list is read only when the
        /// entry is processed.
        /// </summary>
        public ControlInterfacesChangedEntry(List<string> interfaces)
        {
            Interfaces = interfaces;
        }

        public List<string> Interfaces { get; private set; }
    }
    
    /// <summary>
    /// Carries no data; ApplyNetworkSettings enqueues it at ApplySettings priority.
    /// </summary>
    protected class NetworkSettingsApplyEntry : ManagerEntry<OperationOutcome>
    {
        
    }

    /// <summary>
    /// Carries the requested IGMP control through to ProcessSetIgmpSettings.
    /// </summary>
    protected class IgmpEntry : ManagerEntry<OperationOutcome>
    {
        public IgmpEntry(IgmpControl controlSetting)
        {
            ControlSetting = controlSetting;
        }

        public IgmpControl ControlSetting { get; init; }
    }

    #endregion

    /// <summary>
    /// Lets a caller of InitializeManagerAsync pass its own watcher and raise Changed through
    /// FireEvent without a real file.
    /// </summary>
    public interface IFileSystemWatcherWrapper
    {
        event FileSystemEventHandler Changed;
        bool EnableRaisingEvents { get; set; }
        void FireEvent();
    }
}
