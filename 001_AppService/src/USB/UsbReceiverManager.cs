
/*
 * Keeps the USB receiver settings: a rule for each USB family, rule overrides for single devices,
 * and the live status of each device as reported by the provider. Each change runs under syncLock
 * and follows the same path: build a new dictionary, push it to the provider, and only on success
 * swap BaseObject with a with-expression, signal the change, save the settings and ask the
 * provider to refresh the affected buses. CompleteInit loads the saved settings, attaches the
 * provider event handlers, initializes the provider, then replays the family rules and the device
 * overrides. The NMOS fields decide when a transmitter is connected or disconnected automatically,
 * as clients come and go or the R5 USB status changes.
 */
using AppService.Controllers.Extensions;
using AppService.DeviceData;
using AppService.Network;
using AppService.Nmos;

using ConvertIP;
using ConvertIP.Types;

using FileStore;
using InternalTypes.Device;
using SignalR.Events;

using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

using static System.TimeSpan;

using UsbReceiverSavedSettingsFile = FileStore.IFileStore<AppService.USB.UsbReceiverSavedSettingsData>;

namespace AppService.USB;

internal class UsbReceiverManager : UsbBaseManager<UsbReceiverData>, IUsbReceiverManager
{
	/// <summary>
	/// Backing file for the rules and overrides; it is written after every successful change so
	/// that CompleteInit can restore them.
	/// </summary>
	private readonly UsbReceiverSavedSettingsFile persistedSettings;

	private readonly IUsbReceiverProvider provider;
	private readonly IDeviceStatusGetters deviceInfos;
	private readonly IConvertIP convertIP;
	private readonly INmosSettingsGetters nmosSettingsGetters;

	/// <summary>
	/// Guards every read-modify-write of BaseObject and the two NMOS fields. C# locks are
	/// reentrant, so helpers such as RefreshUsbDeviceStatusForUsbId can lock again from inside a
	/// locked caller without deadlocking.
	/// </summary>
	private readonly object syncLock = new();

	/// <summary>
	/// An empty string means no NMOS client is tracked; UsbClientChangedEventHandler uses it to
	/// ignore a repeated Added or a Removed for some other client.
	/// </summary>
	private string currentNmosClientSerialNumber = string.Empty;
	/// <summary>
	/// Holds the last NMOS-active state applied to convertIP, that is, USB enabled and NMOS enabled
	/// at that time.
	/// </summary>
	private bool isNmosActive;

	public UsbReceiverManager(
		ILoggerFactory loggerFactory,
		IFileStoreFactory filestoreFactory,
		IUsbReceiverProvider provider,
		IDeviceStatusGetters deviceInfos,
		IR5StatusProvider r5StatusProvider,
		IConvertIP convertIP,
		INetworkStatusManagerGetters networkInfos,
		INmosSettingsGetters nmosSettingsGetters
	) : base(loggerFactory, r5StatusProvider, networkInfos, nmosSettingsGetters)
	{
		persistedSettings = filestoreFactory.Create<UsbReceiverSavedSettingsData>("usb-settings.json", FromMilliseconds(1500));
		this.provider = provider;
		this.deviceInfos = deviceInfos;
		this.convertIP = convertIP;
		this.nmosSettingsGetters = nmosSettingsGetters;
	}

	/// <summary>
	/// These properties return copies, so callers cannot change the dictionaries held by BaseObject
	/// or by the defaults.
	/// </summary>
	public Dictionary<UsbFamilyId, UsbRule> AllDefaultRulesByFamilyId =>
		new(UsbReceiverSavedSettingsData.DefaultRulesByFamilyId);

	public Dictionary<UsbFamilyId, UsbRule> AllCurrentRulesByFamilyId =>
		new(BaseObject.RulesByFamilyId);

	public Dictionary<string, UsbDeviceSettings> AllDeviceSettingsById =>
		new(BaseObject.DeviceSettingsById);

	public Dictionary<string, UsbDeviceStatus> AllDeviceStatusById =>
		new(BaseObject.DeviceStatusById);

	protected override string ManagerTag => "[Settings/USB/RxManager]";

