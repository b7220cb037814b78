/*
 * Keeps public copies of the receiver's connection settings and connected devices, both mapped
 * from the receiver connection manager. The constructor subscribes to the manager's changes and
 * then fills the cache. Each change updates the cache under adapterLock and then raises
 * PublicDataChanged. Setting new settings goes through three checks before the call reaches the
 * manager, and the cache changes only when the manager reports the change back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AppService.Connection;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using ConnectionSettings = AppService.Controllers.ConnectionSettings;
using ConnectionType = AppService.Controllers.ConnectionType;
using ConnectedDevice = AppService.Controllers.ConnectedDevice;

namespace AppService.Controllers.PublicDataAdapters
{
    public partial class ReceiverConnectionAdapter : IReceiverConnectionAdapter, IPublicDataEventSource
    {
        private static string AdapterTag => "[Adapter/Settings/Connection]";

        /// <summary>
        /// Set to null by a Delete event; otherwise it holds a mapped copy of the manager's
        /// settings.
        /// </summary>
        private ConnectionSettings? publicConnectionSettings;

        private readonly ILogger logger;
        private readonly IMapper mapper;
        private readonly IReceiverConnectionManager receiverConnectionManager;
        /// <summary>
        /// Always replaced by a new list, never edited, so a list a caller already holds keeps its
        /// old contents.
        /// </summary>
        private List<ConnectedDevice> allConnectedDevices = new();
        private readonly object adapterLock = new();

        public ReceiverConnectionAdapter(ILogger<ReceiverConnectionAdapter> logger, IMapper mapper, IReceiverConnectionManager receiverConnectionManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.receiverConnectionManager = receiverConnectionManager;
            this.receiverConnectionManager.InternalDataChanged += this.InternalDataChangedHandler;
            this.InitCache();
            this.logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

        public ConnectionSettings? ConnectionSettings
        {
            get
            {
                // The lock covers only reading the field; the returned object is shared with the
                // cache.
                lock (this.adapterLock)
                {
                    return this.publicConnectionSettings;
                }
            }
        }

        public List<ConnectedDevice> AllConnectedDevices
        {

            get
            {
                lock (this.adapterLock)
                {
                    // Returns the cached list itself; later use of it is outside the lock.
                    return this.allConnectedDevices;
                }
            }

        }

        public Task<OperationOutcome> SetConnectionSettingsAsync(ConnectionSettings? newSettings)
        {
            // Checks run in order (null, Auto without AutoSource, then the mapped settings' own
            // IsValid), and the first failure returns without reaching the manager.
            if (newSettings == null)
            {
                this.logger.LogWarning("{AdapterTag} Couldn't set connection settings: newSettings was null.", AdapterTag);
                return Task.FromResult(OperationOutcome.BadRequest);
            }

            // For example, Auto with a null AutoSource gives BadRequest; other connection types
            // may leave AutoSource null.
            if (newSettings.ConnectionType == ConnectionType.Auto && newSettings.AutoSource == null)
            {
                this.logger.LogWarning("{AdapterTag} Couldn't set connection settings: newSettings.AutoSource was null or empty.", AdapterTag);
                return Task.FromResult(OperationOutcome.BadRequest);
            }

            var converted = this.mapper.Map<InternalTypes.Device.ConnectionSettings>(newSettings);

            var isValid = converted.IsValid();
            if (isValid.IsFailure())
            {
                this.logger.LogWarning("{AdapterTag} Connection settings validation failed with error {Error}.", AdapterTag, isValid);
                // The validation outcome is returned as it is, so the caller gets the specific
                // failure instead of a generic BadRequest.
                return Task.FromResult(isValid);
            }

            // The cache is not changed here; it changes only when the manager raises
            // InternalDataChanged.
            return this.receiverConnectionManager.SetConnectionSettingsAsync(converted);
        }

        public Task<OperationOutcome> DeleteConnectionSettingsAsync()
        {
            return this.receiverConnectionManager.DeleteConnectionSettingsAsync();
        }

        private void InitCache()
        {
            lock (this.adapterLock)
            {
                // Both values are mapped inside one lock, so readers never see one refreshed and
                // the other not.
                this.publicConnectionSettings = this.mapper.Map<ConnectionSettings>(this.receiverConnectionManager.ConnectionSettings);
                this.allConnectedDevices = this.mapper.Map<List<ConnectedDevice>>(this.receiverConnectionManager.AllConnectedDevices);
            }
        }

        /// <summary>
        /// A deleted connection settings object clears the cached settings; a device list replaces
        /// the cached list.
        /// </summary>
        private void UpdatePublicData(bool isDelete, object data)
        {
            lock (this.adapterLock)
            {
                switch (data)
                {
                    case InternalTypes.Device.ConnectionSettings settings:
                        // Delete clears only the settings; a device list always replaces the
                        // cache, whatever the op.
                        this.publicConnectionSettings = isDelete ? null : this.mapper.Map<ConnectionSettings>(settings);
                        break;
                    case List<InternalTypes.Streaming.ConnectedDevice> devices:
                        // A new list replaces the cached one; the old list is left as it was.
                        this.allConnectedDevices = this.mapper.Map<List<ConnectedDevice>>(devices);
                        break;
                }
            }
        }

        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation Op, object? data)> args)
        {
            var (op, data) = args.Value;

            if (data == null)
            {
                this.logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // The cache is updated before the event, so subscribers who read the properties get
            // the new values.
            this.UpdatePublicData(op == DataOperation.Delete, data);

            switch (data)
            {
                case InternalTypes.Device.ConnectionSettings:
                    {
                        // The payload is mapped again from the event data, not taken from the
                        // cache, so a Delete still carries the deleted settings while the cache
                        // holds null.
                        this.PublicDataChanged?.Invoke(
                            this,
                            new EventArgs<(DataOperation Op, object? data)>(
                                (op, this.mapper.Map<ConnectionSettings>(data))));
                        break;
                    }
                case List<InternalTypes.Streaming.ConnectedDevice>:
                    {
                        // Sends the key "status.connection.devices" with the cached list; payload
                        // types that match neither case change nothing and raise nothing.
                        this.PublicDataChanged?.Invoke(
                            this,
                            new EventArgs<(DataOperation Op, object? data)>(
                                (op, ("status.connection.devices", this.allConnectedDevices))));
                        break;
                    }
            }
        }
    }
}
