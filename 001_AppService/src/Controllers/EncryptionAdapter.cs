/*
 * Bridges an encryption manager and the public encryption settings model. The constructor
 * subscribes to the manager's change event, then fills three caches from the manager: encryptable
 * stream types, PSK ids and stream-to-PSK assignments. Every cache read and write is guarded by
 * adapterLock. Reads return copied lists, and writes go straight to the manager. Manager change
 * events rebuild the PSK and stream caches and are raised again as PublicDataChanged with a fresh
 * settings snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using AppService.Encryption;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Streaming;
using SignalR.Events;

namespace AppService.Controllers
{
    public class EncryptionAdapter : IEncryptionAdapter, IPublicDataEventSource
    {
        /// <summary>
        /// Key paired with the settings snapshot in the PublicDataChanged payload this class
        /// raises.
        /// </summary>
        private const string SignalRKeySettings = "settings.pep";

        private readonly object adapterLock = new();

        private readonly IMapper mapper;

        private readonly IEncryptionManager manager;

        /// <summary>
        /// Filled only by InitCache; change events do not touch it, so it keeps the set read at
        /// construction.
        /// </summary>
        private readonly HashSet<StreamType> encryptableStreams = new HashSet<StreamType>();
        private List<StreamToEncrypt> encryptedStreams = new List<StreamToEncrypt>();
        private List<PskIdAndPsk> pskIds = new List<PskIdAndPsk>();

        public EncryptionAdapter(
            IMapper mapper,
            IEncryptionManager manager)
        {
            this.mapper = mapper;
            this.manager = manager;

            this.manager.InternalDataChanged += Manager_InternalDataChanged;

            InitCache();
        }

        #region IAdapter implementation

        public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

        #endregion IAdapter implementation

        #region IEncryptionUIAdapter implementation

        public PepSettings PepSettings
        {
            get
            {
                lock (adapterLock)
                {
                    // Each list is copied inside the lock, so callers get a consistent snapshot
                    // they can change without touching the cache.
                    return new PepSettings
                    {
                        EncryptableStreams = new List<StreamType>(encryptableStreams),
                        EncryptedStreams = new List<StreamToEncrypt>(encryptedStreams),
                        Psks = new List<PskIdAndPsk>(pskIds)
                    };
                }
            }
        }

        #endregion IEncryptionUIAdapter implementation

        #region IEncryptionUIAdapterSetters implementation

        public OperationOutcome Configure(PepSettings pepSettings)
        {
            // Sends PSKs keyed by id, with a null PSK sent as an empty string, and stream
            // assignments keyed by the mapped internal stream type; ToDictionary throws
            // ArgumentException if two PSKs share an id or two entries share a stream type.
            return manager.Configure(
                pepSettings.Psks.ToDictionary(x => x.Id, x => x.Psk ?? string.Empty),
                pepSettings.EncryptedStreams.ToDictionary(x => mapper.Map<InternalTypes.Streaming.StreamType>(x.StreamType), x => x.Id));
        }

        #endregion IEncryptionUIAdapterSetters implementation

        private void Manager_InternalDataChanged(object? sender, EventArgs<(DataOperation op, object rawData)> args)
        {
            var (op, rawData) = args.Value;

            // Payloads that are not a two-element tuple of a ulong id set and a stream-type-to-id
            // dictionary are ignored without raising anything.
            if (rawData is ITuple { Length: 2 } t
                && t[0] is HashSet<ulong> pskIds
                && t[1] is Dictionary<InternalTypes.Streaming.StreamType, ulong> streamsToEncryptWithPsksIds)
            {
                // Update cache
                lock (adapterLock)
                {
                    // Ids become uppercase hex strings without a prefix, so 255 becomes "FF"; the
                    // local pskIds hides the field, hence this.
                    this.pskIds = pskIds.Select(id => new PskIdAndPsk { Id = id.ToString("X") }).ToList();

                    // Stream assignments are re-read from the manager's current mapping and
                    // formatted with the same hex rule.
                    encryptedStreams = manager.PskdIdBySteamTypeToEncrypt
                        .Select(x => new StreamToEncrypt { StreamType = mapper.Map<StreamType>(x.Key), Id = x.Value.ToString("X") }).ToList();
                }

                var newSettings = new PepSettings
                {
                    EncryptableStreams = new List<StreamType>(encryptableStreams),
                    EncryptedStreams = new List<StreamToEncrypt>(encryptedStreams),
                    Psks = new List<PskIdAndPsk>(this.pskIds)
                };

                // Forwards the original operation with a (key, settings) tuple as the payload.
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation op, object rawData)>((op, (SignalRKeySettings, newSettings))));
            }
        }

        private void InitCache()
        {
            lock (adapterLock)
            {
                encryptableStreams.Clear();
                encryptableStreams.UnionWith(mapper.Map<HashSet<StreamType>>(manager.EncryptableStreams));

                pskIds.Clear();
                pskIds.AddRange(manager.PskIds.Select(id => new PskIdAndPsk { Id = id.ToString("X") }).ToList());

                encryptedStreams.Clear();
                encryptedStreams.AddRange(manager.PskdIdBySteamTypeToEncrypt
                    .Select(x => new StreamToEncrypt { StreamType = mapper.Map<StreamType>(x.Key), Id = x.Value.ToString("X") }));
            }
        }
    }
}
