/*
 * Mirrors the transmitter devices reported by a discovery tracker into an immutable, uuid-keyed
 * snapshot held in the manager's base object. InitializeManagerAsync subscribes to tracker updates
 * and replays the tracker's current devices as additions. Each update edits a copy of the
 * dictionary and then swaps in a new snapshot. Every addition, change or removal is reported
 * through SignalInternalDataChanged with the new device and the previous one. A single lock
 * serializes startup, shutdown and update handling, and the isStarted flag gates all three.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using AppService.Managers;

using Discovery.Interfaces;
using Discovery.Types;

using FrameworkExt;

using InternalTypes.Device;

using Microsoft.Extensions.Logging;

using SignalR.Events;

namespace AppService.SourceMonitoring
{
    public class SourceInfoManager : ManagerBase<SourceInfoData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ISourceInfoManager
    {
        private readonly IDeviceDiscoveryClientTracker deviceDiscoveryClientTracker;
        private readonly object syncLock = new object();
        private readonly bool isDisposed;
        private bool isStarted;

        public SourceInfoManager(
            IDeviceDiscoveryClientTracker deviceDiscoveryClientTracker,
            ILoggerFactory loggerFactory) : base(new DeviceQueue(loggerFactory), loggerFactory) =>
            this.deviceDiscoveryClientTracker = deviceDiscoveryClientTracker;

        /// <summary>
        /// Each read returns whichever snapshot is current. A later update replaces the snapshot
        /// rather than changing it.
        /// </summary>
        public ReadOnlyDictionary<string, Device> Sources
        {
            get
            {
                return BaseObject.Devices;
            }
        }

        protected override string ManagerTag => "[Infos/Sources]";

        public bool TryGetSource(string uuid, [NotNullWhen(true)] out Device? source)
        {
            source = Sources.TryGetValue(uuid, out var device) ? device : null;
            // Device is a value type, so HasValue distinguishes a found entry from the null set on
            // a miss.
            return source.HasValue;
        }

        public override Task<OperationOutcome> InitializeManagerAsync()
        {
            // Startup runs synchronously and always reports success. A second call does nothing
            // because StartMonitoring checks isStarted.
            StartMonitoring();

            return Task.FromResult(OperationOutcome.Success);
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                deviceDiscoveryClientTracker.DeviceUpdated -= DeviceDiscoveryClientTracker_DeviceUpdated;
            }

            base.Dispose(disposing);
        }

        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
        {
        }

        protected override SourceInfoData InitBaseObject()
        {
            return new SourceInfoData();
        }

        private void StartMonitoring()
        {
            lock (syncLock)
            {
                if (!isStarted)
                {
                    isStarted = true;

                    deviceDiscoveryClientTracker.DeviceUpdated += DeviceDiscoveryClientTracker_DeviceUpdated;
                    // The handler is subscribed before the replay. An update raised on another
                    // thread during the replay waits on syncLock until the replay finishes. The
                    // handler's own lock is re-entered on this thread. A device seen by both the
                    // event and the replay is simply applied twice as an update.
                    deviceDiscoveryClientTracker.GetDevices().ForEach(device => DeviceDiscoveryClientTracker_DeviceUpdated(deviceDiscoveryClientTracker, new(device, DeviceUpdateType.AddedOrUpdated)));
                }
            }
        }

        private void StopMonitoring()
        {
            lock (syncLock)
            {
                if (isStarted)
                {
                    deviceDiscoveryClientTracker.DeviceUpdated -= DeviceDiscoveryClientTracker_DeviceUpdated;
                    // Replaying every known device as Removed empties the snapshot and raises a
                    // DELETE for each transmitter held. This happens before isStarted is cleared,
                    // because the handler ignores updates once it is false.
                    deviceDiscoveryClientTracker.GetDevices().ForEach(device => DeviceDiscoveryClientTracker_DeviceUpdated(deviceDiscoveryClientTracker, new(device, DeviceUpdateType.Removed)));

                    isStarted = false;
                }
            }
        }

        private void DeviceDiscoveryClientTracker_DeviceUpdated(object? sender, DeviceUpdatedEventArgs e)
        {
            lock (syncLock)
            {
                if (isStarted)
                {
                    // Edits go to a mutable copy, so readers of Sources never see a partly applied
                    // update.
                    var sources = BaseObject.Devices.ToDictionary();

                    switch (e.UpdateType)
                    {
                        case DeviceUpdateType.AddedOrUpdated:
                            if (e.UpdatedDevice.DeviceType == DeviceType.Transmitter)
                            {
                                // A missing uuid yields a default Device whose Uuid is null. The
                                // log then says "Adding", and the default value is passed as the
                                // old device.
                                var oldDevice = BaseObject.Devices.GetValueOrDefault(e.UpdatedDevice.Uuid);

                                sources[e.UpdatedDevice.Uuid] = e.UpdatedDevice;

                                Logger.LogInformation("{Manager} {AddUpdate} transmitter device {UUID} : {Device}", ManagerTag, string.IsNullOrWhiteSpace(oldDevice.Uuid) ? "Adding" : "Updating", e.UpdatedDevice.Uuid, e.UpdatedDevice);

                                SignalInternalDataChanged(this, DataOperation.UPDATE, e.UpdatedDevice, oldDevice);
                            }
                            else
                            {
                                // Any non-transmitter update drops the uuid. For example, a device
                                // held as a transmitter that is now reported with another type is
                                // deleted. If the uuid was never held, no DELETE is signalled.
                                if (e.UpdatedDevice.DeviceType == DeviceType.Unknown)
                                {
                                    Logger.LogWarning("{Manager} Device {UUID} was detected as an unknown device : {Device}", ManagerTag, e.UpdatedDevice.Uuid, e.UpdatedDevice);
                                }

                                if (sources.Remove(e.UpdatedDevice.Uuid))
                                {
                                    Logger.LogInformation("{Manager} Removing {DeviceType} device {UUID} : {Device}", ManagerTag, e.UpdatedDevice.DeviceType, e.UpdatedDevice.Uuid, e.UpdatedDevice);

                                    SignalInternalDataChanged(this, DataOperation.DELETE, e.UpdatedDevice, null);
                                }
                            }
                            break;
                        // Removal uses the same logic whatever the device type, so only uuids
                        // actually present raise a DELETE.
                        case DeviceUpdateType.Removed:

                            if (e.UpdatedDevice.DeviceType == DeviceType.Unknown)
                            {
                                Logger.LogWarning("{Manager} Device {UUID} was detected as an unknown device : {Device}", ManagerTag, e.UpdatedDevice.Uuid, e.UpdatedDevice);
                            }

                            if (sources.Remove(e.UpdatedDevice.Uuid))
                            {
                                Logger.LogInformation("{Manager} Removing {DeviceType} device {UUID} : {Device}", ManagerTag, e.UpdatedDevice.DeviceType, e.UpdatedDevice.Uuid, e.UpdatedDevice);

                                SignalInternalDataChanged(this, DataOperation.DELETE, e.UpdatedDevice, null);
                            }
                            break;
                    }

                    // The snapshot is replaced even when nothing changed, for example after a
                    // removal of an absent uuid. The new snapshot then has the same contents.
                    BaseObject = BaseObject with {  Devices = new ReadOnlyDictionary<string, Device>(sources) };
                }
            }
        }
    }
}