	/// <summary>
	/// The result is assigned inside the expression, so the method returns true exactly when a rule
	/// was found and the out value is not null.
	/// </summary>
	public bool TryGetDefaultUsbRuleForFamilyId(UsbFamilyId family, [NotNullWhen(true)] out UsbRule? defaultUsbRule) =>
		(defaultUsbRule = UsbReceiverSavedSettingsData.DefaultRulesByFamilyId.TryGetValue(family, out var rule) ? rule : null) is not null;

	public bool TryGetCurrentUsbRuleForFamilyId(UsbFamilyId family, [NotNullWhen(true)] out UsbRule? currentUsbRule) =>
		(currentUsbRule = BaseObject.RulesByFamilyId.TryGetValue(family, out var rule) ? rule : null) is not null;

	/// <summary>
	/// GetValueOrDefault gives null for an unknown id, which makes the method return false.
	/// </summary>
	public bool TryGetDeviceSettings(string usbId, [NotNullWhen(true)] out UsbDeviceSettings? usbDeviceSettings) =>
		(usbDeviceSettings = BaseObject.DeviceSettingsById.GetValueOrDefault(usbId)) is not null;

	public bool TryGetDeviceStatus(string usbId, [NotNullWhen(true)] out UsbDeviceStatus? usbDeviceStatus) =>
		(usbDeviceStatus = BaseObject.DeviceStatusById.GetValueOrDefault(usbId)) is not null;

	/// <summary>
	/// Returns the initialization failure as it is, without calling the provider.
	/// </summary>
	public OperationOutcome ConnectTx(string transmitterSerialNumber)
	{
		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		result = provider.ConnectTx(transmitterSerialNumber);

		if (result.IsSuccess())
			Logger.LogInformation("{ManagerTag} Connected to transmitter {UUID}.", ManagerTag, transmitterSerialNumber);
		else
			Logger.LogError("{ManagerTag} Failed to connect to transmitter {UUID}.", ManagerTag, transmitterSerialNumber);

		return result;
	}

	public OperationOutcome DisconnectTx()
	{
		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		result = provider.DisconnectTx();

		if (result.IsSuccess())
			Logger.LogInformation("{ManagerTag} Disconnected from transmitters.", ManagerTag);
		else
			Logger.LogError("{ManagerTag} Failed to disconnect from transmitters.", ManagerTag);

		return result;
	}

	/// <summary>
	/// The out value is cleared first, so it is defined even when the method returns early on an
	/// initialization failure.
	/// </summary>
	public OperationOutcome GetEncryptionKey(out UsbEncryptionData? encryptionData)
	{
		encryptionData = null;

		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		result = provider.GetEncryptionKey(out encryptionData);

		if (result.IsSuccess())
			Logger.LogInformation("{ManagerTag} Got encryption key.", ManagerTag);
		else
			Logger.LogError("{ManagerTag} Failed to get encryption key.", ManagerTag);

		return result;
	}

	public OperationOutcome GetTxUuid(out string? txUuid)
	{
		txUuid = null;

		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		result = provider.GetTxUuid(out txUuid);

		if (result.IsSuccess())
			Logger.LogInformation("{ManagerTag} Got Tx uuid.", ManagerTag);
		else
			Logger.LogError("{ManagerTag} Failed to get Tx uuid.", ManagerTag);

		return result;
	}

	public OperationOutcome SetUsbFamilyRule(UsbFamilyId familyId, UsbRule rule)
	{
		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		lock (syncLock)
		{
			// The copy adds or replaces one family and is then sent as a complete set, because
			// SetFamilyRulesPrivate pushes every family's classes in one provider call.
			var newRulesByFamilyId = new Dictionary<UsbFamilyId, UsbRule>(BaseObject.RulesByFamilyId) { [familyId] = rule };
			result = SetFamilyRulesPrivate(newRulesByFamilyId);

			if (result.IsSuccess())
			{
				Logger.LogInformation("{ManagerTag} Set family {FamilyId} to rule {Rule}.", ManagerTag, familyId, rule);

				// BaseObject is updated before persisting, because ToSettingsDataOnly reads from
				// it. The refresh comes last, so the provider reports statuses under the new rule.
				BaseObject = BaseObject with
				{
					RulesByFamilyId = newRulesByFamilyId
				};

				SignalInternalDataChanged(sender: this, operation: DataOperation.Update, value: (familyId, rule));
				persistedSettings.Value = BaseObject.ToSettingsDataOnly();
				RefreshUsbDeviceStatusForUsbFamilyId(familyId);
			}
			else
				Logger.LogError("{ManagerTag} Failed to set family {FamilyId} to rule {NewRule}. Keeping current rule {CurrentRule}", ManagerTag, familyId, rule, BaseObject.RulesByFamilyId[familyId]);

			return result;
		}
	}

