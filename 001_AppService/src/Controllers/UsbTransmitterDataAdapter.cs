/*
 * Caches the host HID enable setting and status, plus USB stream sharing settings, from the
 * transmitter manager, and republishes the manager's changes. The constructor subscribes to
 * InternalDataChanged and then fills the HID fields from the manager's IsHostHidEnabled flag. The
 * sharing settings keep their default until a SharingMode value arrives. The handler dispatches on
 * the value's runtime type, replaces the cached objects under adapterLock, and raises
 * PublicDataChanged after releasing the lock.
 */
using Microsoft.Extensions.Logging;

using AutoMapper;

using FrameworkExt;

using InternalTypes.Device;

using SignalR.Events;

using AppService.USB;

namespace AppService.Controllers
{
    public class UsbTransmitterDataAdapter : IUsbTransmitterDataAdapter, IPublicDataEventSource
    {
        #region Private data members

        private readonly ILogger logger;

        private readonly IMapper mapper;

        private readonly IUsbTransmitterManager transmitterManager;

        private readonly object adapterLock = new();

        /// <summary>
        /// Written only by the handler; InitCache does not set it.
        /// </summary>
        private StreamSharingSettings usbSharingModeSettings = new ();

        private EnableSetting hostHidEnableSettings = new();

        private ActiveStatus hostHidStatus = new();

        #endregion Private data members

        #region Public events

        public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

        #endregion Public events

        #region Constructor

        public UsbTransmitterDataAdapter(ILoggerFactory loggerFactory, IMapper mapper, IUsbTransmitterManager transmitterManager)
        {
            logger = loggerFactory.CreateLogger<UsbReceiverDataAdapter>();

            this.mapper = mapper;

            this.transmitterManager = transmitterManager;

            this.transmitterManager.InternalDataChanged += InternalDataChangedHandler;

            InitCache();

            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        #endregion Constructor

        #region Inherited interface methods

        public ActiveStatus UsbHostHidStatus
        {
            get
            {
                lock (adapterLock)
                {
                    return hostHidStatus;
                }
            }
        }

        public EnableSetting HostHidEnableSettings
        {
            get
            {
                lock (adapterLock)
                {
                    return hostHidEnableSettings;
                }
            }
        }

        /// <summary>
        /// Passes only the Enable flag to the manager; the cached fields change when the manager
        /// reports a bool through InternalDataChanged.
        /// </summary>
        public OperationOutcome SetHostHidEnableSettings(EnableSetting newSettings) => transmitterManager.SetHostHidEnabled(newSettings.Enable);

        #endregion Inherited interface methods

        #region Private methods

        private void InitCache()
        {
            lock (adapterLock)
            {
                // The enable setting and the active status are both taken from the same
                // IsHostHidEnabled flag, so they start equal.
                hostHidEnableSettings = new()
                {
                    Enable = transmitterManager.IsHostHidEnabled
                };

                hostHidStatus = new()
                {
                    IsActive = transmitterManager.IsHostHidEnabled
                };
            }
        }

        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
        {
            var (operation, newValue) = args.Value;

            if (newValue == null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // A SharingMode is mapped to the public StreamSharingMode and published as the bare
            // settings object.
            if (newValue is SharingMode sharingMode)
            {
                lock (adapterLock)
                {
                    usbSharingModeSettings = new()
                    {
                        Mode = mapper.Map<StreamSharingMode>(sharingMode)
                    };
                }

                PublicDataChanged?.Invoke(this, new(new(operation, usbSharingModeSettings)));
                return;
            }

            // A bool value sets both the enable setting and the active status to that same value.
            if (newValue is bool usbHidLink)
            {
                lock (adapterLock)
                {
                    hostHidEnableSettings = new()
                    {
                        Enable = usbHidLink
                    };

                    hostHidStatus = new()
                    {
                        IsActive = usbHidLink
                    };
                }

                // One change raises two events, each carrying a tuple of a key string and the
                // object, unlike the sharing-mode event, which carries the object alone.
                PublicDataChanged?.Invoke(this, new(new(operation, ("settings.usb.hosthid", hostHidEnableSettings))));
                PublicDataChanged?.Invoke(this, new(new(operation, ("status.usb.hosthid", hostHidStatus))));
            }
        }

        private static string AdapterTag => "[Adapter/Settings/USB]";

        #endregion Private methods
    }
}
