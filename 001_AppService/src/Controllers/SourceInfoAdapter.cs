using AppService.Connection;
using AppService.SourceMonitoring;
using Discovery.Types;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using FrameworkExt;
using SignalR.Events;

namespace AppService.Controllers
{
    /// <summary>
    /// Adapts and mediates the communication between the Local Proxy's Source Monitoring System and other StreamDeck communication participants (mainly the <see cref="StreamDeckDataHub"/> and other Controllers).
    /// </summary>
    public class SourceInfoAdapter
        : ISourceInfoAdapter
        , IPublicDataEventSource
    {
        /// <summary>
        /// Handling for adapter log tag name
        /// </summary>
        public string AdapterTag => "[Adapter/Info/Source]";

        /// <summary>
        /// Logging utility
        /// </summary>
        readonly ILogger logger;

        /// <summary>
        /// Source Monitoring for creating a new list of RX devices per requests of OpenAPI endpoint
        /// </summary>
        readonly ISourceInfoManager sourceinfoManager;

        /// <summary>
        /// Receiver connection interface
        /// </summary>
        readonly IReceiverConnectionManager receiverConnectionManager;

        /// <summary>
        /// Guards sourceInfos, which is written from both managers' event handlers and read by
        /// callers.
        /// </summary>
        private readonly object adapterLock = new();
        private readonly Dictionary<string, SourceInfo> sourceInfos = new();

        public SourceInfoAdapter(ILogger<SourceInfoAdapter> logger, ISourceInfoManager sourceinfoManager, IReceiverConnectionManager receiverConnectionManager)
        {
            this.logger = logger;
            this.sourceinfoManager = sourceinfoManager;
            this.receiverConnectionManager = receiverConnectionManager;
            this.sourceinfoManager.InternalDataChanged += InternalDataChangedHandler;
            this.receiverConnectionManager.InternalDataChanged += InternalDataChangedHandler;
            InitCache();
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

        #region Public Properties Implementation
        public Dictionary<string, SourceInfo> AllSourceInfos
        {
            get
            {
                lock (adapterLock)
                {
                    // Returns a copy so callers can enumerate without holding the lock; the
                    // SourceInfo values themselves are shared.
                    return new(sourceInfos);
                }
            }
        }
        #endregion

        #region Public Methods Implementation

        public bool TryGetSourceInfo(string sourceId, [NotNullWhen(true)] out SourceInfo? sourceInfo)
        {
            lock (adapterLock)
            {
                sourceInfo = sourceInfos.GetValueOrDefault(sourceId);
            }
            return sourceInfo is not null;
        }

        #endregion

        #region Private/Internal Methods

        private void InitCache()
        {
            lock (adapterLock)
            {
                foreach (var (sourceId, source) in sourceinfoManager.Sources)
                {
                    // A missing connection leaves connectionInfo null, and the source is still
                    // cached without connection details.
                    receiverConnectionManager.TryGetDeviceConnectionInfo(sourceId, out InternalTypes.Device.DeviceConnectionInfo? connectionInfo);
                    sourceInfos[sourceId] = source.ToDTO(connectionInfo);
                }
            }
        }

        private SourceInfo? UpdatePublicData(bool isDelete, object? newValue)
        {
            lock (adapterLock)
            {
                SourceInfo? newSourceInfo = null;

                if (newValue is InternalTypes.Device.DeviceConnectionInfo receiverConnectionInfo)
                {
                    // Connection info for an unknown source is ignored and yields null, so no
                    // event is raised unless an older entry exists.
                    if (sourceinfoManager.TryGetSource(receiverConnectionInfo.Uuid, out Device? device))
                    {
                        if (isDelete)
                        {
                            // StreamDeck LP will no longer know this entry as deleted, but maybe it is more useful if we set a (bool) flag.
                            // Probably indicating that the Receiver is still there (in the network), but we lost the connection
                            receiverConnectionInfo = receiverConnectionInfo with { IsConnected = false };
                        }

                        newSourceInfo = device.Value.ToDTO(receiverConnectionInfo);
                        sourceInfos[receiverConnectionInfo.Uuid] = newSourceInfo;
                    }
                }
                else if (newValue is Device updatedDevice)
                {
                    if (isDelete)
                    {
                        // a Device has been deleted on the device side
                        if (!sourceInfos.Remove(updatedDevice.Uuid))
                        {
                            logger.LogWarning("{AdapterTag} Couldn't remove {DeviceId}: Device was not present in the dictionary.", AdapterTag, updatedDevice.Uuid);
                        }
                    }
                    else
                    {
                        receiverConnectionManager.TryGetDeviceConnectionInfo(updatedDevice.Uuid, out DeviceConnectionInfo? connInfo);
                        newSourceInfo = updatedDevice.ToDTO(connInfo);
                        sourceInfos[updatedDevice.Uuid] = newSourceInfo;
                    }
                }

                return newSourceInfo;
            }
        }

        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
        {
            DataOperation op = args.Value.Item1;
            object value = args.Value.Item2;
            string deviceId;

            // Sources and receiver connections both raise this event; the device id links the two.
            if (value is Device device)
            {
                deviceId = device.Uuid;
            }
            else if (value is DeviceConnectionInfo connInfo)
            {
                deviceId = connInfo.Uuid;
                if (op == DataOperation.DELETE)
                {
                    // treat a Update event regarding connectionInfo.IsConnected == false as per SourceInfo Update Event (which will follow immediately)
                    // otherwise StreamDeck LP will get an DataOperation.DELETE followed by DataOperation.UPDATE (the conversion here is only in the event arguments,
                    // it has no effect on the cached version in ReceiverConnectionManager which has already been updated after the event).
                    op = DataOperation.UPDATE;
                }
            }
            else
            {
                // unknown type. This should never happen.
                return;
            }

            // Read before the update so a removed device can still be reported using its last
            // known data.
            _ = TryGetSourceInfo(deviceId, out SourceInfo? old_sourceinfo); //Note: old source info may not be null if connectionInfo is received first. Consider this the UPDATE op then.
            SourceInfo? new_sourceinfo = UpdatePublicData(args.Value.Item1 == DataOperation.DELETE, value);
            // Example: deleting a cached device gives new null and old non-null, so DELETE is
            // raised with the old entry.
            SourceInfo? data = new_sourceinfo ?? old_sourceinfo;
            if (data is not null)
            {
                PublicDataChanged?.Invoke(this, new((op, data)));
            }
        }
        #endregion
    }
}
