/*
 * Runs the receiver side of USB over IP through the native receiver-side manager. Init starts the
 * native server once, under a lock, with the interface and port from the configurations builder,
 * this device's serial number and the default USB pre-shared key, and records the key id that
 * GetEncryptionKey later stamps on each key it hands out. ConnectTx and DisconnectTx choose which
 * transmitter gets the devices and keep that choice, which GetTxUuid reports and
 * SetUsbOverrideRule uses as the destination. Native events come in through OnManagerEvent and are
 * turned into client, device and hotkey events; device events carry a status read back from the
 * native manager by RaiseDeviceChanged.
 */
using System.Globalization;
using System.Text;
using AppService.Controllers.Extensions;
using AppService.Encryption;
using AppService.Hotkeys.Types;
using InternalTypes.Device;
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using NativeMethods.USB;
using NativeMethods.USB.Hotkeys.Extensions;
using NativeKey = NativeMethods.USB.Hotkeys.Key;
using NativeKeyCombination = NativeMethods.USB.Hotkeys.KeyCombination;

namespace AppService.USB;

/// <summary>
/// USB of a receiver over the native receiver-side manager, which shares the local USB devices
/// with the transmitters connected to it (its clients). The manager's events arrive on a native
/// thread with one parameter each: the client serial (ClientAdd, ClientRemove, ClientSelect), the
/// bus id (UsbAdd, UsbRemove, UsbState, UsbRule, UsbReset), the packed hotkey in decimal
/// (KeyboardHotkey), "1" or "0" (OSD) or a message (the others).
/// </summary>
public class UsbReceiverProvider : IUsbReceiverProvider
{
    private readonly ILogger logger;
    private readonly IUsbLowLevelReceiver lowLevel;
    private readonly IUsbProviderConfigurationsSingletonBuilder configurationsBuilder;
    private readonly IStaticInfo staticInfo;
    private readonly IEncryptionProvider encryptionProvider;
    /// <summary>
    /// Guards Init only, so two callers cannot start the native server twice.
    /// </summary>
    private readonly object syncLock = new();

    // Referenced here for as long as the server runs: native code calls them.
    private readonly RxMgrCallback managerCallback;
    private readonly RxAcceptCallback acceptCallback;

    /// <summary>
    /// Set only when the native start returns Ok, so a failed Init can be tried again.
    /// </summary>
    private bool isStarted;
    /// <summary>
    /// Read from the encryption provider in Init; until then it is 0 and GetEncryptionKey reports
    /// that value.
    /// </summary>
    private ulong pskId;
    /// <summary>
    /// Empty means no transmitter is selected; it changes only when the native manager accepts a
    /// selection.
    /// </summary>
    private string selectedTransmitter = string.Empty;

    public UsbReceiverProvider(ILoggerFactory loggerFactory, IUsbLowLevelReceiver lowLevel, IUsbProviderConfigurationsSingletonBuilder configurationsBuilder,
        IStaticInfo staticInfo, IEncryptionProvider encryptionProvider)
    {
        logger = loggerFactory.CreateLogger<UsbReceiverProvider>();
        this.lowLevel = lowLevel;
        this.configurationsBuilder = configurationsBuilder;
        this.staticInfo = staticInfo;
        this.encryptionProvider = encryptionProvider;
        // The delegates are made once here, so every call to the native manager gets the same
        // instances kept alive by these fields.
        managerCallback = OnManagerEvent;
        acceptCallback = OnAccept;
    }

    public event EventHandler<UsbHotkeyPressedEventArgs>? HotkeyPressed;

    public event EventHandler<UsbDeviceChangedEventArgs>? UsbDeviceChanged;

    public event EventHandler<UsbClientChangedEventArgs>? UsbClientChanged;

    /// <summary>
    /// Holds an empty configuration, with port 0, until Init has run.
    /// </summary>
    public UsbProviderConfigurations Configurations { get; private set; } = new();

