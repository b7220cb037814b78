/*
 * Holds the device status record, made up of the operational mode and three temperatures, and
 * keeps it current from the R5 status provider. InitializeManagerAsync does its work once. It sets
 * the mode from the provider's receive flag and loads the initial temperatures. Only if both steps
 * report true does it subscribe to temperature and button events. Each update replaces the record
 * with a with-copy and raises an internal data-changed signal carrying the new value, the previous
 * value and, for temperatures, a key.
 */
using System.Threading.Tasks;

using AppService.Managers;

using ConvertIP;
using ConvertIP.Types;

using InternalTypes.Device;

using Microsoft.Extensions.Logging;

using SignalR.Events;

using DeviceQueue = AppService.Managers.DeviceQueue;

namespace AppService.DeviceData;

public class DeviceStatusManager : ManagerBase<DeviceStatusData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, IDeviceStatusManager, IDeviceStatusGetters
{
    private readonly IConvertIP convertIP;
    private readonly IR5StatusProvider statusProvider;

    /// <summary>
    /// Passes a new DeviceQueue to the base, so each manager instance gets its own queue.
    /// </summary>
    public DeviceStatusManager(ILoggerFactory loggerFactory, IConvertIP convertIP, IR5StatusProvider statusProvider) : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.convertIP = convertIP;
        this.statusProvider = statusProvider;
    }

    /// <summary>
    /// Each getter reads the current BaseObject, which is replaced as a whole on every update
    /// rather than mutated.
    /// </summary>
    public OperationalMode OperationalModeStatus => BaseObject.OperationalMode;

    public int DeviceTemperature => BaseObject.R5TemperatureInCelsius;

    public int Sfp1Temperature => BaseObject.Sfp1TemperatureInCelsius;

    public int Sfp2Temperature => BaseObject.Sfp2TemperatureInCelsius;

    protected override string ManagerTag => "[Status/Device]";

    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        OperationOutcome opResult = OperationOutcome.Failure;
        // A repeated call skips initialization and returns Failure, even after a successful first
        // run.
        if (InitDone == false)
        {
            opResult = InitDeviceStatus();

            // This runs whether or not InitDeviceStatus succeeded. InitDone is then set, so later
            // calls do not retry a failed initialization.
            FireFirstEventToInitializeObserver();

            InitDone = true;
        }
        return Task.FromResult(opResult);
    }

    /// <summary>
    /// These keys name the three temperature values in data-changed signals. The mode signal in
    /// InitOperationalMode passes no key.
    /// </summary>
    public string GetTemperatureKey() => "internal.status.temperature";
    public string GetSfp1TemperatureKey() => "internal.status.temperature.sfp1";
    public string GetSfp2TemperatureKey() => "internal.status.temperature.sfp2";

    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
    {
    }

    protected override DeviceStatusData InitBaseObject() => new();

    private void HandleTemperatureChanged(object? sender, R5StatusChangedEventArgs<TemperatureStatus> args)
    {
        // Previous values are captured before the record is replaced, so each signal carries old
        // and new. For example, a device reading going from 41 to 43 signals new 43, previous 41.
        // All three signals fire on every event, even for a temperature that did not change.
        int previousDeviceTemperatureStatus = BaseObject.R5TemperatureInCelsius;
        int previousSfp1TemperatureStatus = BaseObject.Sfp1TemperatureInCelsius;
        int previousSfp2TemperatureStatus = BaseObject.Sfp2TemperatureInCelsius;

        BaseObject = BaseObject with
        {
            R5TemperatureInCelsius = args.Status.Temperature,
            Sfp1TemperatureInCelsius = args.Status.Sfp1ModuleTemperature,
            Sfp2TemperatureInCelsius = args.Status.Sfp2ModuleTemperature
        };

        SignalInternalDataChanged(this, DataOperation.Change, args.Status.Temperature, previousDeviceTemperatureStatus, GetTemperatureKey());
        SignalInternalDataChanged(this, DataOperation.Change, args.Status.Sfp1ModuleTemperature, previousSfp1TemperatureStatus, GetSfp1TemperatureKey());
        SignalInternalDataChanged(this, DataOperation.Change, args.Status.Sfp2ModuleTemperature, previousSfp2TemperatureStatus, GetSfp2TemperatureKey());
    }

    private bool InitOperationalMode()
    {
        // IsRxMode true gives Receiver and false gives Transmitter.
        OperationalMode mode = statusProvider.IsRxMode ? OperationalMode.Receiver : OperationalMode.Transmitter;
        Logger.LogInformation("R5 SKU is {OperationalMode}.", mode);
        BaseObject = BaseObject with { OperationalMode = mode };
        // The previous value is null because this is the first value set.
        SignalInternalDataChanged(this, DataOperation.Change, mode, null);
        return true;
    }

    private bool InitLocateDeviceStatus()
    {
        bool? flash = convertIP.GetLocateDevice();
        bool isFlash = false;
        if (flash == null)
        {
            Logger.LogWarning("Failed to determine the LocateDevice status, using false as default value.");
        }
        else isFlash = flash.Value;

        // Device will always initialize in LocateDeviceMode disabled
        // Force Locate device flag to disable, if device is flashing
        if (isFlash)
        {
            isFlash = false;
        }

        Logger.LogInformation("Convert IP LocateDevice initial status is set to {isFlash}.", isFlash);

        return true;
    }

    private bool InitTemperature()
    {
        TemperatureStatus status = statusProvider.CurrentTemperatureStatus;

        Logger.LogInformation("Initial device temperature: device = {Temperature}°C, SFP1 = {Temperature}°C, SFP2 = {Temperature}°C.",
            status.Temperature, status.Sfp1ModuleTemperature, status.Sfp2ModuleTemperature);

        BaseObject = BaseObject with
        {
            R5TemperatureInCelsius = status.Temperature,
            Sfp1TemperatureInCelsius = status.Sfp1ModuleTemperature,
            Sfp2TemperatureInCelsius = status.Sfp2ModuleTemperature
        };

        // Previous values are null, marking these as initial readings rather than changes.
        SignalInternalDataChanged(this, DataOperation.Change, status.Temperature, null, GetTemperatureKey());
        SignalInternalDataChanged(this, DataOperation.Change, status.Sfp1ModuleTemperature, null, GetSfp1TemperatureKey());
        SignalInternalDataChanged(this, DataOperation.Change, status.Sfp2ModuleTemperature, null, GetSfp2TemperatureKey());

        return true;
    }

    private OperationOutcome InitDeviceStatus()
    {
        // The &= operator does not short-circuit, so InitTemperature runs even when the mode step
        // returns false.
        bool result = InitOperationalMode();
        result &= InitTemperature();

        if (result == false)
        {
            Logger.LogWarning("{ControllerTag} Initialization failed.", ManagerTag);
        }
        else
        {
            // Handlers are attached only after the initial values are stored, so events update a
            // record that is already filled. Since this runs once per manager, the handlers are
            // not attached twice.
            statusProvider.TemperatureStatusChanged += HandleTemperatureChanged;
            statusProvider.ButtonStateChanged += HandleActionButtonChanged;
        }
        // A false result from either step maps to DeviceOperationFailed.
        return result ? OperationOutcome.Success : OperationOutcome.DeviceOperationFailed;
    }

    private void HandleActionButtonChanged(object? sender, R5StatusChangedEventArgs<ActionButtonState> args)
    {
        // Each flag is checked on its own, so one event with several buttons pressed logs a
        // warning for each of them.
        if (args.Status.IsDisplayTestModePressed)
        {
            Logger.LogWarning("IsDisplayTestModePressed  not implemented.");
        }
        if (args.Status.IsToggleTxRxPressed)
        {
            Logger.LogWarning("IsToggleTxRxPressed  not implemented.");
        }
        if (args.Status.IsConfigResetPressed)
        {
            Logger.LogWarning("IsConfigResetPressed  not implemented.");
        }
    }

    private class DeviceStatusInitializeEntry : ManagerEntry<OperationOutcome>
    {
    }
}
