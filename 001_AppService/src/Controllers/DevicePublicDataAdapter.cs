/*
 * Keeps a locked cache of public device settings and status values and forwards writes to the
 * device settings manager. The constructor fills the cache once from the settings and status
 * managers. After that, only their InternalDataChanged events and the reboot provider's
 * RebootNeeded event change it. Each handler sorts the incoming value by its type and, where types
 * are shared, by the key it arrives with. It updates the matching cached field under adapterLock
 * and then raises PublicDataChanged with a public key and value. Setter methods only map the value
 * and pass it on, so a write shows up in the cache only once the manager reports it back.
 */
using System.Runtime.CompilerServices;
using AppService.DeviceData;
using AppService.Reboot;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Controllers;

public class DevicePublicDataAdapter : IDevicePublicDataAdapter
{
	/// <summary>
	/// Keys of the per-sensor readings in the temperature map; SFP entries exist only while their
	/// reading is non-zero.
	/// </summary>
	private const string R5Key = "R5";
	private const string Sfp1Key = "SFP1";
	private const string Sfp2Key = "SFP2";
	private readonly ILogger logger;
	private readonly IMapper mapper;
	private readonly IDeviceSettingsManager settingsManager;
	private readonly IRebootListenerProvider rebootListenerProvider;
	/// <summary>
	/// Manager-supplied ids that handlers compare against incoming tuple ids to tell apart values
	/// of the same type, such as two bools or several ints.
	/// </summary>
	private readonly string ledFlashingSettingsKey;
	private readonly string ledFlashingStatusKey;
	private readonly string temperatureStatusKey;
	private readonly string sfp1TemperatureStatusKey;
	private readonly string sfp2TemperatureStatusKey;
	private readonly string volumeKey;
	private readonly string muteVolumeKey;
	private readonly string buttonLockSettingKey;
	private readonly string buttonLockStatusKey;
	/// <summary>
	/// Guards every cached field below that a handler writes, so readers never see a value halfway
	/// through an update.
	/// </summary>
	private readonly object adapterLock = new object();
	private readonly DeviceTemperature temperature = new DeviceTemperature();
	/// <summary>
	/// These defaults hold only until InitCache overwrites them from the managers in the
	/// constructor.
	/// </summary>
	private OperationalMode publicOperationalModeSettings = OperationalMode.Rx;
	private OperationalMode publicOperationalModeStatus = OperationalMode.Rx;
	private DeviceIdentity publicIdentity = new DeviceIdentity();
	private HardwareButtons buttonLockSetting = new HardwareButtons();
	private HardwareButtons buttonLockStatus = new HardwareButtons();
	private LocateDevice locateDeviceSettingEnabled = new LocateDevice();
	private LocateDevice locateDeviceStatusEnabled = new LocateDevice();
	private int volume = 50;
	private bool muteStatus = false;

	public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

	public OperationalMode OperationalModeSettings
	{
		get
		{
			lock (adapterLock)
			{
				return publicOperationalModeSettings;
			}
		}
	}

	public OperationalMode OperationalModeStatus
	{
		get
		{
			lock (adapterLock)
			{
				return publicOperationalModeStatus;
			}
		}
	}

	public DeviceIdentity DeviceIdentity => publicIdentity;

	public HardwareButtons ButtonStatus => buttonLockStatus;

	public HardwareButtons ButtonSettings => buttonLockSetting;

	public LocateDevice IsLocateStatusEnabled => locateDeviceStatusEnabled;

	public LocateDevice IsLocateSettingEnabled => locateDeviceSettingEnabled;

	public DeviceTemperature DeviceTemperatureInCelsius
	{
		get
		{
			lock (adapterLock)
			{
				// Returns a new DeviceTemperature built from the cache rather than the shared
				// instance, so callers can't change the cache outside the lock.
				return new DeviceTemperature(temperature);
			}
		}
	}

	public int Volume
	{
		get
		{
			lock (adapterLock)
			{
				return volume;
			}
		}
	}

	public bool MuteStatus
	{
		get
		{
			lock (adapterLock)
			{
				return muteStatus;
			}
		}
	}

	public bool IsRebootNeeded
	{
		get
		{
			lock (adapterLock)
			{
				// Not cached: each read asks the reboot provider for its current value.
				return rebootListenerProvider.IsRebootNeeded;
			}
		}
	}

