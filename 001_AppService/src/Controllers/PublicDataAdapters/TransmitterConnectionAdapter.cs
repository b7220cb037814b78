/*
 * Keeps public copies of the transmitter's connection sharing mode and connected devices, both
 * mapped from the transmitter connection manager. The constructor subscribes to the manager's
 * changes before InitCache reads the current values under adapterLock. Each change, except Remove,
 * updates the cache and then raises PublicDataChanged. Setting a sharing mode only passes the
 * mapped mode to the manager; the cache changes when the manager's event arrives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using AppService.Connection;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using ConnectionSharingSettings = AppService.Controllers.ConnectionSharingSettings;

namespace AppService.Controllers.PublicDataAdapters
{
    public partial class TransmitterConnectionAdapter : ITransmitterConnectionAdapter, IPublicDataEventSource
    {
        private static string AdapterTag => "[Adapter/Settings/TxConnection]";

        private readonly ILogger logger;
        private readonly IMapper mapper;
        private readonly ITransmitterConnectionManager transmitterConnectionManager;
        /// <summary>
        /// Guards writes to both cached values; the ConnectionSharingSettings getter reads without
        /// it.
        /// </summary>
        private readonly object adapterLock = new();

        public TransmitterConnectionAdapter(ILogger<TransmitterConnectionAdapter> logger, IMapper mapper, ITransmitterConnectionManager transmitterConnectionManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.transmitterConnectionManager = transmitterConnectionManager;
            this.transmitterConnectionManager.InternalDataChanged += this.InternalDataChangedHandler;
            this.InitCache();
            this.logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

        /// <summary>
        /// Starts as ShareNone, and InitCache replaces it with the manager's value during
        /// construction.
        /// </summary>
        public ConnectionSharingSettings? ConnectionSharingSettings { get; private set; } = new()
        {
            Mode = ConnectionSharingMode.ShareNone,
        };

        /// <summary>
        /// The lock covers only reading the field; callers get the cached list itself.
        /// </summary>
        public List<ConnectedDevice> AllConnectedDevices
        {
            get
            {
                lock (this.adapterLock)
                {
                    return this.allConnectedDevices;
                }
            }
        }

        /// <summary>
        /// Always replaced by a new mapped list, never edited.
        /// </summary>
        private List<ConnectedDevice> allConnectedDevices = new();

        public Task<OperationOutcome> SetConnectionSharingSettingsAsync(ConnectionSharingSettings? newSettings)
        {
            // Only Mode is sent, mapped to the internal ConnectionSharing value;
            // ConnectionSharingSettings is not updated here.
            return this.transmitterConnectionManager.SetConnectionSharingAsync(this.mapper.Map<InternalTypes.Device.ConnectionSharing>(newSettings.Mode));
        }

        private void InitCache()
        {
            lock (this.adapterLock)
            {
                // Replaces the initial ShareNone value with the manager's current sharing mode.
                this.ConnectionSharingSettings = new ConnectionSharingSettings
                {
                    Mode = this.mapper.Map<ConnectionSharingMode>(this.transmitterConnectionManager.ConnectionSharing)
                };
                this.allConnectedDevices = this.mapper.Map<List<ConnectedDevice>>(this.transmitterConnectionManager.AllConnectedDevices);
            }
        }

        /// <summary>
        /// Unlike the receiver adapter, there is no delete case; every accepted change overwrites
        /// the cache.
        /// </summary>
        private void UpdatePublicData(object data)
        {
            lock (this.adapterLock)
            {
                switch (data)
                {
                    case InternalTypes.Device.ConnectionSharing sharing:
                        // A new settings object is created on each change, so a reference a caller
                        // took earlier keeps the old mode.
                        this.ConnectionSharingSettings = new ConnectionSharingSettings { Mode = this.mapper.Map<ConnectionSharingMode>(sharing) };
                        break;
                    case List<InternalTypes.Streaming.ConnectedDevice> devices:
                        // A new list replaces the cached one.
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

            // Remove events are logged and dropped before the cache update, so neither the cache
            // nor subscribers see them.
            if (op == DataOperation.Remove)
            {
                this.logger.LogWarning("{AdapterTag} Remove operation is not expected.", AdapterTag);
                return;
            }

            // The cache is updated before the event is raised, so subscribers read the new values.
            this.UpdatePublicData(data);

            switch (data)
            {
                case InternalTypes.Device.ConnectionSharing:
                    {
                        // Sends the cached settings object just replaced in UpdatePublicData, not
                        // the raw internal value.
                        this.PublicDataChanged?.Invoke(
                            this,
                            new EventArgs<(DataOperation Op, object? data)>(
                                (op, this.ConnectionSharingSettings)));
                        break;
                    }
                case List<InternalTypes.Streaming.ConnectedDevice>:
                    {
                        // Uses the same "status.connection.devices" key as the receiver adapter,
                        // with the cached list as the payload.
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
