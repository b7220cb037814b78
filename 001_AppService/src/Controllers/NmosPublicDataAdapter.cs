/*
 * Maintains public snapshots of NMOS settings and status, built from a settings manager and a
 * status manager, and republishes their internal changes as PublicDataChanged events. Both
 * managers feed one handler. It refreshes the snapshots under adapterLock, then raises one event
 * for a status change or two for a settings change, because the enabled flag lives in both
 * snapshots. Snapshots are rebuilt as new objects rather than edited in place, so an object
 * already returned by a getter does not change afterwards. Writes go to the settings manager and
 * appear in the snapshots only once it reports them.
 */
using FrameworkExt;
using AppService.Nmos;
using InternalTypes.Device;
using InternalTypes.Nmos;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Controllers;

public class NmosPublicDataAdapter : INmosPublicDataAdapter, IPublicDataEventSource
{
    private readonly ILogger logger;
    private readonly INmosSettingsManager settingsManager;
    private readonly INmosStatusManager statusManager;

    /// <summary>
    /// Guards globalSettings and globalStatus; the getters, InitCache and UpdatePublicData take it.
    /// </summary>
    private readonly object adapterLock = new object();

    /// <summary>
    /// These empty defaults are overwritten by InitCache during construction.
    /// </summary>
    private NmosSettings globalSettings = new NmosSettings();
    private NmosStatus globalStatus = new NmosStatus();

    public NmosPublicDataAdapter(ILogger<NmosPublicDataAdapter> logger, INmosSettingsManager settingsManager, INmosStatusManager statusManager)
    {
        this.logger = logger;
        this.settingsManager = settingsManager;
        this.statusManager = statusManager;

        // Both managers share one handler; the payload's type, not the sender, selects what gets
        // updated.
        settingsManager.InternalDataChanged += InternalDataChangedHandler;
        statusManager.InternalDataChanged += InternalDataChangedHandler;

        // The cache is filled after subscribing; an update racing in on another thread waits on
        // adapterLock until this fill completes.
        InitCache(settingsManager, statusManager);

        logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
    }

    public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

    public NmosSettings GlobalSettings
    {
        get
        {
            lock (this.adapterLock)
            {
                return this.globalSettings;
            }
        }
    }

    public NmosStatus GlobalStatus
    {
        get
        {
            lock (this.adapterLock)
            {
                return this.globalStatus;
            }
        }
    }

    public Task<OperationOutcome> SetNmosSettingsAsync(NmosSettings newSettings)
    {
        // The public settings are split into the enabled flag plus internal node and registry
        // settings, the three arguments the manager takes.
        InternalTypes.Nmos.NmosNodeSettings newNodeSettings = newSettings.NodeSettings.ToInternal();
        InternalTypes.Nmos.NmosRegistryServerSettings newRegistrySettings = newSettings.RegistrySettings.ToInternal();
        return this.settingsManager.SetNmosSettingsAsync(newSettings.IsEnabled, newNodeSettings, newRegistrySettings);
    }

    //*********
    // Private
    //*********
    private static string AdapterTag
    {
        get { return "[Adapter/Settings/Nmos]"; }
    }

    private void InitCache(INmosSettingsManager settingsManager, INmosStatusManager statusManager)
    {
        lock (this.adapterLock)
        {
            var globalNodeSettings = settingsManager.NodeSettings.ToPublic();
            var globalRegistrySettings = settingsManager.RegistrySettings.ToPublic();
            var globalEnabled = settingsManager.IsEnabled;

            // IsEnabled comes from the settings manager and is copied into the status snapshot
            // below as well.
            this.globalSettings = new NmosSettings { IsEnabled = globalEnabled, NodeSettings = globalNodeSettings, RegistrySettings = globalRegistrySettings };

            var globalNodeStatus = statusManager.NmosNodeStatus.ToPublic();
            // Through the null-conditional calls, either service status stays null when the status
            // manager reports none.
            var globalRegistryStatus = new NmosRegistryStatus()
            {
                QueryService = this.statusManager.ConnectedNmosRegistryQueryStatus?.ToPublic(),
                RegistrationService = this.statusManager.ConnectedNmosRegistryRegistrationStatus?.ToPublic(),
            };
            var globalAvailableRegistryServers = this.statusManager.AvailableRegistryServers.ToPublic();

            this.globalStatus = new NmosStatus()
            {
                IsEnabled = globalEnabled,
                NodeStatus = globalNodeStatus,
                ConnectedRegistryStatus = globalRegistryStatus,
                AvailableServers = globalAvailableRegistryServers
            };
        }
    }

