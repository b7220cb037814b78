/*
 * Keeps the device's clock configuration (NTP or free-running time, and PTP on the R5 module) in
 * step with what is stored in time-settings.json, and reports live time and PTP status. Public
 * setters and PTP status events become entries on a prioritized queue. ProcessConsumption takes
 * them one at a time, applies them to the host or the module, and completes each entry's task with
 * an OperationOutcome. InitializeManagerAsync must run first: it starts a 15-second status poll,
 * loads the stored settings into BaseObject and reapplies them. Every accepted change is written
 * to both BaseObject and the file store, and is then announced through SignalInternalDataChanged.
 */
namespace AppService.TimeSettings;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AppService.Managers;
using InternalTypes.Device;
using InternalTypes.Network;
using AutoMapper;
using ConvertIP;
using ConvertIP.Types;
using FileStore;
using Microsoft.Extensions.Logging;
using LinuxExt;
using LinuxExt.Interfaces;
using SignalR.Events;
using LinuxExt.Types;
using PtpMode = InternalTypes.Device.PtpMode;
using PtpPriorityMode = InternalTypes.Device.PtpPriorityMode;
using Timer = System.Timers.Timer;

/// <inheritdoc cref="ITimeSettingsManager"/>
public partial class TimeSettingsManager : ManagerBase<TimeSettingsData, TimePriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ITimeSettingsManager
{
    /// <summary>
    /// Reads and changes the host's NTP state: the server list, enabling or disabling sync,
    /// restarting the service, and the polled status tuple.
    /// </summary>
    private readonly INtpTimeProvider networkTimeProvider;
    private readonly IBasicTimeProvider basicTimeProvider;
    private readonly IMapper mapper;
    private readonly IConvertIP convertIP;
    /// <summary>
    /// JSON-backed copy of the settings. Each successful change assigns BaseObject to it, so
    /// persistedSettings.Value is the last applied state that PTP changes compare against and roll
    /// back to.
    /// </summary>
    private readonly IFileStore<TimeSettingsData> persistedSettings;
    /// <summary>
    /// Created in the constructor but not started until InitializeManagerAsync calls
    /// UpdateTimeStatusData, so NtpStatus stays a default DeviceTimeStatus until the first tick.
    /// </summary>
    private readonly Timer pollingTimer;
    private readonly TimeSpan pollingTimeSpan = TimeSpan.FromSeconds(15);
    /// <summary>
    /// Both status fields are replaced with new objects on every update, never mutated, so the
    /// previous instance can be passed along as the old value when a change is signalled.
    /// </summary>
    private PtpStatus ptpStatus = new();
    private DeviceTimeStatus deviceTimeStatus = new();
    
    /// <summary>
    /// Initializes a new instance of the <see cref="TimeSettingsManager"/> class.
    /// </summary>
    /// <param name="loggerFactory">
    /// API for configuring logging for the application.
    /// </param>
    /// <param name="fileStoreFactory">
    /// Factory for creating json file store.
    /// </param>
    /// <param name="mapper">
    /// Object-object mapping service.
    /// </param>
    /// <param name="convertIP">
    /// Used for R5 module functions.
    /// </param>
    /// <param name="r5StatusProvider">
    /// Provides information of changes in PTP status.
    /// </param>
    /// <param name="basicTimeProvider">
    /// Provides device's current time and manual time adjustment. 
    /// </param>
    /// <param name="networkTimeProvider">
    /// Provides ntp supplied servers and device's status information.
    /// </param>
    public TimeSettingsManager(
        ILoggerFactory loggerFactory,
        IFileStoreFactory fileStoreFactory,
        IMapper mapper,
        IConvertIP convertIP,
        IR5StatusProvider r5StatusProvider,
        IBasicTimeProvider basicTimeProvider,
        INtpTimeProvider networkTimeProvider)
            : base(new TimeQueue(loggerFactory), loggerFactory)
    {
        // The PTP status is taken directly here, outside the queue, so PtpStatus holds the
        // module's current state before any event arrives. Later changes come in through the event
        // handler and the queue.
        this.convertIP = convertIP;
        this.basicTimeProvider = basicTimeProvider;
        this.mapper = mapper;
        this.networkTimeProvider = networkTimeProvider;
        // The file store is created with a 1500 ms interval.
        persistedSettings = fileStoreFactory.Create<TimeSettingsData>("time-settings.json", TimeSpan.FromMilliseconds(1500));
        r5StatusProvider.PtpStatusChanged += R5StatusProvider_PtpStatusChanged;
        ProcessPtpStatusUpdate(r5StatusProvider.CurrentPtpStatus);
        pollingTimer = new Timer();
    }

