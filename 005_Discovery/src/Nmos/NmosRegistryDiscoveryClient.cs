/*
 * Keeps a thread-safe table of NMOS-discovered devices keyed by UUID and reports each change
 * through the DeviceUpdated event. UpdateSettings supplies the registry address and port. Start
 * builds an NmosWebSocketService whose callback, UpdateDeviceCallback, writes into the table, and
 * Stop tears that service down and empties the table. Two locks guard separate state: one covers
 * the service reference, the other the device table. An address must be set before Start can
 * succeed.
 */
using Discovery.Interfaces;
using Discovery.Types;
using InternalTypes.Nmos;
using Microsoft.Extensions.Logging;

namespace Discovery.Nmos;

public class NmosRegistryDiscoveryClient : IDeviceDiscoveryClient, IDeviceDiscoveryItem
{
    /// <summary>
    /// Guards webSocketService and is taken by Restart, Start, Stop and IsActive. C# monitors are
    /// reentrant, so Restart can hold it while Stop, Start and IsActive lock it again.
    /// </summary>
    private readonly object websocketServiceLock = new object();

    private readonly object devicesByUuidLock = new object();

    private readonly ILogger logger;

    private readonly IHttpClientProvider httpProvider;

    /// <summary>
    /// Keyed by device Uuid, and every read and write goes through devicesByUuidLock.
    /// </summary>
    private readonly Dictionary<string, Device> devicesByUuid = new Dictionary<string, Device>();

    /// <summary>
    /// Null whenever the client is not active, since IsActive is just this null check.
    /// </summary>
    private NmosWebSocketService webSocketService;

    /// <summary>
    /// Stays null until UpdateSettings receives a registry status, and goes back to null when the
    /// settings are cleared. Start refuses to run while it is null.
    /// </summary>
    private (string, int)? nmosServerAddressAndPort;
    
    public NmosRegistryDiscoveryClient(string name, ILoggerFactory loggerFactory, IHttpClientProvider httpProvider)
    {
        this.Name = name;
        this.logger = loggerFactory.CreateLogger<NmosRegistryDiscoveryClient>();
        this.httpProvider = httpProvider;
    }

    public event EventHandler<DeviceUpdatedEventArgs>? DeviceUpdated;
    
    public List<Device> Devices 
    { 
        get 
        { 
            lock (devicesByUuidLock)
            {
                // Returns a copy so callers can enumerate it while the callback keeps changing the
                // dictionary.
                return devicesByUuid.Values.ToList();
            } 
        } 
    }
    
    public string Name { get; }
    
    public bool IsActive
    {
        get
        { 
            lock (websocketServiceLock)
            {
                return webSocketService != null;
            }
        }
    }
    
    public void CleanUpDetectedDevices(TimeSpan expiredSince)
    {
        // Turns a relative age into an absolute cutoff; for example, an age of five minutes
        // removes devices last seen five or more minutes ago.
        CleanUpDetectedDevices(DateTimeOffset.Now - expiredSince);
    }

    /// <summary>
    /// Works in two passes under the lock: entries seen at or before the cutoff are dropped, then
    /// each survivor is replaced by the result of CleanIPAddressAndLastDetectionTime. Events are
    /// raised only after the lock is released, removals first. Every surviving device is reported
    /// as AddedOrUpdated whether or not it changed.
    /// </summary>
    public void CleanUpDetectedDevices(DateTimeOffset expiredSince)
    {
        List<Device> removedDeviceList = new List<Device>();

        List<Device> addedOrUpdatedDeviceList = new List<Device>();
        
        lock (devicesByUuidLock)
        {
            List<KeyValuePair<string, Device>> devicesToRemove = devicesByUuid.Where(i => i.Value.LastDetectionTime <= expiredSince).ToList();
            
            removedDeviceList.AddRange(devicesToRemove.Select(i => i.Value));
            
            foreach (string key in devicesToRemove.Select(i => i.Key))
            {
                devicesByUuid.Remove(key);
            }
            
            // A separate dictionary is built first because the original cannot be assigned to
            // while it is being enumerated.
            var cleanedUpDictionary = devicesByUuid.ToDictionary(key => key.Key, value => value.Value.CleanIPAddressAndLastDetectionTime(expiredSince));
            
            addedOrUpdatedDeviceList.AddRange(cleanedUpDictionary.Select(i => i.Value));
            
            foreach (var i in cleanedUpDictionary)
            {
                devicesByUuid[i.Key] = i.Value;
            }
        }
        
        foreach (Device i in removedDeviceList)
        {
            DeviceUpdated?.Invoke(this, new DeviceUpdatedEventArgs(i, Types.DeviceUpdateType.Removed));
        }
        
        foreach (Device i in addedOrUpdatedDeviceList)
        {
            DeviceUpdated?.Invoke(this, new DeviceUpdatedEventArgs(i, Types.DeviceUpdateType.AddedOrUpdated));
        }
    }
    