	public OperationOutcome SetUsbOverrideRule(string usbId, UsbDeviceSettings settings)
	{
		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		// The dictionary key must equal the id inside the settings; otherwise an entry would be
		// stored under an id that does not match its own info.
		if (usbId != settings.Info.Id)
		{
			Logger.LogError("{ManagerTag} USB device ID is inconsistent with passed-in settings [{UsbDeviceInfo}].", ManagerTag, settings.Info);
			return OperationOutcome.UsbIdDoesNotMatch;
		}

		lock (syncLock)
		{
			// The provider is called first, and local state, the change signal and the saved file
			// change only when it succeeds.
			result = provider.SetUsbOverrideRule(settings);
			if (result.IsSuccess())
			{
				Logger.LogInformation("{ManagerTag} Set device {UsbId}=[{UsbDeviceInfo}] with rule override {Rule}.", ManagerTag, usbId, settings.Info, settings.Rule);

				BaseObject = BaseObject with
				{
					DeviceSettingsById = new(BaseObject.DeviceSettingsById)
					{
						[usbId] = settings
					}
				};

				SignalInternalDataChanged(sender: this, operation: DataOperation.Update, value: (usbId, settings));
				persistedSettings.Value = BaseObject.ToSettingsDataOnly();
				RefreshUsbDeviceStatusForUsbId(usbId);
			}
			else
				Logger.LogError("{ManagerTag} Failed to set device {UsbId}=[{UsbDeviceInfo}] with rule override {Rule}.", ManagerTag, usbId, settings.Info, settings.Rule);

			return result;
		}
	}

	public OperationOutcome DeleteUsbOverrideRule(string usbId)
	{
		var result = CheckIfCorrectlyInitialized();
		if (result.IsFailure())
			return result;

		lock (syncLock)
		{
			// Deleting needs the stored settings, because the provider receives the whole
			// UsbDeviceSettings and not just the id.
			if (BaseObject.DeviceSettingsById.GetValueOrDefault(usbId) is not { } usbDeviceSettings)
			{
				Logger.LogError("{ManagerTag} No device rule override was set for device ID {UsbId}.", ManagerTag, usbId);
				return OperationOutcome.UsbSettingNotFound;
			}

			result = provider.DeleteUsbOverrideRule(usbDeviceSettings);
			if (result.IsSuccess())
			{
				Logger.LogInformation("{ManagerTag} Deleted rule override for device {UsbId}=[{UsbDeviceInfo}].", ManagerTag, usbId, usbDeviceSettings.Info);

				// A new dictionary is built and swapped in instead of removing from the current
				// one, the same way every other change replaces BaseObject.
				var newSettings = new Dictionary<string, UsbDeviceSettings>(BaseObject.DeviceSettingsById);
				newSettings.Remove(usbId);

				BaseObject = BaseObject with
				{
					DeviceSettingsById = newSettings
				};

				SignalInternalDataChanged(sender: this, operation: DataOperation.Delete, value: (usbId, usbDeviceSettings));
				persistedSettings.Value = BaseObject.ToSettingsDataOnly();
				RefreshUsbDeviceStatusForUsbId(usbId);
			}
			else
				Logger.LogError("{ManagerTag} Failed to deleted rule override for device {UsbId}=[{UsbDeviceInfo}].", ManagerTag, usbId, usbDeviceSettings.Info);

			return result;
		}
	}