    /// <summary>
    /// Each branch converts one internal value and copies the other fields from the previous
    /// snapshot. Example: a new NmosNodeStatus yields a status with the new node status and the old
    /// enabled flag, registry status and server list. A value of any other type leaves both
    /// snapshots unchanged.
    /// </summary>
    private void UpdatePublicData(object newValue)
    {
        lock (this.adapterLock)
        {
            // Settings
            if (newValue is NmosSettingsData internalSettings)
            {
                var globalNodeSettings = internalSettings.NodeSettings.ToPublic();
                var globalRegistrySettings = internalSettings.RegistrySettings.ToPublic();
                var globalEnabled = internalSettings.IsEnabled;

                this.globalSettings = new NmosSettings { IsEnabled = globalEnabled, NodeSettings = globalNodeSettings, RegistrySettings = globalRegistrySettings };

                var oldGlobalNodeStatus = this.globalStatus.NodeStatus;
                var oldGlobalRegistryStatus = this.globalStatus.ConnectedRegistryStatus;
                var oldGlobalAvailableRegistryServers = this.globalStatus.AvailableServers;
                // The status snapshot keeps its other fields but takes the new enabled flag, so
                // settings and status agree on it.
                this.globalStatus = new NmosStatus()
                {
                    IsEnabled = globalEnabled,
                    NodeStatus = oldGlobalNodeStatus,
                    ConnectedRegistryStatus = oldGlobalRegistryStatus,
                    AvailableServers = oldGlobalAvailableRegistryServers
                };
            }
            // Node status
            else if (newValue is InternalTypes.Nmos.NmosNodeStatus internalNodeStatus)
            {
                var globalNodeStatus = internalNodeStatus.ToPublic();

                var oldGlobalEnabled = this.globalStatus.IsEnabled;
                var oldGlobalRegistryStatus = this.globalStatus.ConnectedRegistryStatus;
                var oldGlobalAvailableRegistryServers = this.globalStatus.AvailableServers;
                this.globalStatus = new NmosStatus()
                {
                    IsEnabled = oldGlobalEnabled,
                    NodeStatus = globalNodeStatus,
                    ConnectedRegistryStatus = oldGlobalRegistryStatus,
                    AvailableServers = oldGlobalAvailableRegistryServers
                };
            }
            // Connected registry status
            else if (newValue is InternalTypes.Nmos.NmosRegistryServerStatus internalRegistryStatus)
            {
                var globalRegistryStatus = internalRegistryStatus.ToPublic();

                var oldGlobalEnabled = this.globalStatus.IsEnabled;
                var oldGlobalNodeStatus = this.globalStatus.NodeStatus;
                var oldGlobalAvailableRegistryServers = this.globalStatus.AvailableServers;
                this.globalStatus = new NmosStatus()
                {
                    IsEnabled = oldGlobalEnabled,
                    NodeStatus = oldGlobalNodeStatus,
                    ConnectedRegistryStatus = globalRegistryStatus,
                    AvailableServers = oldGlobalAvailableRegistryServers
                };
            }
            // Available registry servers
            else if (newValue is List<NmosRegistryServerInformation> internalRegistryServers)
            {
                // The whole server list is replaced, not merged.
                var globalRegistryServers = internalRegistryServers.ToPublic();

                var oldGlobalEnabled = this.globalStatus.IsEnabled;
                var oldGlobalNodeStatus = this.globalStatus.NodeStatus;
                var oldGlobalRegistryStatus = this.globalStatus.ConnectedRegistryStatus;
                this.globalStatus = new NmosStatus()
                {
                    IsEnabled = oldGlobalEnabled,
                    NodeStatus = oldGlobalNodeStatus,
                    ConnectedRegistryStatus = oldGlobalRegistryStatus,
                    AvailableServers = globalRegistryServers
                };
            }
        }
    }

    // Data changed handlers
    //**********************
    private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
    {
        (DataOperation type, object? value) = args.Value;

        // This shouldn't happen in an event such as this.
        if (value is null)
        {
            // A null payload is logged and dropped; neither snapshot changes and no event is
            // raised.
            this.logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        // Update public data
        this.UpdatePublicData(value);

        // Notify event
        if (value is NmosSettingsData) // This is the only one that sends two events
        {
            // Settings events carry the whole public settings snapshot, not the internal value
            // that triggered them.
            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((type, this.globalSettings)));
            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((type, this.globalStatus))); // IsEnabled changed in status as well
        }
        else if (value is InternalTypes.Nmos.NmosRegistryServerStatus || value is List<InternalTypes.Nmos.NmosRegistryServerInformation> || value is InternalTypes.Nmos.NmosNodeStatus)
        {
            // Every status change publishes the whole status snapshot rather than only the part
            // that changed.
            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((type, this.globalStatus)));
        }
    }
}