    /// <inheritdoc cref="ITimeSettingsGetters"/>
    public DeviceTimeSettings NtpSettings => BaseObject.DeviceTimeSettings;

    /// <inheritdoc cref="ITimeSettingsGetters"/>
    public DeviceTimeStatus NtpStatus => deviceTimeStatus;

    /// <inheritdoc cref="ITimeSettingsGetters"/>
    public GlobalPtpSettings PtpSettings => BaseObject.PtpSettings;

    /// <inheritdoc cref="ITimeSettingsGetters"/>
    public PtpStatus PtpStatus => ptpStatus;

    /// <inheritdoc />
    protected override string ManagerTag => "[Settings/Time]";

    /// <inheritdoc cref="ITimeSettingsManager"/>
    public Task<OperationOutcome> SetNtpSettings(DeviceTimeSettings deviceTimeSettings, DateTime dateTime)
    {
        // The returned task finishes only when ProcessConsumption has handled the entry and set
        // its TaskCompletionSource. Callers therefore wait behind any earlier queued work.
        return EnqueueItem(new NtpSettingsChangeEntry
            {
                Settings = deviceTimeSettings,
                DeviceTime = dateTime
            },
            TimePriority.SettingsChange);
    }

    /// <inheritdoc cref="ITimeSettingsManager"/>
    public Task<OperationOutcome> SetDeviceTime(DateTime dateTime)
    {
        // Setting the clock this way does not touch the NTP configuration or the persisted
        // settings, and no change is signalled.
        return EnqueueItem(new DeviceTimeChangeEntry { DeviceTime = dateTime }, TimePriority.SettingsChange);
    }

    /// <inheritdoc cref="ITimeSettingsSetters"/>
    public Task<OperationOutcome> SetPtpSettings(GlobalPtpSettings ptpSettings)
    {
        return EnqueueItem(new PtpSettingsChangeEntry
            {
                Settings = ptpSettings
            },
            TimePriority.SettingsChange);
    }