	private static string AdapterTag => "[Adapter/Settings/Device]";

	public DevicePublicDataAdapter(ILogger<DevicePublicDataAdapter> logger,
		IMapper mapper,
		IDeviceSettingsManager settingsManager,
		IDeviceStatusManager statusManager,
		IRebootListenerProvider rebootListenerProvider)
	{
		this.logger = logger;
		this.mapper = mapper;
		this.settingsManager = settingsManager;
		this.rebootListenerProvider = rebootListenerProvider;
		// Status keys for locate and button lock come from the settings manager, so those status
		// updates arrive through the settings event too.
		settingsManager.InternalDataChanged += InternalSettingsDataChangedHandler;
		statusManager.InternalDataChanged += InternalStatusDataChangedHandler;
		rebootListenerProvider.RebootNeeded += RebootNeededChangedHandler;
		ledFlashingSettingsKey = settingsManager.LocateDeviceSettingKey;
		ledFlashingStatusKey = settingsManager.LocateDeviceStatusKey;
		volumeKey = settingsManager.GetVolumeKey();
		muteVolumeKey = settingsManager.GetMuteVolumeKey();
		buttonLockSettingKey = settingsManager.HardwareButtonsLockSettingKey;
		buttonLockStatusKey = settingsManager.HardwareButtonsLockStatusKey;
		temperatureStatusKey = statusManager.GetTemperatureKey();
		sfp1TemperatureStatusKey = statusManager.GetSfp1TemperatureKey();
		sfp2TemperatureStatusKey = statusManager.GetSfp2TemperatureKey();

		// Runs after the keys are read, so later handler calls can match ids against them.
		InitCache(settingsManager, statusManager);
		this.logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
	}

	public Task<OperationOutcome> SetOperationModeAsync(OperationalMode operationMode)
	{
		// Like the other setters, this returns the manager's outcome and leaves the cache alone;
		// it changes only when the manager raises InternalDataChanged.
		return settingsManager.SetOperationModeAsync(mapper.Map<InternalTypes.Device.OperationalMode>(operationMode));
	}

	public Task<OperationOutcome> SetDeviceIdentityAsync(DeviceIdentity newIdentity)
	{
		return settingsManager.SetDeviceIdentityAsync(mapper.Map<InternalTypes.Device.DeviceIdentity>(newIdentity));
	}

	public Task<OperationOutcome> SetHardwareButtonsLockAsync(ButtonLock hardwareButtonsLock)
	{
		return settingsManager.SetHardwareButtonsLockAsync(mapper.Map<InternalTypes.Device.ButtonLock>(hardwareButtonsLock));
	}

	public Task<OperationOutcome> SetVolumeAsync(int volume)
	{
		return settingsManager.SetVolumeAsync(volume);
	}

	public Task<OperationOutcome> MuteVolumeAsync(bool status)
	{
		return settingsManager.MuteVolumeAsync(status);
	}

	public Task<OperationOutcome> SetLocateDeviceEnabledAsync(bool enabled)
	{
		return settingsManager.SetLocateDeviceEnabledAsync(enabled);
	}

	private void InitCache(IDeviceSettingsManager deviceSettingsManager, IDeviceStatusManager deviceStatusManager)
	{
		lock (adapterLock)
		{
			locateDeviceSettingEnabled = new LocateDevice { Enable = deviceSettingsManager.IsLocateDeviceEnabledSetting };
			publicOperationalModeSettings = mapper.Map<OperationalMode>(deviceSettingsManager.OperationalModeSettings);
			buttonLockSetting = new HardwareButtons { ButtonsLock = mapper.Map<ButtonLock>(deviceSettingsManager.HardwareButtonsLock) };
			buttonLockStatus = new HardwareButtons { ButtonsLock = mapper.Map<ButtonLock>(deviceSettingsManager.HardwareButtonsLockStatus) };
			publicIdentity = mapper.Map<DeviceIdentity>(deviceSettingsManager.DeviceIdentity);
			locateDeviceStatusEnabled = new LocateDevice { Enable = deviceSettingsManager.IsLocateDeviceEnabledStatus };
			publicOperationalModeStatus = mapper.Map<OperationalMode>(deviceStatusManager.OperationalModeStatus);
			volume = deviceSettingsManager.Volume;
			muteStatus = deviceSettingsManager.MuteStatus;
			temperature[R5Key] = deviceStatusManager.DeviceTemperature;
			// A zero SFP reading is treated as no module: the key is left out instead of stored as
			// 0.
			if (deviceStatusManager.Sfp1Temperature != 0)
			{
				temperature[Sfp1Key] = deviceStatusManager.Sfp1Temperature;
			}
			if (deviceStatusManager.Sfp2Temperature != 0)
			{
				temperature[Sfp2Key] = deviceStatusManager.Sfp2Temperature;
			}
		}
	}

