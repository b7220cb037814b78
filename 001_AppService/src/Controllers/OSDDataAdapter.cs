/*
 * Exposes on-screen display state and commands to the public side. Commands go straight to
 * osdManager, with public types first mapped to OSD types through AutoMapper. State is held in
 * public form in three cached fields. These are seeded from the manager at construction and then
 * refreshed whenever the manager raises InternalDataChanged. Each such event updates the cache
 * first and then raises PublicDataChanged with a shortened key.
 */
using AppService.OSD;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using LocalService.Controllers;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using OverlayMessageBoxSettings = LocalService.Controllers.OverlayMessageBoxSettings;
using OverlayMessage = LocalService.Controllers.OverlayMessage;

namespace AppService.Controllers
{
    public class OSDDataAdapter
        : IOSDDataAdapter
        , IPublicDataEventSource
    {
        private static string AdapterTag => "[Adapter/Settings/OSD]";

        public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

        readonly ILogger logger;
        readonly IMapper mapper;
        private readonly IOSDManager osdManager;

        /// <summary>
        /// Guards the three cached fields between the property getters and the event-driven cache
        /// updates.
        /// </summary>
        private readonly object adapterLock = new();
        private bool isOSDVisible;
        private OverlayMessageBoxSettings overlayMessageBoxSettings = new();
        private OverlayMessage overlayMessage = new();

        #region Constructor

        public OSDDataAdapter(ILogger<OSDDataAdapter> logger, IMapper mapper, IOSDManager osdManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.osdManager = osdManager;
            // Subscribes before seeding, so manager changes raised after construction reach the
            // cache and are republished.
            this.osdManager.InternalDataChanged += OsdManager_InternalDataChanged;

            InitCache();
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        #endregion

        #region Property Implementation

        public bool IsOSDVisible
        {
            get
            {
                lock (adapterLock)
                {
                    return isOSDVisible;
                }
            }
        }

        public OverlayMessageBoxSettings OverlayMessageBoxSettings
        {
            get
            {
                lock (adapterLock)
                {
                    // Returns the cached instance itself, not a copy; the lock only covers reading
                    // the reference, so callers share the object.
                    return overlayMessageBoxSettings;
                }
            }
        }

        public OverlayMessage OverlayMessage
        {
            get
            {
                lock (adapterLock)
                {
                    return overlayMessage;
                }
            }
        }
        #endregion

        #region Public Method Implementation

        public Task<OperationOutcome> ShowOSDAsync()
        {
            return osdManager.ShowOSDAsync();
        }

        public Task<OperationOutcome> HideOSDAsync()
        {
            return osdManager.HideOSDAsync();
        }

        public Task<OperationOutcome> SetOverlayMessageBoxSettingsAsync(OverlayMessageBoxSettings overlayMessageBoxSettings)
        {
            // The cache is not written here; it changes only when the manager raises
            // InternalDataChanged for the new settings.
            return osdManager.SetOverlayMessageBoxSettingsAsync(mapper.Map<OSD.OverlayMessageBoxSettings>(overlayMessageBoxSettings));
        }

        public Task<OperationOutcome> ClearOverlayMessageBoxSettingsAsync()
        {
            return osdManager.ClearOverlayMessageBoxSettingsAsync();
        }

        public Task<OperationOutcome> SetOverlayMessageAsync(OverlayMessage overlayMessage)
        {
            return osdManager.SetOverlayMessageAsync(mapper.Map<OSD.OverlayMessage>(overlayMessage));
        }

        public Task<OperationOutcome> ClearOverlayMessageAsync()
        {
            return osdManager.ClearOverlayMessageAsync();
        }

        #endregion

        #region Private/Internal Methods
        private void InitCache()
        {
            // Runs only from the constructor and reads the manager's current values, mapping the
            // message types to their public forms.
            isOSDVisible = osdManager.IsOSDVisible;
            overlayMessageBoxSettings = mapper.Map<OverlayMessageBoxSettings>(osdManager.OverlayMessageBoxSettings);
            overlayMessage = mapper.Map<OverlayMessage>(osdManager.OverlayMessage);
        }

        private void UpdatePublicDataCache(object newValue)
        {
            lock (adapterLock)
            {
                // Values are two-element tuples of key and payload, and the payload type chooses
                // which field to replace. Any other payload, including OSDVisibilityRequest,
                // leaves the cache as it was.
                if (newValue is (string, OSDVisibility data))
                {
                    isOSDVisible = data.IsVisible;
                    return;
                }

                if (newValue is (string, OSD.OverlayMessageBoxSettings msgBoxSettings))
                {
                    overlayMessageBoxSettings = mapper.Map<OverlayMessageBoxSettings>(msgBoxSettings);
                    return;
                }

                if (newValue is (string, OSD.OverlayMessage msg))
                {
                    overlayMessage = mapper.Map<OverlayMessage>(msg);
                    return;
                }
            }
        }

        private void OsdManager_InternalDataChanged(object? sender, EventArgs<(DataOperation, object)> args)
        {
            (DataOperation operation, object value) = args.Value;
            // A null payload is logged and nothing is cached or republished.
            if (value is null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // The cache must be updated before the switch below, because the message-box and
            // message cases publish the property values, which are read from this cache.
            UpdatePublicDataCache(value);

            switch (value)
            {
                case (string key, OSDVisibility data):
                    // Drops the first nine characters regardless of content, so "internal.x"
                    // becomes "x"; a key shorter than that makes Remove throw
                    // ArgumentOutOfRangeException.
                    string keyVizData = key.Remove(0, "internal.".Length);
                    PublicDataChanged?.Invoke(this, new((operation, (keyVizData, data.IsVisible))));
                    break;

                // Visibility requests are republished with their flag but are never stored in the
                // cache.
                case (string key, OSDVisibilityRequest data):
                    string keyVizRequest = key.Remove(0, "internal.".Length);
                    PublicDataChanged?.Invoke(this, new((operation, (keyVizRequest, data.IsVisible))));
                    break;

                case (string key, OSD.OverlayMessageBoxSettings):
                    string keyMsgBox = key.Remove(0, "internal.".Length);
                    // Publishes the freshly cached public mapping, not the raw OSD object.
                    // Payloads matching no case raise no event.
                    PublicDataChanged?.Invoke(this, new((operation, (keyMsgBox, OverlayMessageBoxSettings))));
                    break;

                case (string key, OSD.OverlayMessage):
                    string keyMsg = key.Remove(0, "internal.".Length);
                    PublicDataChanged?.Invoke(this, new((operation, (keyMsg, OverlayMessage))));
                    break;
            }
        }
        #endregion
    }
}
