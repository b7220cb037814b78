/*
 * Merges device reports from several discovery clients into one view keyed by device UUID and
 * republishes each change through DeviceUpdated. Clients are registered by name. On registration
 * the tracker subscribes to the client's updates, replays the devices the client already knows,
 * then starts the client. Every update, replayed or live, passes through Client_DeviceUpdated,
 * which stores that client's copy in a MergedDevice and raises DeviceUpdated with the merged
 * result. clientsLock guards the client map and devicesByUuidLock guards the device map; where
 * both are taken, clientsLock is taken first.
 */
using Discovery.Interfaces;
using Discovery.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Discovery
{
    /// <inheritdoc />
    public class DeviceDiscoveryClientTracker : IDeviceDiscoveryClientTracker, IDisposable
    {
        private readonly object clientsLock = new object();
        /// <summary>
        /// Registered clients keyed by the name they were added under.
        /// </summary>
        private readonly Dictionary<string, IDeviceDiscoveryClient> clients = new Dictionary<string, IDeviceDiscoveryClient>();
        private readonly object devicesByUuidLock = new object();
        /// <summary>
        /// One merged entry per device UUID, kept while the merged data still has IP addresses.
        /// </summary>
        private readonly Dictionary<string, MergedDevice> devicesByUuid = new Dictionary<string, MergedDevice>();

        /// <inheritdoc />
        public event EventHandler<DeviceUpdatedEventArgs>? DeviceUpdated;

        /// <summary>
        /// Creates new instance of <see cref="DeviceDiscoveryClientTracker"/>
        /// </summary>
        /// <param name="clients">A list of clients that should be tracked for discovery</param>
        public DeviceDiscoveryClientTracker(IEnumerable<IDeviceDiscoveryClient> clients)
        {
            // A null sequence leaves the tracker with no clients; clients can still be registered
            // later through AddClient.
            if (clients is not null)
            {
                lock (clientsLock)
                {
                    foreach (var client in clients)
                    {
                        // Each client is registered under its own Name, so a later client whose
                        // name is already taken is skipped.
                        AddClient(client.Name, client);
                    }
                }
            }
        }

        /// <inheritdoc />
        public void AddClient(string clientName, IDeviceDiscoveryClient client)
        {
            lock (clientsLock)
            {
                // TryAdd keeps the first client registered under a name; a duplicate name changes
                // nothing, and the second client is neither subscribed nor started.
                if (clients.TryAdd(clientName, client))
                {
                    client.DeviceUpdated += Client_DeviceUpdated;
                    // The device lock is held for the whole replay. Because lock is reentrant,
                    // Client_DeviceUpdated can take it again on this thread, while updates from
                    // other threads wait until every known device has been merged.
                    lock (devicesByUuidLock)
                    {
                        client.Devices.ForEach(device =>
                        {
                            Client_DeviceUpdated(client, new DeviceUpdatedEventArgs(device, DeviceUpdateType.AddedOrUpdated));
                        });
                    }
                    // The client is started only after its already known devices are in the map.
                    client.Start();
                }
            }
        }

        /// <inheritdoc />
        public void RemoveClient(string clientName)
        {
            lock (clientsLock)
            {
                if (clients.TryGetValue(clientName, out var value))
                {
                    clients.Remove(clientName);
                    value.DeviceUpdated -= Client_DeviceUpdated;
                    lock (devicesByUuidLock)
                    {
                        // ToList takes a snapshot of the entries, so removing from devicesByUuid
                        // inside the loop does not break the enumeration.
                        foreach (var device in devicesByUuid.ToList())
                        {
                            device.Value.RemoveClientDeviceData(value);

                            // A device left with no IP addresses is dropped from the map, for
                            // example one that only this client reported.
                            if (device.Value.MostUpToDateDevice.IPAddressesAndLastPresenceStatus.Count == 0)
                            {
                                devicesByUuid.Remove(device.Key);
                            }
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        public Dictionary<string, IDeviceDiscoveryClient> GetDiscoveryClients()
        {
            lock (clientsLock)
            {
                // A copy is returned, so callers cannot add to or remove from the tracked clients
                // through it.
                return new Dictionary<string, IDeviceDiscoveryClient>(clients);
            }
        }

        /// <inheritdoc />
        public List<Device> GetDevices()
        {
            lock (devicesByUuidLock)
            {
                // Each value is the merged view, rebuilt by MergedDevice only if it changed since
                // it was last read.
                return devicesByUuid.Values.Select(i => i.MostUpToDateDevice).ToList();
            }
        }

        /// <summary>
        /// Dispose managed resources
        /// </summary>
        public void Dispose()
        {
            foreach (var client in clients.Values)
            {
                client.DeviceUpdated -= Client_DeviceUpdated;
            }
            clients.Clear();
            devicesByUuid.Clear();

            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The sender is the client that raised the event, or the client passed in during
        /// AddClient's replay. It is the key under which that client's copy of the device is
        /// stored.
        /// </summary>
        private void Client_DeviceUpdated(object? sender, DeviceUpdatedEventArgs e)
        {
            var updateType = DeviceUpdateType.AddedOrUpdated;
            Device? deviceUpdate = null;
            lock (devicesByUuidLock)
            {
                switch (e.UpdateType)
                {
                    case DeviceUpdateType.AddedOrUpdated:
                        if (!devicesByUuid.TryGetValue(e.UpdatedDevice.Uuid, out var newDeviceToUpdate))
                        {
                            updateType = DeviceUpdateType.AddedOrUpdated;
                            newDeviceToUpdate = new MergedDevice(e.UpdatedDevice.Hostname, e.UpdatedDevice.Uuid, e.UpdatedDevice.DeviceType, e.UpdatedDevice.DeviceLabel);
                            devicesByUuid[e.UpdatedDevice.Uuid] = newDeviceToUpdate;
                        }
                        newDeviceToUpdate.AddClientDeviceData((sender as IDeviceDiscoveryClient)!, e.UpdatedDevice);
                        deviceUpdate = newDeviceToUpdate.MostUpToDateDevice;
                        break;
                    case DeviceUpdateType.Removed:
                        if (devicesByUuid.TryGetValue(e.UpdatedDevice.Uuid, out var deviceToUpdate))
                        {
                            deviceToUpdate.RemoveClientDeviceData((sender as IDeviceDiscoveryClient)!);
                            deviceUpdate = deviceToUpdate.MostUpToDateDevice;
                            // A removal only becomes a Removed event once no IP addresses remain.
                            // Otherwise subscribers get AddedOrUpdated with what the other clients
                            // still report. Example: clients A and B both report UUID X and A
                            // removes it, so the event is AddedOrUpdated and carries B's
                            // addresses.
                            if (deviceUpdate.Value.IPAddressesAndLastPresenceStatus.Count == 0)
                            {
                                updateType = DeviceUpdateType.Removed;
                                devicesByUuid.Remove(e.UpdatedDevice.Uuid);
                            }
                        }
                        break;
                }
            }

            // The event is raised after the device lock is released. deviceUpdate stays null when
            // a Removed update names an unknown UUID, so nothing is raised in that case.
            if(deviceUpdate is not null)
            {
                DeviceUpdated?.Invoke(this, new DeviceUpdatedEventArgs(deviceUpdate.Value, updateType));
            }
        }
    }
}