    public OperationOutcome Init()
    {
        lock (syncLock)
        {
            // A second Init after a successful start returns Success without touching the native
            // manager.
            if (isStarted)
                return OperationOutcome.Success;

            // The outcome of Build is not looked at; the configuration it gives is kept even if
            // the start below fails.
            configurationsBuilder.Build(out var configurations);
            Configurations = configurations;
            pskId = encryptionProvider.DefaultUsbPskId;
            var psk = new ByteArray16();
            // Up to 16 bytes of the key are copied; a 32-byte key gives its first 16, a shorter
            // one leaves the rest of the ByteArray16 as created, and an unknown id leaves it all
            // as created.
            if (encryptionProvider.TryGetPsk(pskId, out var pskBytes))
                pskBytes.AsSpan(0, Math.Min(pskBytes.Length, 16)).CopyTo(psk);

            // A configuration without an interface name is passed as an empty string.
            var code = lowLevel.RxMgr_StartServer(configurations.EthernetInterfaceName ?? string.Empty, configurations.ServerPort,
                staticInfo.SerialNumber, managerCallback, acceptCallback, ref psk, false);
            isStarted = code == UsbMgrCode.Ok;
            if (!isStarted)
                logger.LogError("Failed to start the USB server on {Interface}:{Port}: {Code}.", configurations.EthernetInterfaceName, configurations.ServerPort, code);
            return isStarted ? OperationOutcome.Success : OperationOutcome.UsbOperationFailed;
        }
    }

    public OperationOutcome ConnectTx(string transmitterSerialNumber)
    {
        // The native call takes the transmitter's serial number; the name stored in
        // selectedTransmitter is the same string, which GetTxUuid hands out as the transmitter
        // UUID.
        var result = ToOutcome(lowLevel.RxMgr_SelectReceiver(transmitterSerialNumber));
        if (result.IsSuccess())
            selectedTransmitter = transmitterSerialNumber;
        return result;
    }

    public OperationOutcome DisconnectTx()
    {
        // Selecting the empty string clears the selection; the stored name is cleared only if the
        // native manager accepts it.
        var result = ToOutcome(lowLevel.RxMgr_SelectReceiver(string.Empty));
        if (result.IsSuccess())
            selectedTransmitter = string.Empty;
        return result;
    }

    public OperationOutcome RedirectToOsd() => ToOutcome(lowLevel.RxMgr_EnableOSD());

    public OperationOutcome RedirectToFocus() => ToOutcome(lowLevel.RxMgr_DisableOSD());

    /// <summary>
    /// Rereads the device on that bus and raises it as Updated, the same path a native UsbState
    /// event takes.
    /// </summary>
    public void RefreshDeviceStatus(string busId) => RaiseDeviceChanged(UsbDeviceChangedEventType.Updated, busId);

    /// <summary>
    /// encryptionData is filled even when the native call fails, so callers must check the outcome
    /// before using it.
    /// </summary>
    public OperationOutcome GetEncryptionKey(out UsbEncryptionData encryptionData)
    {
        var keyGenerator = new ByteArray16();
        var code = lowLevel.RxMgr_GetEncryptionKey(ref keyGenerator, out var iv, out var keyVersion);
        encryptionData = new UsbEncryptionData
        {
            PskId = pskId,
            InitializationVector = iv,
            KeyGen = ((ReadOnlySpan<byte>)keyGenerator).ToArray(),
            KeyVersion = keyVersion,
        };
        return ToOutcome(code);
    }

    public OperationOutcome GetTxUuid(out string txUuid)
    {
        txUuid = selectedTransmitter;
        // Example: after DisconnectTx the name is empty, so this returns ObjectDoesNotExist with
        // an empty txUuid.
        return string.IsNullOrEmpty(txUuid) ? OperationOutcome.ObjectDoesNotExist : OperationOutcome.Success;
    }