	protected override OperationOutcome CompleteInit()
	{
		// Only a device in Receiver mode initializes; in any other mode the provider is never
		// touched.
		if (deviceInfos.OperationalModeStatus != OperationalMode.Receiver)
		{
			Logger.LogInformation("{ManagerTag} Device is not configured as a receiver. Cannot initialize USB receiver manager.", ManagerTag);
			return OperationOutcome.DeviceIsNotReceiver;
		}

		var result = OperationOutcome.Success;

		// A loaded value equal to a freshly constructed UsbReceiverData counts as a failed load,
		// and initialization stops.
		if (persistedSettings.Value.ToCompleteData() is var settings && settings != new UsbReceiverData())
			BaseObject = settings;
		else
		{
			Logger.LogError("{ManagerTag} Failed to load family rules from saved settings.", ManagerTag);
			return OperationOutcome.UsbInvalidSettings;
		}

		// The handlers are attached before provider.Init, and every later failure path detaches
		// them again, so a failed init leaves no subscriptions behind.
		provider.UsbDeviceChanged += UsbDeviceChangedEventHandler;
		provider.UsbClientChanged += UsbClientChangedEventHandler;

		result = provider.Init();
		if (result.IsFailure())
		{
			Logger.LogError("{ManagerTag} Failed to initialize the USB receiver provider.", ManagerTag);
			provider.UsbDeviceChanged -= UsbDeviceChangedEventHandler;
			provider.UsbClientChanged -= UsbClientChangedEventHandler;
			return result;
		}

		// Family rules are sent before the device overrides, the same order in which a user builds
		// them at run time.
		result = Init_SetFamilyRules();
		if (result.IsFailure())
		{
			Logger.LogError("{ManagerTag} Failed to initialize the family rules.", ManagerTag);
			provider.UsbDeviceChanged -= UsbDeviceChangedEventHandler;
			provider.UsbClientChanged -= UsbClientChangedEventHandler;
			return result;
		}

		result = Init_SetDeviceOverrides();
		if (result.IsFailure())
		{
			Logger.LogError("{ManagerTag} Failed to initialize the devices overrides.", ManagerTag);
			provider.UsbDeviceChanged -= UsbDeviceChangedEventHandler;
			provider.UsbClientChanged -= UsbClientChangedEventHandler;
			return result;
		}

		return OperationOutcome.Success;
	}

	protected override void R5UsbStatusChangedHandler(CipUsbStatus newUsbStatus)
	{
		lock (syncLock)
		{
			// shouldClose is true when the wanted state differs from the applied one. For example,
			// with isNmosActive true and newUsbStatus.Enable false, the wanted state is false and
			// the transmitter is disconnected.
			var shouldClose = isNmosActive != (newUsbStatus.Enable && nmosSettingsGetters.IsEnabled);
			var address = DetermineAddressUsedByUsb(provider.Configurations);
			var port = provider.Configurations?.ServerPort ?? 0;
			// The port must be between 1 and 65535 and an address and encryption key must be
			// available. If not, convertIP and isNmosActive stay as they were, but a pending close
			// still happens below.
			if (!string.IsNullOrWhiteSpace(address) && port is not 0 && port <= ushort.MaxValue
				&& GetEncryptionKey(out var encryption).IsSuccess())
			{
				convertIP.SetUSBSettings(address, port, encryption.PskId, encryption.KeyGen, encryption.InitializationVector, encryption.KeyVersion);
				isNmosActive = newUsbStatus.Enable && nmosSettingsGetters.IsEnabled;
			}

			if (shouldClose)
			{
				// DisconnectTx does not take the lock itself. Clearing the serial lets the next
				// Added event connect again.
				DisconnectTx();
				currentNmosClientSerialNumber = string.Empty;
			}
		}
	}

	/// <summary>
	/// This only turns NMOS off. Turning it on takes effect at the next R5 USB status change, which
	/// reads nmosSettingsGetters.IsEnabled.
	/// </summary>
	protected override void NmosEnableChanged(bool isEnabled)
	{
		lock (syncLock)
		{
			if (isNmosActive && !isEnabled)
			{
				DisconnectTx();
				isNmosActive = false;
			}
		}
	}

	/// <summary>
	/// Scans every UsbClassId value and keeps those that ToInternalFamilyId maps to the family; a
	/// family with no class gives an empty sequence.
	/// </summary>
	private static IEnumerable<UsbClassId> GetClassesFromFamily(UsbFamilyId familyId) =>
		Enum.GetValues<UsbClassId>().Where(i => i.ToInternalFamilyId() == familyId);

