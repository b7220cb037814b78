/*
 * Exposes mDNS and LLMNR discovery settings to callers as DTOs, kept in step with an internal
 * settings manager. The constructor subscribes to the manager's change event and caches the valid
 * discovery methods and the accessible modes of each. It then loads both settings caches, which
 * adapterLock guards. Updates go to the manager, with the allowed interfaces taken from the
 * control interface. Change events refresh the matching cache and raise it again through
 * PublicDataChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppService.Controllers.Extensions;
using AppService.Network;
using AppService.NetworkDiscoverySettings;
using FrameworkExt;
using Microsoft.Extensions.Logging;
using InternalTypes.Device;
using InternalTypes.Discovery;
using InternalTypes.Network;
using SignalR.Events;

namespace AppService.Controllers;

public class NetworkDiscoverySettingsAdapter : INetworkDiscoverySettingsAdapter, IPublicDataEventSource
{
    /// <summary>
    /// Prefix for each log message this class writes.
    /// </summary>
    private static string AdapterTag => "[Adapter/Settings/Discovery]";

    private readonly object adapterLock = new object();

    private readonly ILogger logger;
    private readonly INetworkDiscoverySettingsManager manager;
    private readonly INetworkControlInterfaceManagerGetters controlNetworkInterface;

    /// <summary>
    /// Built once in the constructor with one entry per valid method, and not refreshed afterwards.
    /// </summary>
    private readonly Dictionary<NetworkDiscoveryMethod, List<NetworkDiscoveryMode>> availableModesByMethod = new();
    private readonly List<NetworkDiscoveryMethod> validDiscoveryMethods;

    private NetworkDiscoverySettings llmnrDiscoverySettings = new();
    private NetworkDiscoverySettings mdnsDiscoverySettings = new();

    public NetworkDiscoverySettingsAdapter(
        ILogger<NetworkDiscoverySettingsAdapter> logger,
        INetworkDiscoverySettingsManager manager,
        INetworkControlInterfaceManagerGetters controlInterface)
    {
        this.logger = logger;
        this.manager = manager;

        this.manager.InternalDataChanged += InternalDataChangedHandler;

        controlNetworkInterface = controlInterface;

        validDiscoveryMethods = this.manager.ValidDiscoveryMethods
            .Select(m => m.ToPublicDeviceClientType())
            .ToList();

        foreach (var m in validDiscoveryMethods)
            availableModesByMethod[m] = this.manager.GetAccessibleClientDiscModes(m.ToInternalDeviceDiscoveryMethod())
                .Select(m2 => m2.ToPublicDiscoverMode())
                .ToList();

        InitCache();

        logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
    }

    #region IAdapter implementation

    public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

    /// <summary>
    /// Returns the cached instance itself, not a copy; the lock only guards reading the reference,
    /// which a change event may replace.
    /// </summary>
    public NetworkDiscoverySettings LlmnrDiscoverySettings
    {
        get
        {
            lock (adapterLock)
                return llmnrDiscoverySettings;
        }
    }

    public NetworkDiscoverySettings MdnsDiscoverySettings
    {
        get
        {
            lock (adapterLock)
                return mdnsDiscoverySettings;
        }
    }

    public List<NetworkDiscoveryMethod> ValidDiscoveryMethods
    {
        get
        {
            lock (adapterLock)
                return new List<NetworkDiscoveryMethod>(validDiscoveryMethods);
        }
    }

    #endregion IAdapter implementation

    #region UIAdapterSetters implementation

    public Task<OperationOutcome> UpdateClientSettingsAsync(
        NetworkDiscoverySettings newSettings,
        NetworkDiscoveryMethod discoMethod)
    {
        // The with expression overwrites any AllowedNetworkInterfaceNames from the converted
        // settings with the control interface's ids, keeping only those for which
        // IsNotR5InterfaceId is true.
        return manager.UpdateClientSettingsAsync(newSettings.ToInternal(discoMethod) with
        {
            AllowedNetworkInterfaceNames = controlNetworkInterface.ControlInterface
                .InternalNetworkConnectorToInterfaceId()
                .Where(x => x.IsNotR5InterfaceId())
                .ToList()
        });
    }

    public List<NetworkDiscoveryMode> AccessibleClientDiscModes(
        NetworkDiscoveryMethod method)
    {
        // Throws KeyNotFoundException for a method that was not valid at construction, and returns
        // the cached list itself, so changes made by the caller alter the cache.
        return availableModesByMethod[method];
    }

    #endregion UIAdapterSetters implementation

    private void InitCache()
    {
        lock (adapterLock)
        {
            mdnsDiscoverySettings = manager.MdnsSettings.ToDTO();
            llmnrDiscoverySettings = manager.LlmnrSettings.ToDTO();
        }
    }

    private void UpdatePublicData(object newValue)
    {
        lock (adapterLock)
        {
            // Update cache
            if (newValue is not DeviceDiscoverySettings newRawValue)
                return;

            // MDNS is tested first, so settings with both flags set update only the mDNS cache;
            // with neither flag set, nothing changes and a warning is logged.
            if (newRawValue.Method.HasFlag(DeviceDiscoveryMethod.MDNS))
            {
                mdnsDiscoverySettings = newRawValue.ToDTO();
            }
            else if (newRawValue.Method.HasFlag(DeviceDiscoveryMethod.LLMNR))
            {
                llmnrDiscoverySettings = newRawValue.ToDTO();
            }
            else
            {
                logger.LogWarning("{AdapterTag} No method set for DiscoverySettings {Settings}",
                    AdapterTag, newRawValue);
            }
        }
    }

    private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation op, object rawData)> args)
    {
        var (op, rawData) = args.Value;

        // Any payload that is not DeviceDiscoverySettings, null included, is logged and dropped
        // without an event.
        if (rawData is not DeviceDiscoverySettings newDiscoSettingsMethod)
        {
            logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        UpdatePublicData(rawData);

        // Uses the same flag order as UpdatePublicData and reads the freshly updated cache after
        // the lock is released; when neither flag is set, no event is raised.
        if (newDiscoSettingsMethod.Method.HasFlag(DeviceDiscoveryMethod.MDNS))
        {
            PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation op, object rawData)>((op, mdnsDiscoverySettings)));
        }
        else if (newDiscoSettingsMethod.Method.HasFlag(DeviceDiscoveryMethod.LLMNR))
        {
            PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation op, object rawData)>((op, llmnrDiscoverySettings)));
        }
    }
}