    public OperationOutcome SetUsbClassRule(Dictionary<UsbClassId, UsbRule> usbRulesByClassId)
    {
        // Classes absent from the dictionary keep the array's initial entry; each present class
        // writes its slot once, since dictionary keys are unique.
        var rules = new RxMgrUsbRuleByClassArray();
        foreach (var (classId, rule) in usbRulesByClassId)
            rules[(int)(classId == UsbClassId.Custom ? RxMgrUsbRuleIndex.CLASS_INDEX_CUSTOM : (RxMgrUsbRuleIndex)classId)] = rule.ToNative(classId);
        return ToOutcome(lowLevel.RxMgr_SetClassRules(ref rules));
    }

    /// <summary>
    /// The destination is the transmitter selected at the time of the call, or the empty string
    /// when none is selected.
    /// </summary>
    public OperationOutcome SetUsbOverrideRule(UsbDeviceSettings settings) =>
        ToOutcome(lowLevel.RxMgr_SetDeviceRule(settings.Info.DeviceId, settings.Info.SerialNumber ?? string.Empty,
            settings.Rule.ToNative(settings.Info.Class), selectedTransmitter));

    /// <summary>
    /// Removing an override is sending the rule None with no destination for the same device id and
    /// serial number.
    /// </summary>
    public OperationOutcome DeleteUsbOverrideRule(UsbDeviceSettings settings) =>
        ToOutcome(lowLevel.RxMgr_SetDeviceRule(settings.Info.DeviceId, settings.Info.SerialNumber ?? string.Empty, RxMgrUsbRule.None, string.Empty));

    /// <summary>
    /// Keys are converted by cast, so the managed and native key enums must share numeric values;
    /// the count given is the length of the converted array.
    /// </summary>
    public OperationOutcome SetHotkeys(KeyCombination[] hotkeys)
    {
        var nativeHotkeys = hotkeys
            .Select(i => new NativeKeyCombination((NativeKey)i.ActiveKey, i.DeadKeys.Select(k => (NativeKey)k)))
            .ToArray()
            .ToNative();
        return ToOutcome(lowLevel.RxMgr_SetHotkeys(nativeHotkeys, (uint)nativeHotkeys.Length));
    }

    /// <summary>
    /// Every native code other than Ok becomes UsbOperationFailed, so the specific code is not
    /// passed back to callers.
    /// </summary>
    private static OperationOutcome ToOutcome(UsbMgrCode code) => code == UsbMgrCode.Ok ? OperationOutcome.Success : OperationOutcome.UsbOperationFailed;

    /// <summary>
    /// Every transmitter may connect; which one gets the devices is chosen with ConnectTx.
    /// </summary>
    private UsbMgrCode OnAccept(string serialNumber) => UsbMgrCode.Ok;

