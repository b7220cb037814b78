/*
 * Runs the transmitter side of USB over IP through the native transmitter-side manager. Init
 * starts the native manager once, under a lock, with the interface and port from the
 * configurations builder and this device's serial number; it must run first, since
 * SetupForTransmission passes the port from Configurations. SetupForTransmission and Connect
 * record which receiver UUID belongs to which address, and OnManagerEvent uses that record to turn
 * each native server event, which names only the address, into a UsbServerUpdated event with the
 * UUID. EnableLocalHidDevices and DisableLocalHidDevices give the local HID devices back to the
 * host or capture and forward them.
 */
using AppService.Encryption;
using InternalTypes.Device;
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using NativeMethods.USB;

namespace AppService.USB;

/// <summary>
/// USB of a transmitter over the native transmitter-side manager, which connects to the USB
/// server of a receiver and presents that receiver's devices to the host. The manager's server
/// events arrive on a native thread with the server (receiver) address as their parameter; the
/// receiver UUID is the one given with that address to SetupForTransmission or Connect.
/// </summary>
public class UsbTransmitterProvider : IUsbTransmitterProvider
{
    private readonly ILogger logger;
    private readonly IUsbLowLevelTransmitter lowLevel;
    private readonly IUsbProviderConfigurationsSingletonBuilder configurationsBuilder;
    private readonly IStaticInfo staticInfo;
    private readonly IEncryptionProvider encryptionProvider;
    /// <summary>
    /// Guards both Init and the address map, since the map is written by callers and read by native
    /// events.
    /// </summary>
    private readonly object syncLock = new();
    /// <summary>
    /// Keyed by IP address; giving a new UUID for the same address replaces the old one, and an
    /// entry goes only when a ServerRemove event arrives for that address.
    /// </summary>
    private readonly Dictionary<string, string> receiverUuidByIpAddress = new();

    // Referenced here for as long as the receiver runs: native code calls it.
    private readonly TxMgrCallback managerCallback;

    /// <summary>
    /// Set only when the native start returns Ok, so a failed Init can be tried again.
    /// </summary>
    private bool isStarted;

    public UsbTransmitterProvider(ILoggerFactory loggerFactory, IUsbLowLevelTransmitter lowLevel, IUsbProviderConfigurationsSingletonBuilder configurationsBuilder,
        IStaticInfo staticInfo, IEncryptionProvider encryptionProvider)
    {
        logger = loggerFactory.CreateLogger<UsbTransmitterProvider>();
        this.lowLevel = lowLevel;
        this.configurationsBuilder = configurationsBuilder;
        this.staticInfo = staticInfo;
        this.encryptionProvider = encryptionProvider;
        // Made once and kept in the field, so the native manager always holds the same live
        // delegate.
        managerCallback = OnManagerEvent;
    }

    public event EventHandler<UsbServerUpdateEventArgs>? UsbServerUpdated;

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

