/*
 * Keeps a locked cache of the device's NTP settings, NTP status, PTP settings and PTP status in
 * their public forms, and republishes the manager's changes to them. The constructor subscribes to
 * the manager's InternalDataChanged event and then fills all four fields by mapping the manager's
 * current values. Each later event is mapped by its runtime type into the matching field under
 * adapterLock, then raised again through PublicDataChanged with the cached public object. The
 * setters map their input to the manager's types and hand it on, and never write the cache
 * themselves.
 */
using System.Threading.Tasks;

using AutoMapper;

using Microsoft.Extensions.Logging;

using FrameworkExt;

using AppService.TimeSettings;
using SignalR.Events;
using InternalTypes.Device;

namespace AppService.Controllers
{
    public class TimeSettingsAdapter : ITimeSettingsAdapter, IPublicDataEventSource
    {
        #region Private data members

        private readonly ILogger<TimeSettingsAdapter> logger;

        private readonly IMapper mapper;

        private readonly ITimeSettingsManager manager;

        /// <summary>
        /// Guards the four cache fields; the getters, InitCache and UpdatePublicStatusData each
        /// take it around their read or replacement.
        /// </summary>
        private readonly object adapterLock = new();

        /// <summary>
        /// Each cache field starts as a default instance and is later replaced whole, never edited
        /// in place.
        /// </summary>
        private TimeSettings timeSettings = new ();

        private TimeKeepingStatus timeStatus = new ();

        private PtpGlobalSettings ptpSettings = new ();

        private PtpStatus ptpStatus = new ();

        #endregion Private data members

        #region Constructor

        public TimeSettingsAdapter(
            ILogger<TimeSettingsAdapter> logger,
            IMapper mapper,
            ITimeSettingsManager manager
        )
        {
            this.logger = logger;
            this.mapper = mapper;

            this.manager = manager;

            // Subscribing before InitCache lets a change raised during construction reach the
            // handler; InitCache then overwrites all four fields with the manager's current
            // values.
            manager.InternalDataChanged += InternalDataChangedHandler;

            InitCache(manager);

            this.logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        #endregion Constructor

        #region Public events

        public event EventHandler<FrameworkExt.EventArgs<(DataOperation, object)>>? PublicDataChanged;

        #endregion Public events

        #region Inherited interface methods & data members

        /// <summary>
        /// Returns the object held by the field at that moment; the lock only orders this read
        /// against a concurrent replacement.
        /// </summary>
        public TimeSettings TimeSettings
        {
            get
            {
                lock(adapterLock)
                {
                    return timeSettings;
                }
            }
        }
        public TimeKeepingStatus TimeStatus
        {
            get
            {
                lock (adapterLock)
                {
                    return timeStatus;
                }
            }
        }

        public PtpGlobalSettings PtpSettings
        {
            get
            {
                lock (adapterLock)
                {
                    return ptpSettings;
                }
            }
        }
        public PtpStatus PtpStatus
        {
            get
            {
                lock (adapterLock)
                {
                    return ptpStatus;
                }
            }
        }

        /// <summary>
        /// Maps the public change set to DeviceTimeSettings and passes it, with dateTime, to the
        /// manager, whose outcome is returned as is.
        /// </summary>
        public Task<OperationOutcome> SetNtpSettings(TimeSettingsChanges deviceTimeSettings, DateTime dateTime)
            => manager.SetNtpSettings(mapper.Map<DeviceTimeSettings>(deviceTimeSettings), dateTime);

        public Task<OperationOutcome> SetDeviceTime(DateTime dateTime)
            => manager.SetDeviceTime(dateTime);

        public Task<OperationOutcome> SetPtpSettings(PtpGlobalSettings ptpSettings)
            => manager.SetPtpSettings(mapper.Map<AppService.TimeSettings.GlobalPtpSettings>(ptpSettings));

        #endregion Inherited interface methods

        #region Private methods

        private void InitCache(ITimeSettingsManager manager)
        {
            lock (adapterLock)
            {
                timeSettings = mapper.Map<TimeSettings>(manager.NtpSettings);
                timeStatus = mapper.Map<TimeKeepingStatus>(manager.NtpStatus);
                ptpSettings = mapper.Map<PtpGlobalSettings>(manager.PtpSettings);
                ptpStatus = mapper.Map<PtpStatus>(manager.PtpStatus);
            }
        }

        /// <summary>
        /// Chooses the field to replace by the runtime type of newValue, one branch per manager
        /// type. A value of any other type leaves the cache unchanged. Example: a DeviceTimeStatus
        /// is mapped to TimeKeepingStatus and stored in timeStatus.
        /// </summary>
        private void UpdatePublicStatusData(object newValue)
        {
            lock(adapterLock)
            {
                if (newValue is AppService.TimeSettings.DeviceTimeSettings ntp) 
                {
                    timeSettings = mapper.Map<TimeSettings>(ntp);
                    return;
                }

                if (newValue is AppService.TimeSettings.DeviceTimeStatus ntps)
                {
                    timeStatus = mapper.Map<TimeKeepingStatus>(ntps);
                    return;
                }

                if (newValue is AppService.TimeSettings.GlobalPtpSettings ptp)
                {
                    ptpSettings = mapper.Map<PtpGlobalSettings>(ptp);
                    return;
                }

                if (newValue is AppService.TimeSettings.PtpStatus ptps)
                {
                    ptpStatus = mapper.Map<PtpStatus>(ptps);
                    return;
                }
            }
        }
        /// <summary>
        /// The operation is passed on but never inspected, so a Delete still replaces the cached
        /// object just as an update does.
        /// </summary>
        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
        {
            var (operation, newValue) = args.Value;

            if (newValue == null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            UpdatePublicStatusData(newValue);

            // Publishes the freshly cached public object, not the raw manager value; these type
            // checks mirror UpdatePublicStatusData, so a value of an unknown type raises no event.
            if (newValue is AppService.TimeSettings.DeviceTimeSettings)
                PublicDataChanged?.Invoke(this, new(new(operation, timeSettings)));
            else if (newValue is AppService.TimeSettings.DeviceTimeStatus)
                PublicDataChanged?.Invoke(this, new(new(operation, timeStatus)));
            else if (newValue is AppService.TimeSettings.GlobalPtpSettings)
                PublicDataChanged?.Invoke(this, new(new(operation, ptpSettings)));
            else if (newValue is AppService.TimeSettings.PtpStatus)
                 PublicDataChanged?.Invoke(this, new(new(operation, ptpStatus)));
        }

        private static string AdapterTag => "[Adapter/Settings/Time]";

        #endregion Private methods
    }
}
