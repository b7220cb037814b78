using AppService.Diagnostics.R5;
using AppService.Managers;
using ConvertIP;
using ConvertIP.Types;
using InternalTypes.Device;
using InternalTypes.Diagnostics;
using InternalTypes.Streaming;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using OtherSettings = AppService.Diagnostics.R5.OtherSettings;
using ServiceStatus = InternalTypes.Diagnostics.ServiceStatus;

namespace AppService.Diagnostics;

/// <summary>
///     Contains methods to control Converter R5 diagnostics.
/// </summary>
public class DiagnosticR5Manager : ManagerBase<DiagnosticR5Data, DeviceEventsPriority, ManagerEntry<OperationOutcome>,
        OperationOutcome>,
    IDiagnosticR5Manager
{
    private readonly ICipDiagnosticsProvider cipDiagnosticsProvider;
    private readonly IConvertIP convertIP;
    private readonly AutoMapper.IMapper mapper;

    /// <summary>
    ///     Initializes instance of a <see cref="DiagnosticR5Manager" /> class.
    /// </summary>
    /// <param name="loggerFactory">Factory that creates loggers.</param>
    /// <param name="mapper">Object mapping interface.</param>
    public DiagnosticR5Manager(ILoggerFactory loggerFactory, AutoMapper.IMapper mapper, IConvertIP convertIP,
        ICipDiagnosticsProvider cipDiagnosticsProvider) : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.mapper = mapper;
        this.convertIP = convertIP;
        this.cipDiagnosticsProvider = cipDiagnosticsProvider;
    }

    /// <inheritdoc />
    public ControlSettings ControlSettings => BaseObject.R5DiagnosticControlSettings;

    /// <inheritdoc />
    public StreamingConfig DiagData => BaseObject.R5StreamingConfig;

    /// <inheritdoc />
    public DeviceStatus DeviceStatus => BaseObject.DeviceStatus;

    /// <inheritdoc />
    public OtherSettings OtherSettings => BaseObject.OtherSettings;

    /// <inheritdoc />
    protected override string ManagerTag => "[Settings/Diagnostics]";

    /// <inheritdoc />
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        // Runs before the first event so that observers are first notified with the state loaded
        // from disk or the defaults, and never with the empty object from InitBaseObject.
        InitializeR5DiagnosticDataAsync();
        FireFirstEventToInitializeObserver();

        // Always reports success: a failed read falls back to defaults, and only exceptions from
        // the provider can stop initialization.
        Logger.LogInformation("{ManagerTag} Initialized successfully.", ManagerTag);
        return Task.FromResult(OperationOutcome.Success);
    }

    /// <inheritdoc />
    public Task<OperationOutcome> UpdateDiagnosticR5StatusAsync()
        => EnqueueItem(new UpdateDeviceStatusEntry(), DeviceEventsPriority.DeviceChange);

    /// <inheritdoc />
    public Task<OperationOutcome> UpdateDiagnosticDataConfigAsync()
        => EnqueueItem(new UpdateDataConfigEntry(), DeviceEventsPriority.DeviceChange);

    /// <summary>
    ///     Asynchronously tries to change diagnostic R5 settings.
    /// </summary>
    /// <param name="controlSettings">Control settings to apply.</param>
    /// <returns>Outcome of the operation.</returns>
    public Task<OperationOutcome> SetR5DiagnosticControlSettingsAsync(ControlSettings controlSettings)
        => EnqueueItem(new ControlSettingsChangeEntry(controlSettings), DeviceEventsPriority.DeviceChange);

    /// <summary>
    ///     Asynchronously tries to change the rest of the diagnostic options.
    /// </summary>
    /// <param name="otherSettings">Diagnostic options to apply.</param>
    /// <returns>Outcome of the operation.</returns>
    public Task<OperationOutcome> SetDiagnosticOtherSettingsAsync(OtherSettings otherSettings)
        => EnqueueItem(new OtherSettingsChangeEntry(otherSettings), DeviceEventsPriority.DeviceChange);

    /// <inheritdoc />
    protected override DiagnosticR5Data InitBaseObject() => new();

    /// <inheritdoc />
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
    {
        // Every branch must set its entry's TaskCompletionSource exactly once; a branch that
        // returns without it leaves the caller awaiting forever.
        if (entry?.Value is UpdateDeviceStatusEntry updateDeviceStatusEntry)
        {
            Logger.LogTrace("{ControllerTag} Processing device Status update entry.", ManagerTag);
            var outcome = ProcessUpdateDeviceStatus();

            // Set the Entry's completionSource to unblock the awaiting HTTP request.
            updateDeviceStatusEntry.TaskCompletionSource.SetResult(outcome);
            return;
        }

        if (entry?.Value is UpdateDataConfigEntry updateDataConfigEntry)
        {
            Logger.LogTrace("{ControllerTag} Processing data configuration update entry.", ManagerTag);
            var outcome = ProcessUpdateDataConfig();

            // Set the Entry's completionSource to unblock the awaiting HTTP request.
            updateDataConfigEntry.TaskCompletionSource.SetResult(outcome);
            return;
        }

        if (entry?.Value is ControlSettingsChangeEntry controlSettingsChangeEntry)
        {
            Logger.LogTrace("{ControllerTag} Processing control settings change entry.", ManagerTag);
            var outcome = ProcessChangeControlSettings(controlSettingsChangeEntry.ControlSettings);

            // Set the Entry's completionSource to unblock the awaiting HTTP request.
            controlSettingsChangeEntry.TaskCompletionSource.SetResult(outcome);
            return;
        }

        if (entry?.Value is OtherSettingsChangeEntry otherSettingsChangeEntry)
        {
            Logger.LogTrace("{ControllerTag} Processing other settings change entry.", ManagerTag);
            var outcome = ProcessChangeOtherSettings(otherSettingsChangeEntry.OtherSettings);

            // Set the Entry's completionSource to unblock the awaiting HTTP request.
            otherSettingsChangeEntry.TaskCompletionSource.SetResult(outcome);
            return;
        }

        // An unrecognized entry type gets no result set, so whoever enqueued it is never
        // completed; a new entry type needs its own branch above.
        Logger.LogError("{ControllerTag} Unknown action request {QueueEntryType} - no processing done !", ManagerTag,
            entry?.Value?.GetType().Name ?? "null");
    }

    /// <summary>
    ///     Attempts to retrieve changes in the device status.
    /// </summary>
    /// <returns>
    ///     Outcome of the operation.<br />
    ///     <see cref="OperationOutcome.Success" /> if the operation was successful.<br />
    ///     <see cref="OperationOutcome.FailedNoHardware" /> if the device status could not be retrieved.
    /// </returns>
    private OperationOutcome ProcessUpdateDeviceStatus()
    {
        // A null result means the device is not open; the stored status is then left untouched and
        // no event is raised.
        var result = convertIP.GetDiagnosticDeviceStatus();
        if (result.HasValue) // If the device is open.
        {
            var origStatus = BaseObject.DeviceStatus;

            // Convert the status.
            var services = new List<ServiceStatus>();
            // Each hardware service record is mapped one by one, so an empty servicesStatus yields
            // an empty list rather than null.
            foreach (var service in result.Value.servicesStatus) services.Add(mapper.Map<ServiceStatus>(service));

            var newStatus = new DeviceStatus
            {
                IsNmosResourcesRegistered = result.Value.isNmosResourcesRegistered,
                Reserved = result.Value.reserved,
                RegistryServer = mapper.Map<InternalTypes.Diagnostics.ServerStatus>(result.Value.registryServer),
                ServicesStatus = services
            };

            // Update the record.
            BaseObject = BaseObject with { DeviceStatus = newStatus };

            // Signal the Observer about the modified property.
            SignalInternalDataChanged(this, DataOperation.Modify, newStatus, origStatus);
        }

        // The outcome depends only on whether the device answered, not on whether the new status
        // differs from the old one.
        var outcome = result.HasValue ? OperationOutcome.Success : OperationOutcome.FailedNoHardware;
        return outcome;
    }

    /// <summary>
    ///     Attempts to configure data diagnostics telemetry control settings on the device.<br />
    ///     Persists them when succeeded.
    /// </summary>
    /// <param name="newControl">Settings to change.</param>
    /// <returns>
    ///     Outcome of the operation.<br />
    ///     <see cref="OperationOutcome.Success" /> if the operation was successful.<br />
    ///     <see cref="OperationOutcome.FailedNoHardware" /> if the configuration failed due to a hardware issue.
    /// </returns>
    private OperationOutcome ProcessChangeControlSettings(ControlSettings newControl)
    {
        // The hardware is configured first; memory, disk and observers change only when it
        // accepts, so a rejected value never gets persisted.
        var result = convertIP.SetControlSettings(mapper.Map<TelemetryControlSettings>(newControl));
        if (result)
        {
            // Captured before the record is replaced so the observer receives both the old and the
            // new value.
            var origControl = BaseObject.R5DiagnosticControlSettings;

            // Update the record.
            BaseObject = BaseObject with { R5DiagnosticControlSettings = newControl };

            // Persist state to disk.
            cipDiagnosticsProvider.WriteAllDiagnosticSettings(mapper.Map<DiagnosticDataCollection>(BaseObject));

            // Signal the Observer about the modified property.
            SignalInternalDataChanged(this, DataOperation.Modify, newControl, origControl);
        }
        else
        {
            // On failure the previous settings stay in effect in memory and on disk.
            Logger.LogWarning("{ManagerTag} Failed to configure Control settings to {Control}.", ManagerTag,
                newControl);
        }

        var outcome = result ? OperationOutcome.Success : OperationOutcome.FailedNoHardware;
        return outcome;
    }


    /// <summary>
    ///     Attempts to retrieve changes in the streaming data.
    /// </summary>
    /// <returns>
    ///     Outcome of the operation.<br />
    ///     <see cref="OperationOutcome.Success" /> if the operation was successful.<br />
    ///     <see cref="OperationOutcome.FailedNoHardware" /> if the retrieval failed due to a hardware issue.
    /// </returns>
    private OperationOutcome ProcessUpdateDataConfig()
    {
        // A null from the device maps to null, which is read here as the device not being open.
        var result = mapper.Map<StreamingConfig>(convertIP.GetR5StreamingData());
        // Kept separately so the outcome below matches the null check even after result has been
        // used.
        var hasValue = result != null;
        if (result != null) // If the device is open.
        {
            // Copied field by field into a new instance, so the stored config does not share the
            // mapped object.
            var newData = new StreamingConfig
            {
                StreamIndex = result.StreamIndex,
                MissingPacketMain = result.MissingPacketMain,
                MissingPacketSec = result.MissingPacketSec,
                FecCorErr = result.FecCorErr,
                Replay = result.Replay,
                Skip = result.Skip,
                FrameErr = result.FrameErr,
                FirstPacketToNextFrame = result.FirstPacketToNextFrame,
                FirstPacketToLastPacket = result.FirstPacketToLastPacket,
                FirstPacketVsRedundancy = result.FirstPacketVsRedundancy,
                FirstPacketWdmaVsVout = result.FirstPacketWdmaVsVout,
                IsFirstPacketOnPrimary = result.IsFirstPacketOnPrimary,
                JitterValue = result.JitterValue,
                IsMacPacketDetected = result.IsMacPacketDetected,
                IsUdpPacketDetected = result.IsUdpPacketDetected,
                IsPTypePacketDetected = result.IsPTypePacketDetected,
                IgmpQueryCounter0 = result.IgmpQueryCounter0,
                IgmpQueryCounter1 = result.IgmpQueryCounter1,
                BitrateInInterface0 = result.BitrateInInterface0,
                BitrateInInterface1 = result.BitrateInInterface1,
                BitrateOutInterface0 = result.BitrateOutInterface0,
                BitrateOutInterface1 = result.BitrateOutInterface1
            };

            // Read before BaseObject is replaced, because the with-expression produces a new
            // record and the old value would be lost.
            var origData = BaseObject.R5StreamingConfig;

            // Update the record.
            BaseObject = BaseObject with { R5StreamingConfig = newData };

            // Persist state to disk.
            cipDiagnosticsProvider.WriteAllDiagnosticSettings(mapper.Map<DiagnosticDataCollection>(BaseObject));

            // Signal the Observer about the modified property.
            SignalInternalDataChanged(this, DataOperation.Modify, newData, origData);
        }
        else
        {
            Logger.LogWarning("{ManagerTag} Failed to retrieve Data configuration.", ManagerTag);
        }

        // Unlike the status update, fetched streaming data is also written to disk, together with
        // every other diagnostic setting.
        var outcome = hasValue ? OperationOutcome.Success : OperationOutcome.FailedNoHardware;
        return outcome;
    }


    /// <summary>
    ///     Attempts to configure device diagnostic settings on the device.<br />
    ///     Persists them when succeeded.
    /// </summary>
    /// <param name="newSettings">New settings to apply.</param>
    /// <returns>
    ///     Outcome of the operation.<br />
    ///     <see cref="OperationOutcome.Success" /> if the operation was successful.<br />
    ///     <see cref="OperationOutcome.FailedNoHardware" /> if the configuration failed due to a hardware issue.
    /// </returns>
    private OperationOutcome ProcessChangeOtherSettings(OtherSettings newSettings)
    {
        // Same order as control settings: device first, then memory, then disk, then observers.
        var result = convertIP.SetOtherSettings(mapper.Map<ConvertIP.Types.OtherSettings>(newSettings));
        if (result)
        {
            var origSettings = BaseObject.OtherSettings;

            // Update the record.
            BaseObject = BaseObject with { OtherSettings = newSettings };

            // Persist state to disk.
            cipDiagnosticsProvider.WriteAllDiagnosticSettings(mapper.Map<DiagnosticDataCollection>(BaseObject));

            // Signal the Observer about the modified property.
            SignalInternalDataChanged(this, DataOperation.Modify, newSettings, origSettings);
        }
        else
        {
            Logger.LogWarning("{ManagerTag} Failed to configure Other setting to {Other}.", ManagerTag, newSettings);
        }

        var outcome = result ? OperationOutcome.Success : OperationOutcome.FailedNoHardware;
        return outcome;
    }

    /// <summary>
    ///     Tries to retrieve data diagnostic entities' initial state from disk, or uses the defaults when the files are not
    ///     found.
    /// </summary>
    private void InitializeR5DiagnosticDataAsync()
    {
        // The data that was read is written back so that missing or invalid files are recreated
        // from the merged collection.
        if (cipDiagnosticsProvider.TryReadDiagnosticSettings(out var result)) // If file(s) exists.
        {
            // Copy the data from disk to memory in case any of the files is missing or invalid.
            BaseObject = mapper.Map<DiagnosticR5Data>(result);
            cipDiagnosticsProvider.WriteAllDiagnosticSettings(result);
        }
        else // If file(s) do not exist.
        {
            // Defaults are written at once so that later starts find the files.
            BaseObject = new DiagnosticR5Data();
            // Copy the data from memory to disk.
            cipDiagnosticsProvider.WriteAllDiagnosticSettings(mapper.Map<DiagnosticDataCollection>(BaseObject));
        }
    }

    /// <summary>
    ///     Represents a <see cref="ControlSettings" /> change entry to be stored in the <see cref="DeviceQueue" />.
    /// </summary>
    protected class ControlSettingsChangeEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="ControlSettingsChangeEntry" /> object.
        /// </summary>
        /// <param name="newControl">New config to be set.</param>
        public ControlSettingsChangeEntry(ControlSettings newControl)
        {
            // Kept until the queue consumer applies it; nothing is validated here.
            ControlSettings = newControl;
        }

        /// <summary>
        ///     New configuration to be monitored.
        /// </summary>
        public ControlSettings ControlSettings { get; }
    }

    /// <summary>
    ///     Represents a <see cref="OtherSettings" /> change entry to be stored in the <see cref="DeviceQueue" />.
    /// </summary>
    protected class OtherSettingsChangeEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        ///     Initializes an instance of the <see cref="OtherSettingsChangeEntry" /> object.
        /// </summary>
        /// <param name="newSettings">New configuration to be set.</param>
        public OtherSettingsChangeEntry(OtherSettings newSettings)
        {
            // Stored as given; the device decides whether to accept it in
            // ProcessChangeOtherSettings.
            OtherSettings = newSettings;
        }

        /// <summary>
        ///     New configuration to be set.
        /// </summary>
        public OtherSettings OtherSettings { get; }
    }

    /// <summary>
    ///     Represents a <see cref="DeviceStatus" /> update entry to be stored in the <see cref="DeviceQueue" />.
    /// </summary>
    protected class UpdateDeviceStatusEntry : ManagerEntry<OperationOutcome>;

    /// <summary>
    ///     Represents a <see cref="StreamingConfig" /> update entry to be stored in the
    ///     <see cref="DeviceQueue" />.
    /// </summary>
    protected class UpdateDataConfigEntry : ManagerEntry<OperationOutcome>;
}