            configurationsBuilder.Build(out var configurations);
            Configurations = configurations;
            // A configuration without an interface name is passed as an empty string.
            var code = lowLevel.TxMgr_StartReceiver(configurations.EthernetInterfaceName ?? string.Empty, configurations.ServerPort,
                staticInfo.SerialNumber, managerCallback, false);
            isStarted = code == UsbMgrCode.Ok;
            if (!isStarted)
                logger.LogError("Failed to start the USB receiver on {Interface}:{Port}: {Code}.", configurations.EthernetInterfaceName, configurations.ServerPort, code);
            return isStarted ? OperationOutcome.Success : OperationOutcome.UsbOperationFailed;
        }
    }

    /// <summary>
    /// Hands the receiver's key material to the native manager, under the pre-shared key that the
    /// receiver names by id.
    /// </summary>
    public OperationOutcome SetupForTransmission(string receiverUuid, string receiverIpAddress, UsbEncryptionData encryptionData)
    {
        // An unknown key id stops here, before the receiver is recorded or anything reaches the
        // native manager.
        if (!encryptionProvider.TryGetPsk(encryptionData.PskId, out var pskBytes))
        {
            logger.LogError("No pre-shared key {PskId} for the USB link of {Receiver}.", encryptionData.PskId, receiverIpAddress);
            return OperationOutcome.UsbInvalidEncryption;
        }

        var psk = new ByteArray16();
        var keyGenerator = new ByteArray16();
        // Both copies take at most 16 bytes: a longer array is cut to its first 16, a shorter one
        // leaves the rest as the new ByteArray16 holds it.
        pskBytes.AsSpan(0, Math.Min(pskBytes.Length, 16)).CopyTo(psk);
        encryptionData.KeyGen.AsSpan(0, Math.Min(encryptionData.KeyGen.Length, 16)).CopyTo(keyGenerator);
        // Recorded before the native call, so server events for this address that follow can
        // already be matched to the UUID.
        Remember(receiverUuid, receiverIpAddress);
        // The code returned here is not checked; once the key is found the method returns Success.
        lowLevel.TxMgr_SenderInfo(receiverUuid, Configurations.ServerPort, ref psk, ref keyGenerator, encryptionData.InitializationVector, encryptionData.KeyVersion);
        return OperationOutcome.Success;
    }

    public OperationOutcome Connect(string receiverUuid, string receiverIpAddress)
    {
        // Recorded before connecting so a ServerConnected event for the address carries this UUID.
        Remember(receiverUuid, receiverIpAddress);
        // Any native code other than Ok becomes UsbFailedToSetup.
        return lowLevel.TxMgr_Connect(receiverIpAddress, 0) == UsbMgrCode.Ok ? OperationOutcome.Success : OperationOutcome.UsbFailedToSetup;
    }

    public OperationOutcome Disconnect(string receiverUuid, string receiverIpAddress)
    {
        // The native result is not used and Success is returned; the address stays in the map
        // until a ServerRemove event removes it.
        lowLevel.TxMgr_Disconnect(receiverIpAddress);
        return OperationOutcome.Success;
    }

    /// <summary>
    /// The local HID devices are the host's own again once released.
    /// </summary>
    public OperationOutcome EnableLocalHidDevices()
    {
        lowLevel.TxMgr_ReleaseHIDDevices();
        return OperationOutcome.Success;
    }

    public OperationOutcome DisableLocalHidDevices()
    {
        // Captures the local HID devices and forwards them, so the host no longer has them until
        // EnableLocalHidDevices releases them.
        lowLevel.TxMgr_CaptureAndForwardHIDDevices();
        return OperationOutcome.Success;
    }

    private void Remember(string receiverUuid, string receiverIpAddress)
    {
        lock (syncLock)
        {
            // The last UUID given for an address wins.
            receiverUuidByIpAddress[receiverIpAddress] = receiverUuid;
        }
    }

    private void OnManagerEvent(TxMgrEvent managerEvent, string parameters)
    {
        // Only the six server events map to a known type; anything else becomes Unknown.
        var eventType = managerEvent switch
        {
            TxMgrEvent.ServerAdd => UsbServerUpdateEventType.Added,
            TxMgrEvent.ServerConnected => UsbServerUpdateEventType.Connected,
            TxMgrEvent.ServerSelected => UsbServerUpdateEventType.Selected,
            TxMgrEvent.ServerUnselected => UsbServerUpdateEventType.Unselected,
            TxMgrEvent.ServerDisconnected => UsbServerUpdateEventType.Disconnected,
            TxMgrEvent.ServerRemove => UsbServerUpdateEventType.Removed,
            _ => UsbServerUpdateEventType.Unknown,
        };
        if (eventType == UsbServerUpdateEventType.Unknown)
        {
            // Unknown events are only logged, at Error for TxMgrEvent.Error and at Debug for the
            // rest, and no UsbServerUpdated event is raised.
            logger.Log(managerEvent == TxMgrEvent.Error ? LogLevel.Error : LogLevel.Debug, "USB receiver event {Event} ({Parameters}).", managerEvent, parameters);
            return;
        }

        string receiverUuid;
        lock (syncLock)
        {
            // An address never recorded gives an empty UUID, and the event is still raised with
            // it.
            receiverUuid = receiverUuidByIpAddress.GetValueOrDefault(parameters, string.Empty);
            // The UUID is read before the entry is removed, so the Removed event still carries it.
            if (eventType == UsbServerUpdateEventType.Removed)
                receiverUuidByIpAddress.Remove(parameters);
        }

        // An exception must not reach the native thread.
        try
        {
            // Raised after the lock is released, so handlers do not run while the map is locked.
            UsbServerUpdated?.Invoke(this, new UsbServerUpdateEventArgs { EventType = eventType, ReceiverUuid = receiverUuid, ReceiverIpAddress = parameters });
        }
        catch (Exception exception)
        {
            // Handler exceptions are logged here together with the event and the address.
            logger.LogError(exception, "Failed to handle the USB receiver event {Event} ({Parameters}).", managerEvent, parameters);
        }
    }
}