	private void UpdatePublicSettingsData(object? newValue, string keyOverride = "")
	{
		lock (adapterLock)
		{
			// Bools and ints need a key match because several settings share those types;
			// OperationalMode and DeviceIdentity match on type alone. With the default empty key,
			// no keyed branch is expected to match.
			if (newValue is bool flag && keyOverride == ledFlashingSettingsKey)
			{
				locateDeviceSettingEnabled = new LocateDevice { Enable = flag };
			}
			else if (newValue is InternalTypes.Device.OperationalMode operationalMode)
			{
				publicOperationalModeSettings = mapper.Map<OperationalMode>(operationalMode);
			}
			else if (newValue is InternalTypes.Device.ButtonLock buttonsLock && keyOverride == buttonLockSettingKey)
			{
				buttonLockSetting = new HardwareButtons { ButtonsLock = mapper.Map<ButtonLock>(buttonsLock) };
			}
			else if (newValue is InternalTypes.Device.DeviceIdentity identity)
			{
				publicIdentity = mapper.Map<DeviceIdentity>(identity);
			}
			else if (newValue is int volume && keyOverride == volumeKey)
			{
				this.volume = volume;
			}
			else if (newValue is bool mute && keyOverride == muteVolumeKey)
			{
				muteStatus = mute;
			}
		}
	}

	private void UpdatePublicStatusData(object? newValue, string name = "")
	{
		lock (adapterLock)
		{
			// Same dispatch as the settings version. A value that fits no branch is dropped
			// without logging.
			if (newValue is bool flag && name == ledFlashingStatusKey)
			{
				locateDeviceStatusEnabled = new LocateDevice { Enable = flag };
			}
			else if (newValue is InternalTypes.Device.OperationalMode operationalMode)
			{
				publicOperationalModeStatus = mapper.Map<OperationalMode>(operationalMode);
			}
			else if (newValue is int temperature && name == temperatureStatusKey)
			{
				this.temperature[R5Key] = temperature;
			}
			else if (newValue is int sfp1Temperature && name == sfp1TemperatureStatusKey)
			{
				// Zero removes the SFP entry, which keeps the rule from InitCache: a zero reading
				// means the sensor is absent from the map.
				if (sfp1Temperature == 0)
				{
					this.temperature.Remove(Sfp1Key);
				}
				else
				{
					this.temperature[Sfp1Key] = sfp1Temperature;
				}
			}
			else if (newValue is int sfp2Temperature && name == sfp2TemperatureStatusKey)
			{
				if (sfp2Temperature == 0)
				{
					this.temperature.Remove(Sfp2Key);
				}
				else
				{
					this.temperature[Sfp2Key] = sfp2Temperature;
				}
			}
			else if (newValue is InternalTypes.Device.ButtonLock buttonsLock && name == buttonLockStatusKey)
			{
				buttonLockStatus = new HardwareButtons { ButtonsLock = mapper.Map<ButtonLock>(buttonsLock) };
			}
		}
	}

	private void RebootNeededChangedHandler(object? sender, EventArgs<bool> e)
	{
		// Raised as a Set for any RebootNeeded event, carrying the provider's bool under a fixed
		// public key; nothing is cached.
		PublicDataChanged?.Invoke(this,
			new EventArgs<(DataOperation operationType, object? newValue)>((DataOperation.Set,
				("status.reboot.needed", e.Value))));
	}

