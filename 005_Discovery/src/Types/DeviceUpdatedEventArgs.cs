using System;

namespace Discovery.Types
{
    /// <summary>
    /// Provides data for the <see cref="IDeviceDiscoveryClientTracker.DeviceUpdated"/> event
    /// </summary>
    public class DeviceUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Provides data for the <see cref="IDeviceDiscoveryClientTracker.DeviceUpdated"/> event
        /// </summary>
        public DeviceUpdatedEventArgs(Device updatedDevice, DeviceUpdateType updateType)
        {
            // Device is the merged view when raised by the tracker, or a client's own report when
            // raised by a client.
            UpdatedDevice = updatedDevice;
            UpdateType = updateType;
        }

        /// <summary>
        /// The <see cref="Device"/>
        /// </summary>
        public Device UpdatedDevice { get; }
        /// <summary>
        /// The type of change that occured
        /// </summary>
        public DeviceUpdateType UpdateType { get; }
    }
}