    public void Restart()
    {
        lock (websocketServiceLock)
        {
            Stop();
            Start();
        }
    }
    
    public bool Start()
    {
        // The service is built before the lock is taken and is thrown away unless it starts.
        NmosWebSocketService newNmosWebSocketService = new NmosWebSocketService(logger, UpdateDeviceCallback, httpProvider);

        lock (websocketServiceLock)
        {
            // Both conditions must hold. An active client falls through to the final return true,
            // and a missing address reaches the warning below.
            if (!IsActive && nmosServerAddressAndPort != null)
            {
                (string ipAddress, int port) = nmosServerAddressAndPort.Value;
            
                try
                {
                    // Blocks on the asynchronous start while holding the lock, so other callers of
                    // Start, Stop and IsActive wait until it completes.
                    if (newNmosWebSocketService.StartService(ipAddress, port).Result)
                    {
                        webSocketService = newNmosWebSocketService;
                        return true;
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Couldn't start service at address {Address}:{Port}.", ipAddress, port);
                    
                    return false;
                }
            }
            
            if (nmosServerAddressAndPort == null)
            {
                logger.LogWarning("{ClientName} Cannot start client: NMOS server address and port not set.", Name);
            
                return false;
            }
        }
        
        // Reached when the client is already active, so true does not prove a new service
        // started.
        return true;
    }
    
    public void Stop()
    {
        lock (websocketServiceLock)
        {
            if (IsActive)
            {
                webSocketService?.StopService();
            
                webSocketService = null;
            }
        }

        // MaxValue is at or after every detection time, so every device is removed and reported as
        // Removed, leaving nothing to report as updated.
        CleanUpDetectedDevices(DateTimeOffset.MaxValue);
    }

    /// <summary>
    /// Null disables the client. An NmosRegistryServiceStatus restarts it only when the address or
    /// port differs, so resending the same settings does nothing. Any other type is logged and
    /// ignored.
    /// </summary>
    public void UpdateSettings(object? newSettings)
    {
        if (newSettings == null)
        {
            nmosServerAddressAndPort = null;

            Stop();

            logger.LogInformation("Disabled NMOS Discovery Client.");
            
            return;
        }
        
        if (newSettings is NmosRegistryServiceStatus newRegistrySettings)
        {
            (string, int) newAddressAndPort = (newRegistrySettings.Address, newRegistrySettings.Port);
            
            // Tuple equality compares both parts, so a change of port alone also triggers a
            // restart.
            if (!nmosServerAddressAndPort.HasValue || nmosServerAddressAndPort.Value != newAddressAndPort)
            {
                nmosServerAddressAndPort = newAddressAndPort;
            
                Restart();

                logger.LogInformation("Updated NMOS Discovery Client with new server address: {NewSettingsAddress}:{NewSettingsPort}", newRegistrySettings.Address, newRegistrySettings.Port);
            }
        }
        else
        {
            logger.LogError("Error: Invalid Type. Couldn't update NMOS Discovery Client with new server address: {NewSettings}", newSettings);
        }
    }
    
    /// <summary>
    /// Called by the web socket service. Removed deletes by Uuid, and any other update type inserts
    /// or overwrites the entry. The event is raised while devicesByUuidLock is still held, so
    /// handlers run inside the lock.
    /// </summary>
    private void UpdateDeviceCallback(DeviceUpdatedEventArgs args)
    {
        lock (devicesByUuidLock)
        {
            if (args.UpdateType == Types.DeviceUpdateType.Removed)
            {
                devicesByUuid.Remove(args.UpdatedDevice.Uuid);
            }
            else if (devicesByUuid.ContainsKey(args.UpdatedDevice.Uuid))
            {
                devicesByUuid[args.UpdatedDevice.Uuid] = args.UpdatedDevice;
            }
            else
            {
                devicesByUuid.Add(args.UpdatedDevice.Uuid, args.UpdatedDevice);
            }

            DeviceUpdated?.Invoke(this, args);
        }
    }
}