	private void InternalStatusDataChangedHandler(object? sender, EventArgs<(DataOperation operation, object? updateValue)> args)
	{
		var (operation, updateValue) = args.Value;
		if (updateValue == null)
		{
			logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
			return;
		}
		// Keyed updates arrive as a two-item tuple (string id, value). Anything else falls through
		// to type-only handling below.
		if (updateValue is ITuple { Length: 2 } tuple)
		{
			string id = tuple[0] as string;
			object val = tuple[1];
			if (id != null && val != null)
			{
				// The previous R5 reading is taken before UpdatePublicStatusData overwrites it, so
				// the size of the jump can be measured.
				int oldTemperature;
				lock (adapterLock)
				{
					oldTemperature = temperature[R5Key];
				}
				UpdatePublicStatusData(val, id);
				// Among keyed status updates, only the three temperature ids raise an event. Other
				// ids update the cache silently.
				if (id == temperatureStatusKey || id == sfp1TemperatureStatusKey || id == sfp2TemperatureStatusKey)
				{
					DeviceTemperature newValue;
					lock (adapterLock)
					{
						newValue = new DeviceTemperature(temperature);
					}
					// Only logs, and only for the main sensor. Example: old 40, new 105 gives a
					// difference of 65, which is over 60, so it is logged. The event below is
					// raised either way.
					if (val is int responseBackTemp && id == temperatureStatusKey && Math.Abs(responseBackTemp - oldTemperature) > 60)
					{
						logger.LogInformation("{AdapterTag} Drastic temperature change, CIPKVM-1680. Old temperature={oldTemp}, New temperature={newTemp}.",
							AdapterTag, oldTemperature, responseBackTemp);
					}
					// The payload is the whole temperature map, not only the sensor that changed.
					PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation operationType, object? newValue)>((operation, newValue)));
				}
				return;
			}
		}
		UpdatePublicStatusData(updateValue);
		// Among untagged status values, only an operational mode raises an event. It is published
		// under a fixed public key.
		if (updateValue is InternalTypes.Device.OperationalMode)
		{
			PublicDataChanged?.Invoke(this,
				new EventArgs<(DataOperation operationType, object? newValue)>((operation,
					("status.operationalmode", publicOperationalModeStatus))));
		}
	}

	private void InternalSettingsDataChangedHandler(object? sender, EventArgs<(DataOperation operationType, object? newValue)> args)
	{
		var (dataOperation, updates) = args.Value;
		// Unlike the status handler, this one checks for a tuple before checking for null. A null
		// value still reaches the warning below.
		if (updates is ITuple { Length: 2 } tuple)
		{
			string id = tuple[0] as string;
			object val = tuple[1];
			if (id != null && val != null)
			{
				UpdatePublicSettingsData(val, id);
				// Both caches are updated because status keys such as locate and button lock also
				// arrive on this event. An OperationalMode value matches both, since that branch
				// doesn't check the key.
				UpdatePublicStatusData(val, id);
				// Drops the first nine characters, the length of "internal.", to form the public
				// key. For example, "internal.x" becomes "x". An id shorter than that makes Remove
				// throw.
				string key = id.Remove(0, "internal.".Length);
				if (id == ledFlashingSettingsKey)
				{
					// Locate and button-lock events carry the freshly mapped cached object instead
					// of the raw internal value.
					PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation, (key, locateDeviceSettingEnabled))));
				}
				else if (id == ledFlashingStatusKey)
				{
					PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation, (key, locateDeviceStatusEnabled))));
				}
				else if (id == buttonLockSettingKey)
				{
					PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation, (key, buttonLockSetting))));
				}
				else if (id == buttonLockStatusKey)
				{
					PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation, (key, buttonLockStatus))));
				}
				else
				{
					// Any other keyed setting, such as volume or mute, is published with its raw
					// value.
					PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation, (key, val))));
				}
				return;
			}
		}
		object NewSet = args.Value.newValue;
		if (NewSet == null)
		{
			logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
			return;
		}
		// Untagged values carry no key, so only the OperationalMode and DeviceIdentity branches
		// can match.
		UpdatePublicSettingsData(NewSet);
		if (NewSet is InternalTypes.Device.OperationalMode)
		{
			PublicDataChanged?.Invoke(this,
				new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation,
					("settings.operationalmode", publicOperationalModeSettings))));
		}
		else if (NewSet is InternalTypes.Device.DeviceIdentity)
		{
			// The identity is sent without a key tuple, unlike every other event raised here.
			PublicDataChanged?.Invoke(this,
				new EventArgs<(DataOperation operationType, object? newValue)>((dataOperation, publicIdentity)));
		}
	}
}