	/// <summary>
	/// Any provider failure is reported as UsbOperationFailed, whatever outcome the provider
	/// returned.
	/// </summary>
	private OperationOutcome Init_SetFamilyRules()
	{
		lock (syncLock)
		{
			var familyRulesCopy = new Dictionary<UsbFamilyId, UsbRule>(BaseObject.RulesByFamilyId);

			var result = SetFamilyRulesPrivate(familyRulesCopy);

			if (result.IsFailure())
			{
				Logger.LogError("{ManagerTag} Failed to initialize the family rules.", ManagerTag);
				return OperationOutcome.UsbOperationFailed;
			}

			return OperationOutcome.Success;
		}
	}

	/// <summary>
	/// Stops at the first override that fails; overrides already sent to the provider stay applied
	/// there.
	/// </summary>
	private OperationOutcome Init_SetDeviceOverrides()
	{
		lock (syncLock)
		{
			var deviceSettingsCopy = new Dictionary<string, UsbDeviceSettings>(BaseObject.DeviceSettingsById);

			foreach (var usbDeviceSettings in deviceSettingsCopy.Values)
			{
				var result = provider.SetUsbOverrideRule(usbDeviceSettings);
				if (result.IsFailure())
				{
					Logger.LogError("{ManagerTag} Failed to initialize the device override rule for {UsbDeviceSettings}.", ManagerTag, usbDeviceSettings.Info.Id);
					return OperationOutcome.UsbOperationFailed;
				}
			}

			return OperationOutcome.Success;
		}
	}

	private void UsbDeviceChangedEventHandler(object? sender, UsbDeviceChangedEventArgs e)
	{
		// Updated, Added and Reset are handled alike, and event types not listed here are ignored.
		switch (e.EventType)
		{
			case UsbDeviceChangedEventType.Updated:
			case UsbDeviceChangedEventType.Added:
			case UsbDeviceChangedEventType.Reset:
				lock (syncLock)
				{
					if (e.UsbDeviceStatus is not null)
					{
						// For a known device, the incoming status replaces the stored one but
						// keeps the union of old and new bus ids. For example, stored [A] plus
						// incoming [B] gives [A, B].
						if (BaseObject.DeviceStatusById.TryGetValue(e.UsbDeviceStatus.Info.Id, out var usbDeviceStatus))
						{
							usbDeviceStatus = e.UsbDeviceStatus with
							{
								// We need to merge the BusIds lists since this might be a device "reset"
								BusIds = usbDeviceStatus.BusIds.Union(e.UsbDeviceStatus.BusIds).ToList(),
							};
						}
						else
						{
							usbDeviceStatus = e.UsbDeviceStatus;
						}

						Logger.LogInformation("{ManagerTag} USB device status update: {EventType} ID={UsbId} {UsbStatusUpdate}", ManagerTag, e.EventType, usbDeviceStatus.Info.Id, usbDeviceStatus);

						BaseObject = BaseObject with
						{
							DeviceStatusById = new(BaseObject.DeviceStatusById)
							{
								[e.UsbDeviceStatus.Info.Id] = usbDeviceStatus,
							},
						};

						SignalInternalDataChanged(sender: this, operation: DataOperation.Update, value: (e.UsbDeviceStatus.Info.Id, usbDeviceStatus));
					}
					else
						Logger.LogWarning("{ManagerTag} UsbDeviceStatus was null", ManagerTag);
				}
				break;
			case UsbDeviceChangedEventType.Removed:
				lock (syncLock)
				{
					// The device is found through the removed bus id, not through its USB id,
					// because a Removed event is matched only by e.BusId.
					if (BaseObject.DeviceStatusById
						.Where(i => i.Value.BusIds.Contains(e.BusId))
						.Select(i => i.Value).FirstOrDefault() is { } usbDeviceStatus)
					{
						// Only that bus is dropped. For example, [A, B] minus A leaves [B], which
						// gives an Update; an empty list deletes the whole entry and signals
						// Delete instead.
						var busIds = usbDeviceStatus.BusIds.Where(i => i != e.BusId).ToList();
						usbDeviceStatus = usbDeviceStatus with
						{
							BusIds = busIds
						};

						Logger.LogInformation("{ManagerTag} USB device status update: {EventType} ID={UsbId} {UsbStatusUpdate}", ManagerTag, busIds.Count is 0 ? UsbDeviceChangedEventType.Removed : UsbDeviceChangedEventType.Updated, usbDeviceStatus.Info.Id, usbDeviceStatus);

						// Remove the device from the status dictionary when the device is completely removed
						if (busIds.Count is 0)
						{
							var newDeviceStatuses = new Dictionary<string, UsbDeviceStatus>(BaseObject.DeviceStatusById);
							newDeviceStatuses.Remove(usbDeviceStatus.Info.Id);

							BaseObject = BaseObject with
							{
								DeviceStatusById = newDeviceStatuses,
							};

							SignalInternalDataChanged(sender: this, operation: DataOperation.Delete, value: (usbDeviceStatus.Info.Id, usbDeviceStatus));
						}
						else
						{
							BaseObject = BaseObject with
							{
								DeviceStatusById = new(BaseObject.DeviceStatusById)
								{
									[usbDeviceStatus.Info.Id] = usbDeviceStatus,
								},
							};

							SignalInternalDataChanged(sender: this, operation: DataOperation.Update, value: (usbDeviceStatus.Info.Id, usbDeviceStatus));
						}
					}
					else
						Logger.LogWarning("{ManagerTag} UsbDeviceStatus for BusID {BusId} was already removed.", ManagerTag, e.BusId);
				}
				break;
		}
	}

