using Discovery.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Discovery.Interfaces
{
    /// <summary>
    /// Interface for discovery clients that work towards a server that is local to the machine doing the detection
    /// </summary>
    public interface IDeviceDiscoveryClient : IDeviceDiscoveryItem
    {
        /// <summary>
        /// Devices detected so far. Please consider thread safety here
        /// </summary>
        List<Device> Devices { get; }

        /// <summary>
        /// Event presenting when devices are updated either due to new information, or missing/removed information
        /// </summary>
        event EventHandler<DeviceUpdatedEventArgs> DeviceUpdated;

        /// <summary>
        /// Periodically clean up the some or all of the devices that have been detected by this client.
        /// 
        /// If no devices has been updated, timed out or otherwise been registered as removed for the specified timespan
        /// from the time this method is called, remove them. The check on the last timestamp updated value should be performed at a 
        /// specific time - not during the time that the devices are updated or removed.
        /// </summary>
        void CleanUpDetectedDevices(TimeSpan expiredSince);

        /// <summary>
        /// Periodically clean up the some or all of the devices that have been detected by this client. 
        /// 
        /// If no devices has been updated, timed out or otherwise been registered as removed since the time offset, remove them. The check on the last timestamp updated value should be performed at a 
        /// specific time - not during the time that the devices are updated or removed.
        /// </summary>
        void CleanUpDetectedDevices(DateTimeOffset expiredSince);

        /// <summary>
        /// Update the device from the settings provided. If there is additional information to fetch from the relevant server that wasn't part of the settings, do so - unless this has already been requested.
        /// </summary>
        /// <param name="newSettings">The new settings that shall be used to update data for the device. If the supplied object isn't compatible, an exception will be thrown</param>
        void UpdateSettings(object newSettings);
    }
}
