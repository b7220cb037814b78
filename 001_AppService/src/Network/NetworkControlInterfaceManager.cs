/*
 * Keeps track of which network connector serves as the device's control interface, stores that
 * choice in a JSON file store, and points nginx at that interface's IPv4 address. Initialization
 * loads the stored connector, defaulting it to Control when unset, configures nginx once, and
 * subscribes to network status changes so nginx is reconfigured later when needed. A change
 * request is checked synchronously, then applied in a background task. That task updates
 * mDNS/LLMNR client settings, nginx and the system control interfaces, and saves the connector
 * only if every step succeeded. nginx updates from all three paths are serialized by one lock.
 */
using System.Collections.Generic;
using System.Linq;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Network;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using AppService.Managers;
using OperationalStatus = System.Net.NetworkInformation.OperationalStatus;
using AppService.NetworkDiscoverySettings;

namespace AppService.Network;

#pragma warning disable IDE1006

public class NetworkControlInterfaceManager : ManagerBase<NetworkControlInterfaceData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, INetworkControlInterfaceManager, INetworkControlInterfaceManagerGetters,
    INetworkControlInterfaceManagerSetters
{
    /// <summary>
    /// Source of BaseObject at startup; written again only after a control interface change has
    /// fully succeeded.
    /// </summary>
    private readonly IFileStore<NetworkControlInterfaceData>        persistedSettings;
    private readonly INetworkDiscoverySettingsManagerSetters        networkDiscoveryManagerSetters;
    private readonly INetworkDiscoverySettingsManagerGetters        networkDiscoveryManagerGetters;
    private readonly INetworkStatusManager                          networkStatus;
    private readonly INetworkSettingsManager                        networkSettings;
    private readonly INginxProvider                                 nginxProvider;
    /// <summary>
    /// Initialization, the status-change handler and the background change task can all call
    /// SetNginxConfiguration on different threads, so this lock keeps their nginx updates from
    /// interleaving.
    /// </summary>
    private readonly object                                         nginxConfigLock = new();

    /// <summary>
    /// Wait applied in the background task before any change step runs, so the caller's request
    /// returns before the network is reconfigured.
    /// </summary>
    private static readonly int     ControlInterfaceDelayInMs = 500;

    public NetworkControlInterfaceManager(ILoggerFactory loggerFactory, IFileStoreFactory fileStoreFactory, INetworkDiscoverySettingsManagerSetters networkDiscoveryManagerSetters,
        INetworkDiscoverySettingsManagerGetters networkDiscoveryManagerGetters,
        INetworkStatusManager networkStatus,
        INetworkSettingsManager networkSettings,
        INginxProvider nginxProvider) : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        persistedSettings                        = fileStoreFactory.Create<NetworkControlInterfaceData>("controlnetwork-settings.json", System.TimeSpan.FromMilliseconds(1500));
        this.networkDiscoveryManagerSetters      = networkDiscoveryManagerSetters;
        this.networkDiscoveryManagerGetters      = networkDiscoveryManagerGetters;
        this.networkStatus                       = networkStatus;
        this.networkSettings                     = networkSettings;
        this.nginxProvider       = nginxProvider;
    }

    #region IManager

    protected override string ManagerTag => "[Settings/ControlNetwork]";

    public override System.Threading.Tasks.Task<OperationOutcome> InitializeManagerAsync()
    {
        // Only the first call has effects; later calls return AlreadyInitialized without reloading
        // settings or subscribing to the event a second time.
        if (!InitDone)
        {
            // Read the settings from the persisted file store
            BaseObject = persistedSettings.Value;

            // An unset connector (the enum default) falls back to Control and that default is
            // written back to the store, so later starts read it directly.
            if (ControlInterface == default(NetworkConnector))
            {
                var newSettings = persistedSettings.Value with { ControlConnector = NetworkConnector.Control };
                persistedSettings.Value = newSettings;
                BaseObject              = newSettings;
            }

            // A connector maps to several interface ids; the first id that is not an R5 id is
            // treated as the Linux interface nginx and the other settings are bound to.
            var    interfaceIds           = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(ControlInterface);
            string linuxControlInterface = interfaceIds.FirstOrDefault(NetworkConnectorUtils.IsNotR5InterfaceId);
            // Subscribing before the lookup below means a missing interface at startup can still
            // be configured later through UpdateNginxConfigFile, and initialization still reports
            // Success in that case.
            networkStatus.InternalDataChanged += UpdateNginxConfigFile;
            if (linuxControlInterface != null && networkStatus.TryGetInterfaceStatus(linuxControlInterface, out var interfaceStatus))
            {
                SetNginxConfiguration(interfaceStatus);
            }
            else
            {
                Logger.LogError("{ManagerTag} Cannot set network control interface to {NetworkControlInterface} during initialization: Interface not found", ManagerTag, linuxControlInterface);
            }

            InitDone = true;
            Logger.LogInformation("{ManagerTag} Initialized successfully.", ManagerTag);
            return System.Threading.Tasks.Task.FromResult(OperationOutcome.Success);
        }

        return System.Threading.Tasks.Task.FromResult(OperationOutcome.AlreadyInitialized);
    }

    // This method tries to set control interface and returns the outcome of the request
    public OperationOutcome DispatchSetControlInterface(NetworkConnector newControlNetworkConnector)
    {
        // Compares against the stored connector, so asking for the current one makes no change and
        // reports Duplicate.
        if (BaseObject.ControlConnector == newControlNetworkConnector)
        {
            Logger.LogInformation("{ManagerTag} Control network connector already configured as {NetworkControlConnector}.", ManagerTag, newControlNetworkConnector);
            return OperationOutcome.Duplicate;
        }

        var interfaceIds       = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(newControlNetworkConnector);
        string linuxControlInterface = interfaceIds.FirstOrDefault(NetworkConnectorUtils.IsNotR5InterfaceId);
        // Becomes an empty string when the connector has no R5 id; that empty name is then used
        // for the up-check below.
        string r5Interface        = interfaceIds.FirstOrDefault(NetworkConnectorUtils.IsR5InterfaceId) ?? string.Empty;
        
        //1. Verify that the new control interfaces exist and are up
        if (linuxControlInterface == null ||  !networkStatus.TryGetInterfaceStatus(linuxControlInterface, out var linuxInterfaceStatus))
        {
            Logger.LogError("{ManagerTag} Cannot set network control interface to {NetworkControlInterface}: Interface not found", ManagerTag, linuxControlInterface);
            return OperationOutcome.InterfaceNotFound;
        }
        // Unless the new control interface is avio2net, the matching R5 interface must be up
        if (linuxControlInterface != "avio2net")
        {
            // The R5 interface must both exist and report Up; a Linux interface that exists but is
            // down still passes the earlier check.
            if (!networkStatus.TryGetInterfaceStatus(r5Interface, out var EthernetInterfaceStatus) || EthernetInterfaceStatus.OperationalStatus != OperationalStatus.Up)
            {
                Logger.LogError("{ManagerTag} Cannot set network control interface to {NetworkControlInterface}: Interface is not up", ManagerTag, linuxControlInterface);
                return OperationOutcome.InterfaceNotUp;
            }
        }

        //2. Async Update settings in the system and propagate the changes
        System.Threading.Tasks.Task.Run(async () =>
        {
            // Exceptions are caught and logged here because nothing awaits this task; its result
            // is never returned to the caller.
            try
            {
                await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromMilliseconds(ControlInterfaceDelayInMs));
                //2.1 Update the network discovery client notification settings to be used in the control connector 
                var mdnsClientNotificationSettings = networkDiscoveryManagerGetters.MdnsSettings;
                var llmnrClientNotificationSettings = networkDiscoveryManagerGetters.LlmnrSettings;
                var discoveryResponses = new List<OperationOutcome>();
                // Each settings record is copied with its allowed interface list replaced by just
                // the new Linux interface; every other field keeps its current value.
                discoveryResponses.Add(await networkDiscoveryManagerSetters.UpdateClientSettingsAsync(mdnsClientNotificationSettings with { AllowedNetworkInterfaceNames = new() { linuxControlInterface }}));
                discoveryResponses.Add(await networkDiscoveryManagerSetters.UpdateClientSettingsAsync(llmnrClientNotificationSettings with { AllowedNetworkInterfaceNames = new() { linuxControlInterface }}));

                // Every step runs even if an earlier one failed, so a failure does not roll back
                // steps that already succeeded; the outcome is only judged afterwards.
                discoveryResponses.Add(SetNginxConfiguration(linuxInterfaceStatus));
                discoveryResponses.Add(await networkSettings.SetControlInterfacesAsync(new() { linuxControlInterface }));

                // The first failing step decides the outcome; a failure is logged and the
                // connector is not saved.
                var outcome = discoveryResponses.Any(x => x.IsFailure()) ? discoveryResponses.First(x => x.IsFailure()) : OperationOutcome.Success;
                if (outcome.IsFailure())
                {
                    Logger.LogError("{ManagerTag} Cannot set control interface to {ConnectorId} ({InterfaceName}): {Outcome}", ManagerTag, newControlNetworkConnector, linuxControlInterface, outcome);
                    return;
                }

                //3. Update settings in the file store and base object to change the control network connector
                persistedSettings.Value = BaseObject = BaseObject with { ControlConnector = newControlNetworkConnector };

                // Listeners are notified only after both the store and BaseObject hold the new
                // connector.
                SignalInternalDataChanged(this, DataOperation.Update, BaseObject);
                Logger.LogInformation("{ManagerTag} Successfully set control interface to {ConnectorId} ({InterfaceName}).", ManagerTag, newControlNetworkConnector, linuxControlInterface);
            }
            catch (System.Exception exc)
            {
                Logger.LogError(exc, "{ManagerTag} An error was encountered when attempting to change the control interface.", ManagerTag);
            }
        });

        // Success here only means the checks passed and the change was queued; failures in the
        // background steps are only logged.
        return OperationOutcome.Success;
    }

    /// <summary>
    /// Default record used before InitializeManagerAsync replaces it with the stored settings.
    /// </summary>
    protected override NetworkControlInterfaceData InitBaseObject() =>
        new NetworkControlInterfaceData();

    /// <inheritdoc />
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry) { }

    #endregion

    /// <summary>
    /// Reads the connector from BaseObject, so before initialization it reflects the default
    /// record, not the stored one.
    /// </summary>
    public NetworkConnector ControlInterface => BaseObject.ControlConnector;

    /// <summary>
    /// Runs on every network status data change and ignores the event arguments. It reapplies nginx
    /// only when nginx is not running or when none of the connector's interface ids appear in
    /// nginx's latest exclusive addresses. For example, ids {X, Y} against addresses {Z} trigger a
    /// reconfigure, while {X} overlapping {X, Z} with nginx running does nothing.
    /// </summary>
    private void UpdateNginxConfigFile(object sender, EventArgs<(DataOperation op, object data)> args)
    {
        var controlInterfaces = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(ControlInterface);
        // if no matching between the control interfaces and the nginx configurations or nginx is not running, we need to update the nginx configuration
        if (!nginxProvider.LatestExclusiveAddresses.Intersect(controlInterfaces).Any() || !nginxProvider.IsServiceRunning)
        {
            string linuxControlInterface = controlInterfaces.FirstOrDefault(NetworkConnectorUtils.IsNotR5InterfaceId);
            // Missing interfaces only produce a warning; the next status change will try again.
            if (linuxControlInterface == null || !networkStatus.TryGetInterfaceStatus(linuxControlInterface, out var interfaceStatus))
            {
                Logger.LogWarning("{ManagerTag} Cannot update network control interface to {NetworkControlInterface}: Interface not found", ManagerTag, linuxControlInterface);
                return;
            }
            SetNginxConfiguration(interfaceStatus);
        }
    }

    /// <summary>
    /// Builds the listen list from the interface's IPv4 address alone. An interface without one
    /// yields an empty list, which is still passed to nginx. The provider's bool result is turned
    /// into Success or NginxConfigurationError.
    /// </summary>
    private OperationOutcome SetNginxConfiguration(EthernetInterfaceStatus interfaceStatus)
    {
        lock (this.nginxConfigLock)
        {
            var nginxAddresses = new List<string>() ;
            var ipv4           = interfaceStatus.IPv4Address?.Address;
            if (ipv4 != null)
            {
                nginxAddresses.Add(ipv4);
            }

            var r = nginxProvider.SetListeningAddresses(nginxAddresses);
            return r ? OperationOutcome.Success : OperationOutcome.NginxConfigurationError;
        }
    }
}

#pragma warning restore IDE1006