	/// <summary>
	/// Does nothing while NMOS is inactive. An Added event for a new serial connects and records
	/// it, and a Removed event only disconnects when it is for the recorded serial.
	/// </summary>
	private void UsbClientChangedEventHandler(object? sender, UsbClientChangedEventArgs e)
	{
		lock (syncLock)
		{
			if (isNmosActive)
			{
				if (e.EventType is UsbClientChangedEventType.Added && e.SerialNumber != currentNmosClientSerialNumber)
				{
					ConnectTx(e.SerialNumber);
					currentNmosClientSerialNumber = e.SerialNumber;
				}
				else if (e.EventType is UsbClientChangedEventType.Removed && e.SerialNumber == currentNmosClientSerialNumber)
				{
					DisconnectTx();
					currentNmosClientSerialNumber = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Collects the bus ids of every known device in the family; the ToList call fixes the list
	/// before the provider calls are made.
	/// </summary>
	private void RefreshUsbDeviceStatusForUsbFamilyId(UsbFamilyId usbFamilyId)
	{
		lock (syncLock)
		{
			// Refresh the device status of any devices that match the given family ID
			var busIdsForFamilyId = BaseObject.DeviceStatusById
				.Where(i => i.Value.Info.Family == usbFamilyId)
				.SelectMany(i => i.Value.BusIds).ToList();

			foreach (var busId in busIdsForFamilyId)
			{
				provider.RefreshDeviceStatus(busId);
			}
		}
	}

	/// <summary>
	/// Same as the family refresh, but limited to the devices whose id equals usbId.
	/// </summary>
	private void RefreshUsbDeviceStatusForUsbId(string usbId)
	{
		lock (syncLock)
		{
			// Refresh the device status of any devices that match the given USB ID
			var busIdsForUsbId = BaseObject.DeviceStatusById
				.Where(i => i.Value.Info.Id == usbId)
				.SelectMany(i => i.Value.BusIds).ToList();

			foreach (var busId in busIdsForUsbId)
			{
				provider.RefreshDeviceStatus(busId);
			}
		}
	}

	/// <summary>
	/// Expands each family rule to all of its classes and sends the full map in one call. For
	/// example, family F with classes C1 and C2 and rule R becomes {C1: R, C2: R}.
	/// </summary>
	private OperationOutcome SetFamilyRulesPrivate(Dictionary<UsbFamilyId, UsbRule> familyRules)
	{
		var rulesByClassId = new Dictionary<UsbClassId, UsbRule>();

		foreach (var familyRule in familyRules)
			foreach (var classId in GetClassesFromFamily(familyRule.Key))
				rulesByClassId[classId] = familyRule.Value;

		return provider.SetUsbClassRule(rulesByClassId);
	}
}
