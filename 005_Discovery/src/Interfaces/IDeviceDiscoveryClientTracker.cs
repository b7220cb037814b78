using System;
using System.Collections.Generic;
using System.Linq;
using Discovery.Types;
using InternalTypes.Discovery;

namespace Discovery.Interfaces
{
    /// <summary>
    /// A simple logic tracker that keeps a few lists supporting the rest of the discovery server
    /// 
    /// The tracker will have to look into the device clients for telling us what differs, and how. This has
    /// to be done as the different discovery protocols has different features, and focus areas.
    /// </summary>
    public interface IDeviceDiscoveryClientTracker
    {
        /// <summary>
        /// An event message that triggers when a device has been updated somehow
        /// </summary>
        event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

        /// <summary>
        /// Add a new client to the possible sources of discovery process
        /// </summary>
        void AddClient(string clientName, IDeviceDiscoveryClient client);

        /// <summary>
        /// Remove a client from the pool of discovery sources
        /// </summary>
        void RemoveClient(string clientName);

        /// <summary>
        /// Fetches a clone of the dictionary containing the clients and their names at this time
        /// </summary>
        Dictionary<string, IDeviceDiscoveryClient> GetDiscoveryClients();

        /// <summary>
        /// Return a clone of the list of currently known devices
        /// </summary>
        List<Device> GetDevices();
    }
}