    /// <inheritdoc />
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        // When initialization has already been done, nothing is reapplied and NothingToUpdate is
        // returned.
        OperationOutcome returnValue = OperationOutcome.NothingToUpdate;
        if (!InitDone)
        {
            // The poll is started before the settings are loaded and applied.
            UpdateTimeStatusData();
            // BaseObject must be loaded from the file before InitializeTimeSettingsDataAsync,
            // which reads it and builds defaults from the host when nothing was stored.
            BaseObject = persistedSettings.Value;
            InitializeTimeSettingsDataAsync();
            Logger.LogInformation("{ManagerTag} Initialized successfully.", ManagerTag);
            FireFirstEventToInitializeObserver();
            returnValue = OperationOutcome.Success;
        }
        return Task.FromResult(returnValue);
    }
    
    /// <inheritdoc />
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
    {
        // Entries are matched by their runtime type. Each branch runs the matching Process method
        // and completes that entry's task with the outcome.
        if (entry?.Value is PtpStatusChangeEntry ptpStatusChangeEntry)
        {
            OperationOutcome returnValue = ProcessPtpStatusUpdate(ptpStatusChangeEntry.LatestStatus);
            ptpStatusChangeEntry.TaskCompletionSource.SetResult(returnValue);
        }
        else if (entry?.Value is DeviceTimeChangeEntry deviceTimeChangeEntry)
        {
            OperationOutcome returnValue = ProcessSetDeviceTime(deviceTimeChangeEntry.DeviceTime);
            deviceTimeChangeEntry.TaskCompletionSource.SetResult(returnValue);
        }
        else if (entry?.Value is NtpSettingsChangeEntry ntpSettingsEntry)
        {
            OperationOutcome returnValue = ProcessSetNtpSettings(ntpSettingsEntry.Settings, ntpSettingsEntry.DeviceTime);
            ntpSettingsEntry.TaskCompletionSource.SetResult(returnValue);
        }
        else if (entry?.Value is PtpSettingsChangeEntry ptpSettingsEntry)
        {
            OperationOutcome returnValue = ProcessSetPtpSettings(ptpSettingsEntry.Settings);
            ptpSettingsEntry.TaskCompletionSource.SetResult(returnValue);
        }
    }

    /// <inheritdoc />
    protected override TimeSettingsData InitBaseObject() => new();

    /// <summary>
    /// The pattern matches a run of dots, word characters and hyphens, and is used below to accept
    /// only server names made entirely of those characters.
    /// </summary>
    [GeneratedRegex(@"[.\w-]+")]
    private static partial Regex NtpSettingsRegex();

    private OperationOutcome ProcessSetDeviceTime(DateTime dateTime)
    {
        // The provider's boolean result is turned into DeviceTimeChangeError or Success.
        bool changeTimeResult = basicTimeProvider.ChangeTime(dateTime);
        if (!changeTimeResult)
        {
            return OperationOutcome.DeviceTimeChangeError;
        }
        return OperationOutcome.Success;
    }

    /// <summary>
    /// Validates the NTP settings, then applies them to the host: with NTP the servers are written
    /// and synchronization is switched on; with free running it is switched off and the clock is
    /// set to the given time. The settings are persisted only when every step succeeded.
    /// </summary>
    private OperationOutcome ProcessSetNtpSettings(DeviceTimeSettings deviceTimeSettings, DateTime dateTime)
    {
        // An uninitialized settings object and an undefined Method both return
        // TimeMethodNotDefined before the host is changed.
        if (!deviceTimeSettings.IsInitialized() || !Enum.IsDefined(deviceTimeSettings.Method))
        {
            Logger.LogError("{ManagerTag} Cannot set time settings: Method {Method} is not defined.", ManagerTag, deviceTimeSettings.Method);
            return OperationOutcome.TimeMethodNotDefined;
        }

        if (deviceTimeSettings.Method == DeviceTimeMethod.NTP)
        {
            // Null and whitespace-only entries are dropped. For example, ["pool.ntp.org", " ",
            // null] becomes ["pool.ntp.org"], and a null list becomes an empty one.
            List<string> ntpServers = deviceTimeSettings.NtpServers?.Where(s => !string.IsNullOrWhiteSpace(s)).ToList() ?? new List<string>();
            if (ntpServers.Count == 0)
            {
                Logger.LogError("{ManagerTag} Cannot enable NTP with an empty server list.", ManagerTag);
                return OperationOutcome.MissingNtpServerList;
            }
            if (ntpServers.Any(server => server.Length >= 255 || NtpSettingsRegex().Match(server).Value != server))
            {
                Logger.LogError("{ManagerTag} Cannot set NTP servers: invalid address in {Servers}.", ManagerTag, string.Join(", ", ntpServers));
                return OperationOutcome.InvalidArgument;
            }
            // The || short-circuits, so NTP is enabled only after the server list was written
            // without error.
            if (networkTimeProvider.UpdateNtpServers(ntpServers) != LinuxError.None || networkTimeProvider.EnableNtp() != LinuxError.None)
            {
                Logger.LogError("{ManagerTag} Error occurred while trying to enable NTP.", ManagerTag);
                return OperationOutcome.Failure;
            }
            // The restart's result is not checked. The filtered list replaces the caller's list,
            // so blank entries are never persisted.
            networkTimeProvider.RestartService();
            deviceTimeSettings = deviceTimeSettings with { NtpServers = ntpServers };
        }
        else
        {
            // Every defined method other than NTP takes this branch: sync is turned off, then the
            // clock is set to the time passed in.
            if (networkTimeProvider.DisableNtp() != LinuxError.None)
            {
                Logger.LogError("{ManagerTag} Error occurred while trying to disable NTP.", ManagerTag);
                return OperationOutcome.Failure;
            }
            OperationOutcome timeOutcome = ProcessSetDeviceTime(dateTime);
            if (timeOutcome != OperationOutcome.Success)
            {
                Logger.LogError("{ManagerTag} Error occurred while trying to set the device time to {DateTime}.", ManagerTag, dateTime);
                return timeOutcome;
            }
        }

        // The chained assignment updates the in-memory settings and the file with the same record.
        // Any earlier failure has returned before this, so neither changes.
        persistedSettings.Value = BaseObject = BaseObject with { DeviceTimeSettings = deviceTimeSettings };
        Logger.LogInformation("{ManagerTag} Time settings changed to {NewSettings}", ManagerTag, deviceTimeSettings);
        SignalInternalDataChanged(this, DataOperation.Update, deviceTimeSettings);
        return OperationOutcome.Success;
    }

    /// <summary>
    /// With isInit the module is always reprogrammed and nothing is persisted. Otherwise the
    /// request is compared with the stored settings and only the needed module calls are made.
    /// </summary>
    private OperationOutcome ProcessSetPtpSettings(GlobalPtpSettings globalPtpSettings, bool isInit = false)
    {
        if (globalPtpSettings.Settings is null)
        {
            Logger.LogError("{ManagerTag} Cannot set null PTP parameters.", ManagerTag);
            // Validation runs in order (null settings, undefined mode, Leader mode, log intervals,
            // then the two priorities), and the first failure decides the outcome.
            return OperationOutcome.GlobalPtpSettingsIndefined;
        }
        PtpSettings localPtpSettings = globalPtpSettings.Settings;
        if (!Enum.IsDefined(localPtpSettings.Mode))
        {
            Logger.LogError("{ManagerTag} Cannot set PTP settings: Mode is not defined.", ManagerTag);
            return OperationOutcome.PtpModeIndefined;
        }
        if (localPtpSettings.Mode == PtpMode.Leader)
        {
            Logger.LogError("{ManagerTag} Cannot set PTP settings: Mode cannot be set to Leader.", ManagerTag);
            return OperationOutcome.ForbiddenPtpMode;
        }
        if (!AreLogIntervalsValid(localPtpSettings.LogSyncInterval, localPtpSettings.LogAnnounceInterval, localPtpSettings.LogDelayReqInterval))
        {
            Logger.LogError("{ManagerTag} Cannot set PTP settings: Log intervals out of range.", ManagerTag);
            return OperationOutcome.PtpLogIntervalsOutOfRange;
        }
        // Priority 1 is range-checked for Custom mode in every PTP mode; no mode is passed, which
        // selects that branch.
        if (!ArePriorityInputsValid(localPtpSettings.Priority1, localPtpSettings.Priority1Mode))
        {
            Logger.LogError("{ManagerTag} Cannot set PTP settings: Priority 1 value is out of range.", ManagerTag);
            return OperationOutcome.PtpLogIntervalsOutOfRange;
        }
        // Priority 2 passes the mode, so its range is enforced only when the mode is BestMasterClock; in
        // other modes any Custom value is accepted.
        if (!ArePriorityInputsValid(localPtpSettings.Priority2, localPtpSettings.Priority2Mode, localPtpSettings.Mode))
        {
            Logger.LogError("{ManagerTag} Cannot set PTP settings: Priority 2 value is out of range.", ManagerTag);
            return OperationOutcome.PtpLogIntervalsOutOfRange;
        }

        // This is the last stored parameter set, or Default if none was stored. It is what the
        // module is reprogrammed back to when enabling fails after new parameters were written.
        PtpSettings previousSetting = persistedSettings.Value.PtpSettings.Settings ?? AppService.TimeSettings.PtpSettings.Default;
        if (isInit)
        {
            // At start-up PTP is disabled first, so the parameters are written while it is off.
            bool rC = convertIP.SetPtpEnabled(false);
            if (!rC)
            {
                Logger.LogError("{ManagerTag} Error occurred while trying to disable PTP on R5", ManagerTag);
                return OperationOutcome.UnableToChangeR5PtpSettings;
            }

            // In this call and the ones below, Automatic priority modes send 0 instead of the
            // stored priority. Only the IPv6 flag of InternetProtocol is passed, as a bool.
            bool a = convertIP.SetPtpSettings(
                mapper.Map<ConvertIP.Types.PtpMode>(localPtpSettings.Mode),
                localPtpSettings.InternetProtocol.HasFlag(IpConfiguration.IPv6),
                localPtpSettings.Domain,
                localPtpSettings.LogSyncInterval,
                localPtpSettings.LogAnnounceInterval,
                localPtpSettings.LogDelayReqInterval,
                localPtpSettings.IsDelayReqEnabled,
                localPtpSettings.Priority1Mode == PtpPriorityMode.Automatic ? 0 : localPtpSettings.Priority1,
                localPtpSettings.Priority2Mode == PtpPriorityMode.Automatic ? 0 : localPtpSettings.Priority2);

            if (!a)
            {
                Logger.LogError("{ManagerTag} Error occurred while trying to set new PTP settings on R5.", ManagerTag);
                return OperationOutcome.UnableToChangeR5PtpSettings;
            }

            // The enable state comes from the stored settings, not from globalPtpSettings. If this
            // fails, the previous parameters are written back and the result of that write is
            // ignored.
            bool r = convertIP.SetPtpEnabled(persistedSettings.Value.PtpSettings.IsEnabled);
            if (!r)
            {
                Logger.LogError("{ManagerTag} Error occurred while trying to {PtpStatus} PTP on R5", ManagerTag, globalPtpSettings.IsEnabled ? "enable" : "disable");
                _ = convertIP.SetPtpSettings(
                    mapper.Map<ConvertIP.Types.PtpMode>(previousSetting.Mode),
                    previousSetting.InternetProtocol.HasFlag(IpConfiguration.IPv6),
                    previousSetting.Domain,
                    previousSetting.LogSyncInterval,
                    previousSetting.LogAnnounceInterval,
                    previousSetting.LogDelayReqInterval,
                    previousSetting.IsDelayReqEnabled,
                    previousSetting.Priority1Mode == PtpPriorityMode.Automatic ? 0 : previousSetting.Priority1,
                    previousSetting.Priority2Mode == PtpPriorityMode.Automatic ? 0 : previousSetting.Priority2);
                return OperationOutcome.UnableToChangeR5PtpSettings;
            }
        }
        else
        {
            // An identical request returns NothingToUpdate without any module call, log entry or
            // change signal.
            if (globalPtpSettings == persistedSettings.Value.PtpSettings)
            {
                return OperationOutcome.NothingToUpdate;
            }
            // Disable request: PTP is switched off only if it is currently on, and parameters are
            // written only if they differ, so the module ends up disabled with the requested
            // parameters.
            if (!globalPtpSettings.IsEnabled)
            {
                if (persistedSettings.Value.PtpSettings.IsEnabled)
                {
                    bool r = convertIP.SetPtpEnabled(false);
                    if (!r)
                    {
                        Logger.LogError("{ManagerTag} Error occurred while trying to disable PTP on R5", ManagerTag);
                        return OperationOutcome.UnableToChangeR5PtpSettings;
                    }
                }
                if (globalPtpSettings.Settings != persistedSettings.Value.PtpSettings.Settings)
                {
                    bool a = convertIP.SetPtpSettings(
                        mapper.Map<ConvertIP.Types.PtpMode>(localPtpSettings.Mode),
                        localPtpSettings.InternetProtocol.HasFlag(IpConfiguration.IPv6),
                        localPtpSettings.Domain,
                        localPtpSettings.LogSyncInterval,
                        localPtpSettings.LogAnnounceInterval,
                        localPtpSettings.LogDelayReqInterval,
                        localPtpSettings.IsDelayReqEnabled,
                        localPtpSettings.Priority1Mode == PtpPriorityMode.Automatic ? 0 : localPtpSettings.Priority1,
                        localPtpSettings.Priority2Mode == PtpPriorityMode.Automatic ? 0 : localPtpSettings.Priority2);

                    if (!a)
                    {
                        Logger.LogError("{ManagerTag} Error occurred while trying to set new PTP settings on R5.", ManagerTag);
                        return OperationOutcome.UnableToChangeR5PtpSettings;
                    }
                }
            }
            else
            {
                // Enable request: for example, if PTP is on with settings A and B is requested,
                // the calls are disable, write B, enable. If only IsEnabled changes, just the
                // enable call is made.
                if (globalPtpSettings.Settings != persistedSettings.Value.PtpSettings.Settings)
                {
                    if (persistedSettings.Value.PtpSettings.IsEnabled)
                    {
                        bool r = convertIP.SetPtpEnabled(false);
                        if (!r)
                        {
                            Logger.LogError("{ManagerTag} Error occurred while trying to disable PTP on R5", ManagerTag);
                            return OperationOutcome.UnableToChangeR5PtpSettings;
                        }
                    }
                    bool a = convertIP.SetPtpSettings(
                        mapper.Map<ConvertIP.Types.PtpMode>(localPtpSettings.Mode),
                        localPtpSettings.InternetProtocol.HasFlag(IpConfiguration.IPv6),
                        localPtpSettings.Domain,
                        localPtpSettings.LogSyncInterval,
                        localPtpSettings.LogAnnounceInterval,
                        localPtpSettings.LogDelayReqInterval,
                        localPtpSettings.IsDelayReqEnabled,
                        localPtpSettings.Priority1Mode == PtpPriorityMode.Automatic ? 0 : localPtpSettings.Priority1,
                        localPtpSettings.Priority2Mode == PtpPriorityMode.Automatic ? 0 : localPtpSettings.Priority2);
                    
                    if (!a)
                    {
                        Logger.LogError("{ManagerTag} Error occurred while trying to set new PTP settings on R5.", ManagerTag);
                        return OperationOutcome.UnableToChangeR5PtpSettings;
                    }
                }

                // Enable is requested even when PTP is already on and nothing else changed.
                bool enabled = convertIP.SetPtpEnabled(true);
                if (!enabled)
                {
                    Logger.LogError("{ManagerTag} Error occurred while trying to enable PTP on R5", ManagerTag);
                    // On failure, the old parameters are restored if new ones were written, and
                    // the stored enabled state is reapplied. The results of these restoring calls
                    // are ignored.
                    if (globalPtpSettings.Settings != persistedSettings.Value.PtpSettings.Settings)
                    {
                        _ = convertIP.SetPtpSettings(
                            mapper.Map<ConvertIP.Types.PtpMode>(previousSetting.Mode),
                            previousSetting.InternetProtocol.HasFlag(IpConfiguration.IPv6),
                            previousSetting.Domain,
                            previousSetting.LogSyncInterval,
                            previousSetting.LogAnnounceInterval,
                            previousSetting.LogDelayReqInterval,
                            previousSetting.IsDelayReqEnabled,
                            previousSetting.Priority1Mode == PtpPriorityMode.Automatic ? 0 : previousSetting.Priority1,
                            previousSetting.Priority2Mode == PtpPriorityMode.Automatic ? 0 : previousSetting.Priority2);
                    }
                    _ = convertIP.SetPtpEnabled(persistedSettings.Value.PtpSettings.IsEnabled);
                    return OperationOutcome.UnableToChangeR5PtpSettings;
                }
            }

            // This is reached only when every module call succeeded, so the stored settings always
            // reflect a state the module accepted.
            persistedSettings.Value = BaseObject = BaseObject with { PtpSettings = globalPtpSettings };
        }
        // The init path also ends here, so start-up logs and signals the settings even though it
        // persisted nothing.
        Logger.LogInformation("{ManagerTag} PTP status changed to {NewStatus}", ManagerTag, globalPtpSettings);
        SignalInternalDataChanged(this, DataOperation.Update, globalPtpSettings);
        return OperationOutcome.Success;
    }

    private bool AreLogIntervalsValid(int syncInterval, int announceInterval, int delayReqInterval)
    {
        // All bounds are inclusive: sync from -7 to 1, announce from 0 to 4, and delay request
        // from 0 to 5. Only the first value out of range is logged.
        if (syncInterval is > 1 or < (-7))
        {
            Logger.LogError("{ManagerTag} Sync interval {Interval} out of range [-7, 1].", ManagerTag, syncInterval);
            return false;
        }
        if (announceInterval is > 4 or < 0)
        {
            Logger.LogError("{ManagerTag} Announcement interval {Interval} out of range [0, 4].", ManagerTag, announceInterval);
            return false;
        }
        if (delayReqInterval is > 5 or < 0)
        {
            Logger.LogError("{ManagerTag} Delay required interval {Interval} out of range [0, 5].", ManagerTag, delayReqInterval);
            return false;
        }
        return true;
    }

    /// <summary>
    /// With mode null this applies the Priority 1 rule; with a mode it applies the Priority 2 rule,
    /// which checks the range only for BestMasterClock. Automatic priority mode is never range-checked.
    /// </summary>
    private bool ArePriorityInputsValid(int priority, PtpPriorityMode ptpPriority, PtpMode? mode = null)
    {
        // An undefined priority mode fails in both rules.
        if (!Enum.IsDefined(ptpPriority))
        {
            Logger.LogError("{ManagerTag} Ptp Priority Mode {PriorityMode} is not defined.", ManagerTag, ptpPriority);
            return false;
        }
        if (mode is null)
        {
            // Example: Custom with 0 or 256 fails, Custom with 128 passes, and Automatic with 0
            // passes.
            if (ptpPriority == PtpPriorityMode.Custom && priority is < 1 or > 255)
            {
                Logger.LogError("{ManagerTag} Priority 1 input {Priority} out of range [1, 255].", ManagerTag, priority);
                return false;
            }
        }
        else if (ptpPriority == PtpPriorityMode.Custom && mode == PtpMode.BestMasterClock && priority is < 1 or > 255)
        {
            Logger.LogError("{ManagerTag} Priority 2 input {Priority} out of range [1, 255].", ManagerTag, priority);
            return false;
        }
        return true;
    }

    private void InitializeTimeSettingsDataAsync()
    {
        // The current UTC time is passed on. It is only used if the settings are not NTP, in which
        // case the clock is set to this moment.
        DateTime deviceTime = DateTime.UtcNow;

        DeviceTimeSettings deviceTimeSettings = BaseObject.DeviceTimeSettings;
        // When no settings were stored, the host's current server list and running method become
        // the starting settings, mapped to DeviceTimeMethod.
        if (!deviceTimeSettings.IsInitialized())
        {
            List<string> timeSettingServers = networkTimeProvider.GetTimeSettingsServers();
            (TimeRunningMethod method, _, _, _) = networkTimeProvider.GetTimeStatusData();

            deviceTimeSettings = new DeviceTimeSettings
            {
                Method = mapper.Map<DeviceTimeMethod>(method),
                NtpServers = timeSettingServers
            };
        }

        // The outcome is discarded. On success the settings are persisted and signalled; on
        // failure BaseObject keeps what was loaded.
        _ = ProcessSetNtpSettings(deviceTimeSettings, deviceTime);

        GlobalPtpSettings globalPtpSettings = BaseObject.PtpSettings;
        PtpSettings? ptpSettings = globalPtpSettings.Settings;
        // Missing or Empty PTP parameters are replaced by Default with PTP disabled, for this call
        // only. They are not persisted here.
        if (ptpSettings is null || ptpSettings == AppService.TimeSettings.PtpSettings.Empty)
        {
            ptpSettings = AppService.TimeSettings.PtpSettings.Default;
            globalPtpSettings = globalPtpSettings with
            {
                IsEnabled = false,
                Settings = ptpSettings
            };
        }
        // The isInit flag forces the module to be reprogrammed and skips persisting. Its outcome
        // is discarded.
        _ = ProcessSetPtpSettings(globalPtpSettings, true);
    }

    private void UpdateTimeStatusData()
    {
        // The handler is attached here. With AutoReset the timer keeps firing every 15 seconds
        // until it is stopped.
        pollingTimer.Elapsed += OnElapsedTime;
        pollingTimer.Interval = pollingTimeSpan.TotalMilliseconds;
        pollingTimer.Enabled = true;
        pollingTimer.AutoReset = true;
        pollingTimer.Start();
    }

    /// <summary>
    /// Runs on the timer's callback, outside the queue. It builds a fresh status from the
    /// provider's tuple, swaps it in, and signals the new and old values.
    /// </summary>
    private void OnElapsedTime(object? sender, System.Timers.ElapsedEventArgs e)
    {
        (TimeRunningMethod method, DateTime currentTime, string ntpServerInUse, bool isNtpSyncAchieved) = networkTimeProvider.GetTimeStatusData();
        DeviceTimeStatus newDeviceTimeStatus = new()
        {
            Method = method,
            CurrentTime = currentTime,
            NtpServerInUse = ntpServerInUse,
            IsNtpSyncAchieved = isNtpSyncAchieved
        };
        DeviceTimeStatus oldDeviceTimeStatus = deviceTimeStatus;
        deviceTimeStatus = newDeviceTimeStatus;
        SignalInternalDataChanged(this, DataOperation.Update, newDeviceTimeStatus, oldDeviceTimeStatus);
    }

    /// <summary>
    /// Converts the module's raw status for display. Called from the constructor and from queued
    /// status entries.
    /// </summary>
    private OperationOutcome ProcessPtpStatusUpdate(ConvertIP.Types.PtpStatus ptpStatus)
    {
        Logger.LogInformation("{ManagerTag} [PTPSTATUS] {entry}.", ManagerTag, ptpStatus);
        // ClockIdentity is joined as colon-separated two-digit uppercase hex, so elements 0, 27
        // and 255 give "00:1B:FF". A null identity becomes an empty string.
        PtpStatus latestPtpStatus = new()
        {
            State = ptpStatus.State,
            ClockIdentity = ptpStatus.ClockIdentity != null 
                ? string.Join(":", ptpStatus.ClockIdentity.Select(k => $"{k:X2}")) 
                : string.Empty,
            SyncInterval = ptpStatus.SyncInterval,
            RawOffset = $"{ptpStatus.OffsetFromMasterInSec:D10}s {ptpStatus.OffsetFromMasterInNSec:D11}ns"
        };
        PtpStatus previousPtpStatus = this.ptpStatus;
        this.ptpStatus = latestPtpStatus;
        SignalInternalDataChanged(this, DataOperation.Update, latestPtpStatus, previousPtpStatus);
        // Always Success; the status is stored and signalled whatever it contains.
        return OperationOutcome.Success;
    }

    private void R5StatusProvider_PtpStatusChanged(object? sender, R5StatusChangedEventArgs<ConvertIP.Types.PtpStatus> e)
    {
        // The event only enqueues the change, at PtpStatus priority. The returned task is
        // discarded and the update is applied when the consumer reaches it.
        EnqueueItem(new PtpStatusChangeEntry(e.PreviousStatus, e.Status), TimePriority.PtpStatus);
    }

    /// <summary>
    /// Queue entry carrying the module's previous and latest PTP status from a change event.
    /// </summary>
    private class PtpStatusChangeEntry : ManagerEntry<OperationOutcome>
    {
        public PtpStatusChangeEntry(ConvertIP.Types.PtpStatus previousStatus, ConvertIP.Types.PtpStatus latestStatus)
        {
            PreviousStatus = previousStatus;
            LatestStatus = latestStatus;
        }

        public ConvertIP.Types.PtpStatus PreviousStatus { get; init; }

        public ConvertIP.Types.PtpStatus LatestStatus { get; init; }
    }

    /// <summary>
    /// Queue entry for a PTP settings request, handled by ProcessSetPtpSettings.
    /// </summary>
    private class PtpSettingsChangeEntry : ManagerEntry<OperationOutcome>
    {
        public required GlobalPtpSettings Settings { get; init; }
    }

    /// <summary>
    /// Queue entry for NTP settings. DeviceTime is the clock value applied when the method is not
    /// NTP.
    /// </summary>
    private class NtpSettingsChangeEntry : ManagerEntry<OperationOutcome>
    {
        public required DeviceTimeSettings Settings { get; init; }

        public required DateTime DeviceTime { get; init; }
    }

    /// <summary>
    /// Queue entry for a plain clock change, handled by ProcessSetDeviceTime.
    /// </summary>
    private class DeviceTimeChangeEntry : ManagerEntry<OperationOutcome>
    {
        public required DateTime DeviceTime { get; init; }

    }
}