    /// <summary>
    /// Runs on the native manager's thread, so every handler of the three events also runs there.
    /// </summary>
    private void OnManagerEvent(RxMgrEvent managerEvent, string parameters)
    {
        // An exception must not reach the native thread.
        try
        {
            switch (managerEvent)
            {
                case RxMgrEvent.ClientAdd:
                case RxMgrEvent.ClientRemove:
                    // The parameter is the transmitter's serial number, passed on as-is for both
                    // add and remove.
                    UsbClientChanged?.Invoke(this, new UsbClientChangedEventArgs
                    {
                        EventType = managerEvent == RxMgrEvent.ClientAdd ? UsbClientChangedEventType.Added : UsbClientChangedEventType.Removed,
                        SerialNumber = parameters,
                    });
                    break;
                case RxMgrEvent.UsbAdd:
                    RaiseDeviceChanged(UsbDeviceChangedEventType.Added, parameters);
                    break;
                case RxMgrEvent.UsbRemove:
                    // A removed device is not queried; the event carries only its bus id and no
                    // status.
                    UsbDeviceChanged?.Invoke(this, new UsbDeviceChangedEventArgs { EventType = UsbDeviceChangedEventType.Removed, BusId = parameters });
                    break;
                case RxMgrEvent.UsbState:
                case RxMgrEvent.UsbRule:
                    RaiseDeviceChanged(UsbDeviceChangedEventType.Updated, parameters);
                    break;
                case RxMgrEvent.UsbReset:
                    RaiseDeviceChanged(UsbDeviceChangedEventType.Reset, parameters);
                    break;
                // NumberStyles.None accepts only plain decimal digits, so a value such as " 12" or
                // "-1" does not match and the event falls to the default branch, where it is
                // logged at Debug.
                case RxMgrEvent.KeyboardHotkey when uint.TryParse(parameters, NumberStyles.None, CultureInfo.InvariantCulture, out var code):
                    // The decimal value is the packed hotkey; ToManaged splits it into the active
                    // key and dead keys, which are then cast to the managed key type.
                    var hotkey = code.ToManaged();
                    HotkeyPressed?.Invoke(this, new UsbHotkeyPressedEventArgs(new KeyCombination((Key)hotkey.ActiveKey, hotkey.DeadKeys.Select(k => (Key)k))));
                    break;
                case RxMgrEvent.Error:
                    logger.LogError("USB server: {Message}", parameters);
                    break;
                case RxMgrEvent.Warning:
                    logger.LogWarning("USB server: {Message}", parameters);
                    break;
                // Every other event, OSD changes included, is only logged.
                default:
                    logger.LogDebug("USB server event {Event} ({Parameters}).", managerEvent, parameters);
                    break;
            }
        }
        catch (Exception exception)
        {
            // Handler exceptions are logged here together with the event and its parameter.
            logger.LogError(exception, "Failed to handle the USB server event {Event} ({Parameters}).", managerEvent, parameters);
        }
    }

    /// <summary>
    /// Reads what the native manager knows of the device on a bus; no status when none is there.
    /// </summary>
    private void RaiseDeviceChanged(UsbDeviceChangedEventType eventType, string busId)
    {
        // Stays null when GetDeviceInfo fails, and the event is still raised with a null status.
        UsbDeviceStatus? status = null;
        // The size is passed by reference, so the native call may change it; the builders use the
        // same size as their capacity.
        var serialSize = lowLevel.RECEIVER_SERIAL_SIZE;
        var serial = new StringBuilder((int)serialSize);
        // Only this call's result decides whether a status is built; vendor, product and rule are
        // read without checking their codes.
        if (lowLevel.RxMgr_GetDeviceInfo(busId, out var deviceId, out var nativeClass, ref serialSize, serial) == UsbMgrCode.Ok)
        {
            var vendor = new StringBuilder((int)lowLevel.RECEIVER_SERIAL_SIZE);
            var product = new StringBuilder((int)lowLevel.RECEIVER_SERIAL_SIZE);
            lowLevel.RxMgr_GetVendorName(busId, (uint)vendor.Capacity, vendor);
            lowLevel.RxMgr_GetProductName(busId, (uint)product.Capacity, product);
            var rule = RxMgrUsbRule.None;
            var ruleType = RxMgrRuleType.None;
            var destination = new StringBuilder((int)lowLevel.RECEIVER_SERIAL_SIZE);
            lowLevel.RxMgr_GetBusRule(busId, ref rule, destination, ref ruleType);
            // The native class value is cast to RxMgrClass before conversion, and the family is
            // derived from the resulting class.
            var classId = ((RxMgrClass)nativeClass).ToManaged();
            status = new UsbDeviceStatus
            {
                Info = new UsbDeviceInfo
                {
                    Id = $"{deviceId:X8}-{serial}",
                    DeviceId = deviceId,
                    Class = classId,
                    Family = classId.ToInternalFamilyId(),
                    Manufacturer = vendor.ToString(),
                    Model = product.ToString(),
                    SerialNumber = serial.ToString(),
                },
                BusIds = [busId],
                EffectiveRule = rule.ToManaged(),
                EffectiveDestination = destination.ToString(),
            };
        }

        UsbDeviceChanged?.Invoke(this, new UsbDeviceChangedEventArgs { EventType = eventType, BusId = busId, UsbDeviceStatus = status });
    }
}
