/*
 * Manages device-level settings (operational boot mode, identity label and description, hardware
 * button lock, volume, mute and the locate-device flag). Each change is applied to the device
 * through IConvertIP, mirrored into the BaseObject record and the JSON file store, and announced
 * with SignalInternalDataChanged. Public setters wrap each request in an entry type and enqueue it
 * at DeviceChange priority. ProcessConsumption matches the entry's type, runs the matching Process
 * handler and sets the result on the entry's TaskCompletionSource. InitializeManagerAsync loads
 * persisted values, pushes them to the device and fills DNS-SD announcement fields, while
 * timerSyncLock guards the five-minute locate-device auto-off timer.
 */
using AppService.Managers;
using ConvertIP;
using FileStore;
using InternalTypes.Device;
using LinuxExt.Info;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;
using OperationOutcome = InternalTypes.Device.OperationOutcome;
using SignalR.Events;
using DeviceQueue = AppService.Managers.DeviceQueue;

namespace AppService.DeviceData;

/// <summary>
/// Settings live in BaseObject, a record replaced with `with` on every change. The operational
/// mode, the measured button lock state and the locate-device flags are kept in plain fields
/// outside it and are not written to the file store.
/// </summary>
public class DeviceSettingsManager :
	ManagerBase<DeviceSettingsData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>,
	IDeviceSettingsManager
{
	protected override string ManagerTag => "[Settings/Device]";

	/// <summary>
	/// Handlers assign the whole BaseObject to Value after each change, so the stored copy always
	/// matches the latest record for identity, volume, mute and button lock.
	/// </summary>
	private readonly IFileStore<DeviceSettingsData> persistedSettings;

	private readonly IDeviceStatusGetters deviceStatus;

	private readonly IConvertIP convertIP;
	private readonly IStaticInfo staticInfo;
	private readonly IR5BootModeProvider bootModeProvider;
	private readonly IDnsSdAnnouncementProvider dnssdProvider;
	/// <summary>
	/// Receives reboot-needed signals keyed by a reason string ("BootMode" or "BootModeMismatch")
	/// together with a flag.
	/// </summary>
	private readonly AppService.Reboot.IRebootListenerProvider rebootListenerProvider;

	public DeviceSettingsManager(ILoggerFactory loggerFactory,
		IDeviceStatusGetters deviceStatus,
		IFileStoreFactory fileStoreFactory,
		IConvertIP convertIP,
		IStaticInfo staticInfo,
		IR5BootModeProvider operationalModeProvider,
		IDnsSdAnnouncementProvider dnssdProvider,
		AppService.Reboot.IRebootListenerProvider rebootListenerProvider)
			: base(new DeviceQueue(loggerFactory), loggerFactory)
	{
		persistedSettings = fileStoreFactory.Create<DeviceSettingsData>("device-settings.json", TimeSpan.FromMilliseconds(1500));
		this.convertIP = convertIP;
		this.staticInfo = staticInfo;
		bootModeProvider = operationalModeProvider;
		this.dnssdProvider = dnssdProvider;
		this.deviceStatus = deviceStatus;
		this.rebootListenerProvider = rebootListenerProvider;
	}

	/// <summary>
	/// Each queued request type carries only the requested value. ProcessConsumption dispatches on
	/// the concrete class, so a new setting needs both its own entry class and its own branch
	/// there.
	/// </summary>
	protected class OperationalModeChangedEntry : ManagerEntry<OperationOutcome>
	{
		public OperationalModeChangedEntry(OperationalMode newMode)
		{
			OperationalMode = newMode;
		}

		public OperationalMode OperationalMode { get; init; }
	}

	protected class DeviceIdentityChangeEntry : ManagerEntry<OperationOutcome>
	{
		public DeviceIdentityChangeEntry(DeviceIdentity newIdentity)
		{
			Identity = newIdentity;
		}

		public DeviceIdentity Identity { get; init; }
	}

	protected class HardwareButtonLockChangeEntry : ManagerEntry<OperationOutcome>
	{
		public HardwareButtonLockChangeEntry(ButtonLock newHardwareButtonsLock)
		{
			HardwareButtonsLock = newHardwareButtonsLock;
		}

		public ButtonLock HardwareButtonsLock { get; init; }
	}

	protected class VolumeChangeEntry : ManagerEntry<OperationOutcome>
	{
		public VolumeChangeEntry(int newVolume)
		{
			Volume = newVolume;
		}

		public int Volume { get; init; }
	}

	protected class MuteStatusChangeEntry : ManagerEntry<OperationOutcome>
	{
		public MuteStatusChangeEntry(bool newStatus)
		{
			MuteStatus = newStatus;
		}

		public bool MuteStatus { get; init; }
	}

	protected class LocateDeviceEntry : ManagerEntry<OperationOutcome>
	{
		public LocateDeviceEntry(bool enable)
		{
			EnableLocateDevice = enable;
		}

		public bool EnableLocateDevice { get; init; }
	}

	public OperationalMode OperationalModeSettings => operationalModeSetting;

	/// <summary>
	/// Mode requested for the next boot, read from the boot-mode provider at init and updated only
	/// after ChangeBootMode succeeds.
	/// </summary>
	private OperationalMode operationalModeSetting;
	/// <summary>
	/// Boot-time mode that the reboot signal compares against. For example, if it starts as
	/// Transmitter, a request for Receiver signals that a reboot is needed, and a later request
	/// back to Transmitter signals that it is not.
	/// </summary>
	private OperationalMode initialOperationalModeSetting;

	public DeviceIdentity DeviceIdentity => BaseObject.DeviceIdentity;

	/// <summary>
	/// State read back from the device at init, as opposed to HardwareButtonsLock, which is the
	/// stored setting. It stays Locked until InitializeButtonSettings runs.
	/// </summary>
	private ButtonLock hardwareButtonsLockStatus = ButtonLock.Locked;
	public ButtonLock HardwareButtonsLock => BaseObject.ButtonLock;
	public ButtonLock HardwareButtonsLockStatus => hardwareButtonsLockStatus;
	/// <summary>
	/// These keys are sent as the first item of the tuple passed to SignalInternalDataChanged when
	/// the lock changes.
	/// </summary>
	public string HardwareButtonsLockSettingKey => "internal.settings.buttons";
	public string HardwareButtonsLockStatusKey => "internal.status.buttons";

	/// <summary>
	/// ModifyLocateDeviceSetting always writes both flags together with the same value.
	/// </summary>
	private bool locateDeviceEnabledStatus;
	private bool locateDeviceEnabledSetting;
	public bool IsLocateDeviceEnabledStatus => locateDeviceEnabledStatus;
	public bool IsLocateDeviceEnabledSetting => locateDeviceEnabledSetting;

	/// <summary>
	/// The setting key is the same string that GetFlashingEnabledKey returns.
	/// </summary>
	public string LocateDeviceSettingKey => "internal.settings.flash";
	public string LocateDeviceStatusKey => "internal.status.flash";

	public int Volume => BaseObject.Volume;
	public bool MuteStatus => BaseObject.MuteStatus;

	/// <summary>
	/// One-shot delay after which an enabled locate-device state is switched off again.
	/// </summary>
	private readonly TimeSpan locateDeviceResetInterval = TimeSpan.FromMinutes(5);
	private Timer? locateDeviceResetTimer = null;
	private readonly object timerSyncLock = new();

	/// <summary>
	/// Work happens only on the first call, and any later call returns ImplErr. The first call
	/// returns Success only if the mode, locate, button and identity steps all report success.
	/// </summary>
	public override Task<OperationOutcome> InitializeManagerAsync()
	{
		OperationOutcome operationOutcome = OperationOutcome.ImplErr;

		if (!InitDone)
		{
			operationOutcome = InitDeviceSettings();

			FireFirstEventToInitializeObserver();

			InitDone = true;
		}

		return Task.FromResult(operationOutcome);
	}

	/// <summary>
	/// Every setter uses the same DeviceChange priority, so changes are applied through the queue
	/// rather than on the caller's thread.
	/// </summary>
	public Task<OperationOutcome> SetOperationModeAsync(OperationalMode operationalMode) =>
		EnqueueItem(new OperationalModeChangedEntry(operationalMode), DeviceEventsPriority.DeviceChange);

	public Task<OperationOutcome> SetDeviceIdentityAsync(DeviceIdentity newIdentity) =>
		EnqueueItem(new DeviceIdentityChangeEntry(newIdentity), DeviceEventsPriority.DeviceChange);

	public Task<OperationOutcome> SetHardwareButtonsLockAsync(ButtonLock hardwareButtonsLock) =>
		EnqueueItem(new HardwareButtonLockChangeEntry(hardwareButtonsLock), DeviceEventsPriority.DeviceChange);

	public Task<OperationOutcome> SetVolumeAsync(int volume) =>
			EnqueueItem(new VolumeChangeEntry(volume), DeviceEventsPriority.DeviceChange);

	public Task<OperationOutcome> MuteVolumeAsync(bool status) =>
		EnqueueItem(new MuteStatusChangeEntry(status), DeviceEventsPriority.DeviceChange);

	public Task<OperationOutcome> SetLocateDeviceEnabledAsync(bool enabled) =>
		EnqueueItem(new LocateDeviceEntry(enabled), DeviceEventsPriority.DeviceChange);

	/// <summary>
	/// Returns the same key as LocateDeviceSettingKey.
	/// </summary>
	public string GetFlashingEnabledKey() => "internal.settings.flash";
	public string GetVolumeKey() => "internal.settings.volume";
	public string GetMuteVolumeKey() => "internal.settings.mute";

	protected override DeviceSettingsData InitBaseObject()
	{
		return new DeviceSettingsData();
	}

	/// <summary>
	/// Stops further callbacks by changing the timer to -1, -1, then disposes it before the base
	/// class releases its own resources.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			var locateDeviceResetTimer = this.locateDeviceResetTimer;
			locateDeviceResetTimer?.Change(-1, -1);
			locateDeviceResetTimer?.Dispose(); locateDeviceResetTimer = null!;
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// A null entry or an unknown entry type matches no branch and ends at the error log, which
	/// names the type or "null".
	/// </summary>
	protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
	{
		if (entry?.Value is OperationalModeChangedEntry operationalModeChangedEntry) 
		{
			Logger.LogInformation("{ControllerTag} Operational mode settings changed event.", ManagerTag);
			var result =  ProcessOperationalModeSettingsChanged(operationalModeChangedEntry.OperationalMode);

			operationalModeChangedEntry.TaskCompletionSource.SetResult(result);
			return;
		}
		else if (entry?.Value is DeviceIdentityChangeEntry deviceIdentityChangeEntry)
		{
			Logger.LogInformation("{ControllerTag} Device label changed event.", ManagerTag);
			var result = ProcessDeviceIdentitySettingChanged(deviceIdentityChangeEntry.Identity);

			deviceIdentityChangeEntry.TaskCompletionSource.SetResult(result);
			return;
		} 
		else if (entry?.Value is LocateDeviceEntry locateDeviceEntry)
		{
			Logger.LogInformation("{ControllerTag} Location changed event.", ManagerTag);

			bool success = ProcessLocateDevice(locateDeviceEntry.EnableLocateDevice);
			// The locate and button handlers return bool, so false is mapped to ValidatnErr here.
			locateDeviceEntry.TaskCompletionSource.SetResult(success ? OperationOutcome.Success : OperationOutcome.ValidatnErr);
			return;
		}
		else if (entry?.Value is HardwareButtonLockChangeEntry hardwareButtonLockChangeEntry) 
		{
			Logger.LogInformation("{ControllerTag} Hardware buttons changed event.", ManagerTag);

			var success = ProcessChangeButtonLock(hardwareButtonLockChangeEntry.HardwareButtonsLock);
			hardwareButtonLockChangeEntry.TaskCompletionSource.SetResult(success ? OperationOutcome.Success : OperationOutcome.ValidatnErr);
			return;
		}
		else if (entry?.Value is VolumeChangeEntry volumeChangeEntry)
		{
			Logger.LogInformation("{ControllerTag} Volume changed event.", ManagerTag);

			var result = ProcessVolumeChanged(volumeChangeEntry.Volume);
			volumeChangeEntry.TaskCompletionSource.SetResult(result);

			return;
		}
		else if (entry?.Value is MuteStatusChangeEntry muteStatusChangeEntry)
		{
			Logger.LogInformation("{ControllerTag} Mute status changed event.", ManagerTag);

			var result = ProcessMuteStatusChanged(muteStatusChangeEntry.MuteStatus);
			muteStatusChangeEntry.TaskCompletionSource.SetResult(result);

			return;
		}

		Logger.LogError("{ControllerTag} Unknown action request {QueueEntryType} - no processing done !",
			ManagerTag, entry?.Value?.GetType().Name ?? "null");
	}

	/// <summary>
	/// Requesting the mode already set returns ImplErr without touching the boot mode. Otherwise
	/// ChangeBootMode is called with isBootModeRx true only for Receiver.
	/// </summary>
	private OperationOutcome ProcessOperationalModeSettingsChanged(OperationalMode newMode)
	{
		if (newMode == operationalModeSetting)
		{
			Logger.LogInformation("Already configured in {OperationalMode}.", newMode);
			return OperationOutcome.ImplErr;
		}

		var bootModeSuccess = bootModeProvider.ChangeBootMode(isBootModeRx: (newMode == OperationalMode.Receiver)); 

		// The reboot signal is sent whether or not ChangeBootMode succeeded, and it depends only
		// on whether the new mode differs from the boot-time mode.
		rebootListenerProvider.SignalRebootNeeded("BootMode", initialOperationalModeSetting != newMode);

		if (bootModeSuccess)
		{
			// The stored mode and the change notification are updated only after the boot mode was
			// actually changed.
			operationalModeSetting = newMode;

			SignalInternalDataChanged(this, DataOperation.Modify, newMode);
		}
		else
		{
			Logger.LogWarning("Failed to configure the device with operational mode {OperationalMode}.", newMode);
		}
		return bootModeSuccess ? OperationOutcome.Success : OperationOutcome.ValidatnErr;
	}

	/// <summary>
	/// Replaces the identity in the record, persists it, pushes label and description to the device
	/// as the NMOS node name and description, notifies, and refreshes the DNS-SD "label" field. No
	/// value is checked and the result is always Success.
	/// </summary>
	private OperationOutcome ProcessDeviceIdentitySettingChanged(DeviceIdentity newIdentity) {

		BaseObject = BaseObject with { DeviceIdentity = newIdentity };
		persistedSettings.Value = BaseObject;

		convertIP.SetNmosNodeNameDescription(newIdentity.Label, newIdentity.Description);
		SignalInternalDataChanged(this, DataOperation.Modify, newIdentity);
		dnssdProvider.UpdateDnsSdAnnouncedInfo("label", newIdentity.Label);
		return OperationOutcome.Success;
	}

	/// <summary>
	/// Persists the volume and passes it to the device unchanged, without range checks. The result
	/// of SetVolume is not inspected, so this always returns Success.
	/// </summary>
	private OperationOutcome ProcessVolumeChanged(int newVolume)
	{
		BaseObject = BaseObject with { Volume = newVolume };
		persistedSettings.Value = BaseObject;
		convertIP.SetVolume(newVolume);
		SignalInternalDataChanged(this, DataOperation.Modify, newVolume, null, GetVolumeKey());
		return OperationOutcome.Success;
	}

	/// <summary>
	/// Follows the same pattern as volume: persist, push to the device, then notify under the mute
	/// key. It always returns Success.
	/// </summary>
	private OperationOutcome ProcessMuteStatusChanged(bool newStatus)
	{
		BaseObject = BaseObject with { MuteStatus = newStatus };
		persistedSettings.Value = BaseObject;
		convertIP.SetMute(newStatus);
		SignalInternalDataChanged(this, DataOperation.Modify, newStatus, null, GetMuteVolumeKey());
		return OperationOutcome.Success;
	}

	/// <summary>
	/// The device is changed first. The record, the file store and the notifications for both the
	/// setting key and the status key are updated only if the device accepted the change.
	/// </summary>
	private bool ProcessChangeButtonLock(ButtonLock changeLock)
	{
		var successful = convertIP.SetButtonsLock(changeLock == ButtonLock.Locked);

		if (successful) 
		{
			BaseObject = BaseObject with { ButtonLock = changeLock };
			persistedSettings.Value = BaseObject;

			SignalInternalDataChanged(this, DataOperation.Modify, (HardwareButtonsLockSettingKey, changeLock));
			SignalInternalDataChanged(this, DataOperation.Modify, (HardwareButtonsLockStatusKey, changeLock));
		}
		else
		{
			Logger.LogError("Failed to change the button lock on the ConvertIP device");
		}

		return successful;
	}

	/// <summary>
	/// Under the lock, any pending auto-off timer is cancelled first, so enabling again restarts
	/// the five-minute window and disabling drops a pending reset.
	/// </summary>
	private bool ProcessLocateDevice(bool enable)
	{
		if (enable)
		{
			Thread.Yield();
		}

		bool successful;
		lock (timerSyncLock)
		{
			if (locateDeviceResetTimer != null)
			{
				locateDeviceResetTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
				locateDeviceResetTimer.Dispose();
				locateDeviceResetTimer = null;
			}

			successful = ModifyLocateDeviceSetting(enable);
		}

		if (successful) 
		{
			if (enable)
			{
				// One-shot timer, because the period is infinite. It is created only when enabling
				// succeeded.
				locateDeviceResetTimer = new Timer(OnLocateDeviceResetTimerElapsed, null, locateDeviceResetInterval, Timeout.InfiniteTimeSpan);
			}

			Logger.LogDebug("Convert IP LocateDevice setting is set to {enable}.", enable);
		}

		return successful;
	}

	/// <summary>
	/// Runs on a thread-pool thread after the interval. It stops and discards the timer under the
	/// same lock as ProcessLocateDevice, so the two cannot overlap while setting the flag.
	/// </summary>
	private void OnLocateDeviceResetTimerElapsed(object? state)
	{
		var enableLocateDevice = false;

		bool successful;
		lock (timerSyncLock)
		{
			locateDeviceResetTimer?.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
			locateDeviceResetTimer?.Dispose();
			locateDeviceResetTimer = null;

			successful = ModifyLocateDeviceSetting(enableLocateDevice);
		}

		if (successful)
		{
			Logger.LogDebug("Convert IP LocateDevice setting has been reset to {disable} after 5 minutes.", enableLocateDevice);
		}
	}

	/// <summary>
	/// If the device call fails, both flags are forced to false and the notifications report false.
	/// For example, if enabling fails, the flags become false, the method returns false, the caller
	/// receives ValidatnErr and no timer is started.
	/// </summary>
	private bool ModifyLocateDeviceSetting(bool setting)
	{
		var successful = convertIP.SetLocateDevice(setting);

		var actualSetting = setting;
		
		if (!successful)
		{
			Logger.LogWarning("Failed to set LocateDevice setting, using false as default value.");

			actualSetting = false;
		}

		locateDeviceEnabledStatus = actualSetting;
		locateDeviceEnabledSetting = actualSetting;

		SignalInternalDataChanged(this, DataOperation.Modify, actualSetting, null, LocateDeviceSettingKey);
		SignalInternalDataChanged(this, DataOperation.Modify, actualSetting, null, LocateDeviceStatusKey);

		return successful;
	}

	/// <summary>
	/// Steps run in a fixed order: mode, locate, buttons, volume, identity. The volume result
	/// appears only in the warning log and does not affect the returned outcome.
	/// </summary>
	private OperationOutcome InitDeviceSettings()
	{
		var operationalModeInitSuccessful = InitializeOperationalModeSettings();
		var flashingLedInitSuccessful = InitializeLocateDeviceSettings();
		var buttonSettingsInitSuccessful = InitializeButtonSettings();
		var volumeSettingsInitSuccessful = InitializeVolumeAndMuteStatus();
		var identityInitSuccessful= InitializeIdentitySettings();

		var success = operationalModeInitSuccessful && identityInitSuccessful &&
					  flashingLedInitSuccessful && buttonSettingsInitSuccessful;

		if (!success)
		{
			Logger.LogWarning("{ControllerTag} Initialization failed. OperationalMode: {OperationalModeInit}, Identity: {IdentityInit}, " +
				"FlashingLed: {FlashingLedInit}, ButtonSettings:{ButtonSettingsInit},  VolumeSettings:{VolumeSettingsInit}",
				ManagerTag, operationalModeInitSuccessful, identityInitSuccessful, flashingLedInitSuccessful, buttonSettingsInitSuccessful,
				volumeSettingsInitSuccessful);
		}

		return success ? OperationOutcome.Success : OperationOutcome.InitFailure;
	}

	private bool InitializeOperationalModeSettings() {

		// The boot-mode setting is what the next boot will use, and it is compared with the mode
		// the board currently reports.
		operationalModeSetting = bootModeProvider.IsRxBootModeSetting ? OperationalMode.Receiver : OperationalMode.Transmitter;
		initialOperationalModeSetting = operationalModeSetting;

		var modeOnBoard = deviceStatus.OperationalModeStatus;

		if(operationalModeSetting != modeOnBoard) 
		{
			// If the setting and the running mode differ, a reboot is signalled so the board can
			// match its setting.
			rebootListenerProvider.SignalRebootNeeded("BootModeMismatch", true);
		}

		// DNS-SD announces the mode the board is running, not the configured setting.
		dnssdProvider.UpdateDnsSdAnnouncedInfo("mode", modeOnBoard.ToString());

		return true;
	}

	/// <summary>
	/// Copies saved volume and mute into the record and pushes both to the device. Device results
	/// are not checked, so this always returns true.
	/// </summary>
	private bool InitializeVolumeAndMuteStatus()
	{
		var savedVolume = persistedSettings.Value.Volume;
		var savedMuteStatus = persistedSettings.Value.MuteStatus;

		BaseObject = BaseObject with { Volume = savedVolume, MuteStatus = savedMuteStatus };

		convertIP.SetVolume(savedVolume);		
		convertIP.SetMute(savedMuteStatus);

		return true;
	}

	private bool InitializeIdentitySettings()
	{
		var loadedIdentity = persistedSettings.Value.DeviceIdentity;

		// A missing or empty stored identity falls back to the serial number as label with an
		// empty description.
		if (loadedIdentity == null || loadedIdentity == DeviceIdentity.Empty)
		{
			var label = staticInfo.SerialNumber;
			var description = string.Empty;

			loadedIdentity = new DeviceIdentity
			{
				Label = label,
				Description = description
			};

			// The fallback is written back to the store so the next start loads it instead of
			// creating it again.
			persistedSettings.Value = persistedSettings.Value with { DeviceIdentity = loadedIdentity };
		}

		BaseObject = BaseObject with { DeviceIdentity = loadedIdentity };

		// Announces the serial number and the current label over DNS-SD, then pushes the identity
		// to the device.
		dnssdProvider.UpdateDnsSdAnnouncedInfo("sn", staticInfo.SerialNumber);
		dnssdProvider.UpdateDnsSdAnnouncedInfo("label", loadedIdentity.Label);
		convertIP.SetNmosNodeNameDescription(loadedIdentity.Label, loadedIdentity.Description);
			
		return true;
	}

	/// <summary>
	/// Takes the lock setting from the store, applies it to the device, then reads back the actual
	/// state into hardwareButtonsLockStatus.
	/// </summary>
	private bool InitializeButtonSettings()
	{
		BaseObject = BaseObject with { ButtonLock = persistedSettings.Value.ButtonLock };

		convertIP.SetButtonsLock(BaseObject.ButtonLock == ButtonLock.Locked);

		var buttonsLocked = convertIP.GetButtonsLocked();

		// A null readback means the state could not be read. The status then falls back to the
		// stored setting.
		if (!buttonsLocked.HasValue)
		{
			hardwareButtonsLockStatus = BaseObject.ButtonLock;
			Logger.LogWarning("Failed to determine the Button lock status, using Unlocked as default value.");
		}
		else 
		{
			hardwareButtonsLockStatus = buttonsLocked.Value ? ButtonLock.Locked : ButtonLock.Unlocked;
		}

		return true;
	}

	/// <summary>
	/// Locate-device always starts switched off. This returns true even when the device call fails,
	/// in which case the flags are still set to false.
	/// </summary>
	private bool InitializeLocateDeviceSettings()
	{
		var initToFalse = false;

		var successful = ModifyLocateDeviceSetting(initToFalse);

		if (successful)
		{
			Logger.LogInformation("Convert IP LocateDevice initial setting is {initToFalse}.", initToFalse);
		}

		return true;
	}
}
