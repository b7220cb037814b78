/*
 * Keeps the mDNS and LLMNR discovery settings in one record, persists that record to a JSON file
 * store, and pushes each change to the announcer provider and to the matching discovery client. On
 * initialization it loads the persisted settings, writing defaults drawn from the Control
 * connector's interfaces when the store holds default data, then applies mDNS first and LLMNR
 * second. Callers do not apply updates directly: UpdateClientSettingsAsync queues an entry, and
 * ProcessConsumption later applies it and completes the caller's task. Each applied change
 * replaces BaseObject with a with-copy, writes that record to the store and raises a Modify
 * data-change signal.
 */
using System.Collections.ObjectModel;
using AppService.Managers;
using AppService.Network;
using AutoMapper;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Discovery;
using InternalTypes.Network;
using LinuxExt.Interfaces;
using SignalR.Events;

namespace AppService.NetworkDiscoverySettings;

public class NetworkDiscoverySettingsManager
    : ManagerBase<NetworkDiscoverySettingsData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>,
        INetworkDiscoverySettingsManager
{
    private readonly INetworkStatusManagerGetters networkStatus;
    private readonly IFileStore<NetworkDiscoverySettingsData> persistedSettings;

    /// <summary>
    /// These are all the registered discovery client settings. The mDNS and LLMNR paths each take
    /// the first one that implements their interface, and they skip the client update when none
    /// does.
    /// </summary>
    private readonly IEnumerable<IDeviceDiscoveryClientSettings> deviceDiscoveryClientSettings;
    private readonly INetworkDiscoveryAnnouncerProvider networkDiscoveryAnnouncerProvider;

    private readonly IMapper mapper;

    /// <summary>
    /// This holds every DiscoveryMode value and is the full list that GetAccessibleClientDiscModes
    /// offers for mDNS.
    /// </summary>
    private readonly IList<DiscoveryMode> defaultNetworkDiscoveryModes = Enum.GetValues<DiscoveryMode>().ToList();

    public NetworkDiscoverySettingsManager(ILoggerFactory loggerFactory,
        IMapper mapper,
        IEnumerable<IDeviceDiscoveryClientSettings> deviceDiscoveryClientSettings,
        INetworkDiscoveryAnnouncerProvider networkDiscoveryAnnouncerProvider,
        INetworkStatusManagerGetters networkStatus,
        IFileStoreFactory fileStoreFactory) : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.mapper = mapper;
        this.persistedSettings = fileStoreFactory.Create<NetworkDiscoverySettingsData>(
            "network-discovery-settings.json", TimeSpan.FromMilliseconds(1500));
        this.networkStatus = networkStatus;
        this.deviceDiscoveryClientSettings = deviceDiscoveryClientSettings;
        this.networkDiscoveryAnnouncerProvider = networkDiscoveryAnnouncerProvider;
    }

    public DeviceDiscoverySettings MdnsSettings => this.BaseObject.MdnsSettings;

    public DeviceDiscoverySettings LlmnrSettings => this.BaseObject.LlmnrSettings;

    /// <summary>
    /// Enum.GetValues orders members by underlying value, so Skip(1) leaves out the lowest-valued
    /// method. A new list is built on each read.
    /// </summary>
    public ReadOnlyCollection<DeviceDiscoveryMethod> ValidDiscoveryMethods =>
        new(Enum.GetValues<DeviceDiscoveryMethod>().Skip(1).ToList());

    protected override string ManagerTag => "[Settings/Discovery]";

    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        // InitDone guards against repeat calls: only the first call applies settings, and later
        // calls return NoOperationNeeded.
        if (!this.InitDone)
        {
            // mDNS is initialized before LLMNR, and both steps read and may write the same
            // persisted record.
            this.InitializeMDNSClient();
            this.InitializeLLMNRClient();
            this.FireFirstEventToInitializeObserver();
            this.InitDone = true;
            this.Logger.LogInformation("{ManagerTag} Initialized successfully.", this.ManagerTag);
            return Task.FromResult(OperationOutcome.Success);
        }

        return Task.FromResult(OperationOutcome.NoOperationNeeded);
    }

    public Task<OperationOutcome> UpdateClientSettingsAsync(DeviceDiscoverySettings newSettings)
    {
        // This only queues the request. ProcessConsumption applies it on the manager's queue and
        // sets the result on this entry's TaskCompletionSource.
        var entry = new UpdateClientSettingsEntry { Settings = newSettings };
        return this.EnqueueItem(entry, DeviceEventsPriority.DeviceChange);
    }

    public ReadOnlyCollection<DiscoveryMode> GetAccessibleClientDiscModes(DeviceDiscoveryMethod clientType)
    {
        // For example, LLMNR gets Public and LinkLocal, and a method such as Unknown gets Public
        // only. The mDNS case reuses the shared field list, which is wrapped read-only so callers
        // cannot change it.
        var accessibleModes = clientType switch
        {
            DeviceDiscoveryMethod.MDNS => this.defaultNetworkDiscoveryModes,
            DeviceDiscoveryMethod.LLMNR => new List<DiscoveryMode>
                { DiscoveryMode.Public, DiscoveryMode.LinkLocal },
            _ => new List<DiscoveryMode> { DiscoveryMode.Public }
        };

        return new ReadOnlyCollection<DiscoveryMode>(accessibleModes);
    }

    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
    {
        // The entry or its Value may be null. Both cases fall to the default branch, where the
        // null-conditional calls then do nothing beyond the log line.
        switch (entry?.Value)
        {
            case UpdateClientSettingsEntry newEntry:
                var success = this.ProcessUpdateClientSettings(newEntry.Settings);
                // Only a Method of Unknown reports InvalidValue. Any other value reports Success,
                // even when neither branch ran.
                newEntry.TaskCompletionSource.SetResult(success ? OperationOutcome.Success : OperationOutcome.InvalidValue);
                break;
            default:
                this.Logger.LogError("{ControllerTag} Unknown action request {Entry} - no processing done !",
                    this.ManagerTag, entry);
                entry?.Value?.TaskCompletionSource?.SetResult(OperationOutcome.InvalidType);
                break;
        }
    }

    protected override NetworkDiscoverySettingsData InitBaseObject()
    {
        return new NetworkDiscoverySettingsData();
    }

    /// <summary>
    /// Each flag set in Method is handled on its own: announcer mode, client update, stored record
    /// and change signal. If Method carried both the MDNS and LLMNR bits, the same settings would
    /// be stored in both slots and signaled twice.
    /// </summary>
    private bool ProcessUpdateClientSettings(DeviceDiscoverySettings newSettings)
    {
        if (newSettings.Method.HasFlag(DeviceDiscoveryMethod.MDNS))
        {
            this.ProcessSetAnnouncerMode(newSettings.Method, newSettings.Mode, newSettings.AllowedNetworkInterfaceNames);

            var mDnsClient = deviceDiscoveryClientSettings.OfType<IMulticastDnsDiscoveryClientSettings>()
                .FirstOrDefault();

            // null is passed as the first Update argument, so only the interface list and the
            // Active flag come from the new settings.
            mDnsClient?.Update(null, newSettings.AllowedNetworkInterfaceNames, newSettings.Active);

            // The assignment runs right to left: BaseObject first gets the with-copy holding the
            // new mDNS settings, then the store receives that same record.
            this.persistedSettings.Value = this.BaseObject = this.BaseObject with { MdnsSettings = newSettings };
            this.SignalInternalDataChanged(this, DataOperation.Modify, newSettings);
        }

        if (newSettings.Method.HasFlag(DeviceDiscoveryMethod.LLMNR))
        {
            this.ProcessSetAnnouncerMode(newSettings.Method, newSettings.Mode, newSettings.AllowedNetworkInterfaceNames);

            var llmnrClient = deviceDiscoveryClientSettings.OfType<ILinkLocalMulticastAnnouncerSettings>()
                .FirstOrDefault();

            llmnrClient?.Update(null, newSettings.AllowedNetworkInterfaceNames, newSettings.Active);

            this.persistedSettings.Value = this.BaseObject = this.BaseObject with { LlmnrSettings = newSettings };
            this.SignalInternalDataChanged(this, DataOperation.Modify, newSettings);
        }

        return newSettings.Method != DeviceDiscoveryMethod.Unknown;
    }

    private bool ProcessSetAnnouncerMode(DeviceDiscoveryMethod deviceClient, DiscoveryMode newMode,
        List<string> affectedInterfaces)
    {
        // AutoMapper converts the app's method and mode enums to the LinuxExt enums that the
        // announcer provider takes; the interface list is passed unchanged.
        return this.networkDiscoveryAnnouncerProvider.SetMode(mapper.Map<LinuxExt.Types.DeviceDiscoveryMethod>(deviceClient),
            mapper.Map<LinuxExt.Types.DiscoveryMode>(newMode),
            affectedInterfaces);
    }

    #region Initializers

    private void InitializeMDNSClient()
    {
        // Defaults are written only when the store holds default data; otherwise the persisted
        // mDNS settings are used as they are.
        if (persistedSettings.Value.IsDefault())
        {
            // Default mDNS uses at most the first Control interface in status order, Private mode,
            // and starts active. With no such interface the list is empty.
            var mdnsAllowedInterfaces = GetNonR5ControlInterfaces().Take(1).ToList();

            var mdnsSettings = new DeviceDiscoverySettings
            {
                Method = DeviceDiscoveryMethod.MDNS,
                Mode = DiscoveryMode.Private,
                Active = true,
                AllowedNetworkInterfaceNames = mdnsAllowedInterfaces
            };

            this.persistedSettings.Value = this.persistedSettings.Value with { MdnsSettings = mdnsSettings };
        }

        // BaseObject's mDNS slot is taken from the store whether the defaults were just written or
        // loaded, so the two agree before the settings are applied.
        this.BaseObject = this.BaseObject with { MdnsSettings = this.persistedSettings.Value.MdnsSettings };

        this.ProcessSetAnnouncerMode(DeviceDiscoveryMethod.MDNS,
            this.BaseObject.MdnsSettings.Mode, this.BaseObject.MdnsSettings.AllowedNetworkInterfaceNames);

        var mDnsClient = deviceDiscoveryClientSettings.OfType<IMulticastDnsDiscoveryClientSettings>()
            .FirstOrDefault();

        mDnsClient?.Update(null, this.BaseObject.MdnsSettings.AllowedNetworkInterfaceNames,
            this.BaseObject.MdnsSettings.Active);

        this.SignalInternalDataChanged(this, DataOperation.Modify, this.BaseObject.MdnsSettings);
    }

    private void InitializeLLMNRClient()
    {
        if (persistedSettings.Value.IsDefault())
        {
            // Default LLMNR takes every Control interface that is not an R5 id, uses Public mode
            // and starts inactive.
            var allowedInterfaces = GetNonR5ControlInterfaces();

            var llmnrSettings = new DeviceDiscoverySettings
            {
                Method = DeviceDiscoveryMethod.LLMNR,
                Mode = DiscoveryMode.Public,
                Active = false,
                AllowedNetworkInterfaceNames = allowedInterfaces
            };

            this.persistedSettings.Value = this.persistedSettings.Value with { LlmnrSettings = llmnrSettings };
        }

        this.BaseObject = this.BaseObject with { LlmnrSettings = this.persistedSettings.Value.LlmnrSettings };

        this.ProcessSetAnnouncerMode(DeviceDiscoveryMethod.LLMNR,
            this.BaseObject.LlmnrSettings.Mode, this.BaseObject.LlmnrSettings.AllowedNetworkInterfaceNames);

        var llmnrClient = deviceDiscoveryClientSettings.OfType<ILinkLocalMulticastAnnouncerSettings>()
            .FirstOrDefault();

        // The interfaces and Active flag are read from the store here. They equal BaseObject's
        // LLMNR settings, which were just copied from it.
        llmnrClient?.Update(null,
            this.persistedSettings.Value.LlmnrSettings.AllowedNetworkInterfaceNames,
            this.persistedSettings.Value.LlmnrSettings.Active);

        this.SignalInternalDataChanged(this, DataOperation.Modify, this.BaseObject.LlmnrSettings);
    }

    /// <summary>
    /// Returns the interface names of the Control connector that are currently listed in the network status
    /// and are not R5 interface ids. They keep the order of AllInterfaceStatuses.
    /// </summary>
    private List<string> GetNonR5ControlInterfaces()
    {
        var networkInterfaceNames = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(
            NetworkConnector.Control);

        return this.networkStatus.AllInterfaceStatuses
            .Select(eth => eth.Key)
            .Where(networkInterfaceNames.Contains)
            .Where(NetworkConnectorUtils.IsNotR5InterfaceId)
            .ToList();
    }

    #endregion

    #region UpdateEntries

    /// <summary>
    /// This is the queue item for UpdateClientSettingsAsync. Settings must be set at construction,
    /// and the inherited TaskCompletionSource carries the outcome back to the caller.
    /// </summary>
    protected class UpdateClientSettingsEntry : ManagerEntry<OperationOutcome>
    {
        public required DeviceDiscoverySettings Settings { get; init; }
    }

    #endregion
}
