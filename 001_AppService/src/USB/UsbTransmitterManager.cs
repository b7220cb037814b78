/*
 * Sets up and tears down USB links from this transmitter to receivers through the provider, and
 * stores whether local HID devices are allowed. The provider's server events flow through
 * UsbServerUpdatedEventHandler, which updates a server list keyed by receiver IP and then releases
 * any caller waiting for that event. Setup and teardown register a ManualResetEventSlim under a
 * key built from the event type and receiver, call the provider, and then wait up to ten seconds
 * unless told not to wait. R5 USB status changes and NMOS enable changes use the no-wait path and
 * track the receiver IPs they set up. syncLock guards the server list, that IP set and the
 * settings, while a separate lock guards the pending waits.
 */
namespace AppService.USB;

using ConvertIP;
using ConvertIP.Types;
using FileStore;
using AppService.DeviceData;
using AppService.Network;
using AppService.Nmos;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

internal class UsbTransmitterManager : UsbBaseManager<UsbTransmitterData>, IUsbTransmitterManager
{
    private readonly IFileStore<UsbTransmitterData> persistedSettings;
    private readonly IUsbTransmitterProvider provider;
    /// <summary>
    /// Longest time SetupTxForRx or TeardownTxForRx blocks for the provider's Connected or Removed
    /// event before reporting failure.
    /// </summary>
    private static readonly TimeSpan EventRequiredTimeout = TimeSpan.FromSeconds(10);
    private readonly object eventsRequiredByEventTypeLock = new();
    /// <summary>
    /// Pending waits, by event type and then by a GenerateKey key, mapped to the event a caller is
    /// blocked on; guarded only by eventsRequiredByEventTypeLock, not syncLock.
    /// </summary>
    private readonly Dictionary<UsbServerUpdateEventType, Dictionary<string, ManualResetEventSlim>> eventsRequiredByEventType = new();
    /// <summary>
    /// Servers reported by the provider, keyed by receiver IP: Added creates an entry, Connected
    /// and Disconnected set and clear its UUID, Selected and Unselected set its flag, and Removed
    /// deletes it. A non-empty UUID makes SetupTxForRx treat the receiver as connected.
    /// </summary>
    private readonly Dictionary<string, ServerData> serverListByRxIpAddress = new();
    private readonly object syncLock = new();
    private readonly IDeviceStatusGetters deviceInfos;
    private readonly IConvertIP convertIP;
    /// <summary>
    /// Receiver IPs set up from R5 USB status changes, torn down when another IP is enabled, when
    /// USB is disabled or when NMOS is turned off; guarded by syncLock.
    /// </summary>
    private readonly HashSet<string> nmosSenderIPs = new();

    public UsbTransmitterManager(ILoggerFactory loggerFactory, IFileStoreFactory fileStoreFactory, IUsbTransmitterProvider provider, IDeviceStatusGetters deviceInfos, IConvertIP convertIP, 
                       IR5StatusProvider r5StatusProvider, INetworkStatusManagerGetters networkInfos, INmosSettingsGetters nmosSettingsGetters)
        : base(loggerFactory, r5StatusProvider, networkInfos, nmosSettingsGetters)
    {
        persistedSettings = fileStoreFactory.Create<UsbTransmitterData>("usb-tx-settings.json", TimeSpan.FromMilliseconds(1500));
        this.provider = provider;
        this.deviceInfos = deviceInfos;
        this.convertIP = convertIP;
    }

    public SharingMode ConnectionSharingMode { get => throw new NotSupportedException(); }

    public bool IsHostHidEnabled => BaseObject.AllowLocalHidDevices;
    protected override string ManagerTag => "[Settings/USB/TxManager]";

    public OperationOutcome SetupTxForRx(string receiverUuid, string receiverIpAddress, UsbEncryptionData encryptionData)
    {
        return SetupTxForRx(receiverUuid, receiverIpAddress, encryptionData, false);
    }

    public OperationOutcome TeardownTxForRx(string receiverUuid, string receiverIpAddress)
    {
        return TeardownTxForRx(receiverUuid, receiverIpAddress, false);
    }

    public OperationOutcome SetConnectionSharingMode(SharingMode sharingMode)
    {
        return OperationOutcome.NotImplemented;
    }

    public OperationOutcome SetHostHidEnabled(bool enable)
    {
        // Initialization must have completed before the setting can change; a failure outcome is
        // returned unchanged.
        OperationOutcome result = CheckIfCorrectlyInitialized(false);
        if (result.IsFailure())
        {
            return result;
        }

        lock (syncLock)
        {
            // Only a real change touches the provider and the store; asking for the current value
            // returns NothingToDo.
            if (BaseObject.AllowLocalHidDevices != enable)
            {
                Logger.LogInformation("{ManagerTag} Set enable of USB HID host devices to {EnableSetting}.", ManagerTag, enable);
                if (enable)
                {
                    provider.EnableLocalHidDevices();
                }
                else
                {
                    provider.DisableLocalHidDevices();
                }
                // BaseObject is a record, so a copy carrying the new flag replaces it, and the
                // same copy is written to the persisted store.
                var temp = BaseObject with
                {
                    AllowLocalHidDevices = enable
                };
                BaseObject = temp;
                persistedSettings.Value = temp;
                result = OperationOutcome.Success;
            }
            else
            {
                result = OperationOutcome.NothingToDo;
            }
        }
        // The change notification is raised after the lock is released, so subscribers never run
        // while syncLock is held.
        if (result == OperationOutcome.Success)
        {
            SignalInternalDataChanged(this, DataOperation.Set, enable);
        }
        return result;
    }

    protected override OperationOutcome CompleteInit()
    {
        // Any operational mode other than transmitter fails initialization before the provider is
        // touched.
        if (deviceInfos.OperationalModeStatus != InternalTypes.Device.OperationalMode.Transmitter)
        {
            Logger.LogError("{ManagerTag} Device is not configured as a transmitter. Cannot initialize USB transmitter manager.", ManagerTag);
            return OperationOutcome.Failure;
        }

        // Subscribing before Init means server events raised during provider initialization are
        // not lost; the handler is detached again if Init fails, so a manager that failed to start
        // gets no events.
        provider.UsbServerUpdated += UsbServerUpdatedEventHandler;
        OperationOutcome result = provider.Init();
        if (result.IsFailure())
        {
            Logger.LogError("{ManagerTag} Failed to initialize the USB transmitter provider.", ManagerTag);
            provider.UsbServerUpdated -= UsbServerUpdatedEventHandler;
            return result;
        }

        // Stored settings are loaded only once the provider is up, and the HID flag is pushed to
        // the provider so its state matches what was persisted.
        BaseObject = persistedSettings.Value;
        if (BaseObject.AllowLocalHidDevices)
        {
            provider.EnableLocalHidDevices();
        }
        else
        {
            provider.DisableLocalHidDevices();
        }
        return OperationOutcome.Success;
    }

    protected override void R5UsbStatusChangedHandler(CipUsbStatus newUsbStatus)
    {
        lock (syncLock)
        {
            // Status updates with a blank sender IP are ignored.
            if (!string.IsNullOrWhiteSpace(newUsbStatus.SenderIP))
            {
                if (newUsbStatus.Enable)
                {
                    // Every other tracked IP is torn down first, so only this sender's IP remains
                    // in the set. Setup then runs without waiting: this code holds syncLock, and
                    // the event handler needs syncLock in UpdateServerList before it can release a
                    // waiter.
                    TeardownAllUsbFromExcept(newUsbStatus.SenderIP);
                    SetupTxForRx(string.Empty, newUsbStatus.SenderIP, new UsbEncryptionData
                    {
                        PskId = newUsbStatus.KeyId,
                        InitializationVector = newUsbStatus.IV,
                        KeyGen = newUsbStatus.KeyGenerator,
                        KeyVersion = newUsbStatus.KeyVersion
                    }, true);
                    // The IP is recorded whatever the setup outcome, so a later disable or NMOS
                    // shutdown still tears it down.
                    nmosSenderIPs.Add(newUsbStatus.SenderIP);
                } else
                {
                    // Disabling tears down every tracked IP, whichever sender IP the status
                    // carries.
                    TeardownAllUsbFromExcept(null);
                }
            }
        }
    }

    protected override void NmosEnableChanged(bool isEnabled)
    {
        lock (syncLock)
        {
            // Turning NMOS off tears down every receiver IP that R5 status changes set up, without
            // waiting, then forgets them.
            if (!isEnabled && nmosSenderIPs.Any())
            {
                foreach (var receiverIp in nmosSenderIPs)
                {
                    TeardownTxForRx(string.Empty, receiverIp, true);
                }
                nmosSenderIPs.Clear();
            }
        }
    }

    /// <summary>
    /// Builds the wait key from only the fields the provider fills for each event: the IP for Added
    /// and Removed, the UUID for Disconnected, and UUID, '!', IP for the rest. For example,
    /// Connected with UUID R1 and IP A gives R1!A, while Removed for the same receiver gives A.
    /// Null parts count as empty, and Unknown maps to an empty key.
    /// </summary>
    private static string GenerateKey(UsbServerUpdateEventType eventType, string? receiverUuid, string? receiverIpAddress)
    {
        string receiverIps = receiverIpAddress ?? string.Empty;
        string receiverUuids = receiverUuid ?? string.Empty;
        return eventType switch
        {
            UsbServerUpdateEventType.Added => receiverIps,
            UsbServerUpdateEventType.Connected => receiverUuids + '!' + receiverIps,
            UsbServerUpdateEventType.Disconnected => receiverUuids,
            UsbServerUpdateEventType.Removed => receiverIps,
            UsbServerUpdateEventType.Selected => receiverUuids + '!' + receiverIps,
            UsbServerUpdateEventType.Unselected => receiverUuids + '!' + receiverIps,
            _ => string.Empty
        };
    }

    /// <summary>
    /// Logs every event, then for known types updates the server list before releasing any waiter,
    /// so a woken caller sees the updated list.
    /// </summary>
    private void UsbServerUpdatedEventHandler(object? sender, UsbServerUpdateEventArgs e)
    {
        UsbServerUpdateEventType eventType = e.EventType;
        string receiverUuid = e.ReceiverUuid;
        string receiverIpAddress = e.ReceiverIpAddress;

        LogServerUpdatedStatus(e.EventType, receiverUuid, receiverIpAddress);

        if (eventType != UsbServerUpdateEventType.Unknown)
        {
            UpdateServerList(eventType, receiverUuid, receiverIpAddress);
            CheckIfEventIsRequired(eventType, receiverUuid, receiverIpAddress);
        }
    }

    /// <summary>
    /// Logs at trace level only the fields each event type carries, showing a blank UUID as
    /// unknown; Unknown and any other type log a warning instead.
    /// </summary>
    private void LogServerUpdatedStatus(UsbServerUpdateEventType eventType, string? receiverUuid, string? receiverIpAddress)
    {
        string eventName = eventType.ToString().ToLowerInvariant();
        switch (eventType)
        {
            case UsbServerUpdateEventType.Added:
            case UsbServerUpdateEventType.Removed:
                Logger.LogTrace("{ManagerTag} USB server {EventType}: IP={IpAddress}.", ManagerTag, eventName, receiverIpAddress);
                break;
            case UsbServerUpdateEventType.Connected:
            case UsbServerUpdateEventType.Selected:
            case UsbServerUpdateEventType.Unselected:
                Logger.LogTrace("{ManagerTag} USB server {EventType}: RX {UUID} from IP={IpAddress}.", ManagerTag, eventName, string.IsNullOrWhiteSpace(receiverUuid) ? "unknown" : receiverUuid, receiverIpAddress);
                break;
            case UsbServerUpdateEventType.Disconnected:
                Logger.LogTrace("{ManagerTag} USB server {EventType}: RX {UUID}.", ManagerTag, eventName, string.IsNullOrWhiteSpace(receiverUuid) ? "unknown" : receiverUuid);
                break;
            default:
                Logger.LogWarning("{ManagerTag} Unexpected USB server event.", ManagerTag);
                break;
        }
    }

    /// <summary>
    /// Applies one provider event to serverListByRxIpAddress under syncLock.
    /// </summary>
    private void UpdateServerList(UsbServerUpdateEventType eventType, string? receiverUuid, string? receiverIpAddress)
    {
        lock (syncLock)
        {
            switch (eventType)
            {
                case UsbServerUpdateEventType.Added:
                    if (!string.IsNullOrWhiteSpace(receiverIpAddress))
                    {
                        serverListByRxIpAddress[receiverIpAddress] = new ServerData
                        {
                            ReceiverIpAddress = receiverIpAddress
                        };
                    }
                    break;

                case UsbServerUpdateEventType.Connected:
                    if (!string.IsNullOrWhiteSpace(receiverUuid) && !string.IsNullOrWhiteSpace(receiverIpAddress))
                    {
                        // The entry is read by indexer, so this relies on an earlier Added event
                        // for the same IP.
                        serverListByRxIpAddress[receiverIpAddress] = serverListByRxIpAddress[receiverIpAddress] with { ReceiverUuid = receiverUuid };
                    }
                    break;

                case UsbServerUpdateEventType.Removed:
                    if (!string.IsNullOrWhiteSpace(receiverIpAddress))
                    {
                        _ = serverListByRxIpAddress.Remove(receiverIpAddress);
                    }
                    break;

                case UsbServerUpdateEventType.Disconnected:
                    if (!string.IsNullOrWhiteSpace(receiverUuid))
                    {
                        // One UUID can sit on several IPs, so every matching entry loses its UUID
                        // and is torn down without waiting, because syncLock is held. The loop
                        // runs over a snapshot since entries are replaced inside it.
                        foreach (ServerData serverData in serverListByRxIpAddress.Values.Where(x => x.ReceiverUuid == receiverUuid).ToList())
                        {
                            serverListByRxIpAddress[serverData.ReceiverIpAddress] = serverData with
                            {
                                ReceiverUuid = null
                            };
                            TeardownTxForRx(receiverUuid, serverData.ReceiverIpAddress, true);
                        }
                    }
                    break;

                case UsbServerUpdateEventType.Selected:
                case UsbServerUpdateEventType.Unselected:
                    if (!string.IsNullOrWhiteSpace(receiverUuid) && !string.IsNullOrWhiteSpace(receiverIpAddress))
                    {
                        serverListByRxIpAddress[receiverIpAddress] = serverListByRxIpAddress[receiverIpAddress] with { Selected = eventType == UsbServerUpdateEventType.Selected };
                        // When a receiver IP set up from R5 status is unselected, USB is switched
                        // off through convertIP.
                        if (eventType == UsbServerUpdateEventType.Unselected &&
                            nmosSenderIPs.Contains(receiverIpAddress))
                        {
                            convertIP.SetUSBEnable(false);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Validates both addresses, prepares the provider with the encryption data and connects.
    /// Unless dontWait is set, it then blocks until the provider reports Connected for this
    /// receiver or the timeout passes.
    /// </summary>
    private OperationOutcome SetupTxForRx(string receiverUuid, string receiverIpAddress, UsbEncryptionData encryptionData, bool dontWait)
    {
        OperationOutcome result = CheckIfCorrectlyInitialized(false);
        if (result.IsFailure())
        {
            return result;
        }

        bool rxIsConnected;

        // The lock covers only the lookup; the provider calls and the wait run outside it, so the
        // event handler can take syncLock while this call waits.
        lock (syncLock)
        {
            rxIsConnected = serverListByRxIpAddress.TryGetValue(receiverIpAddress, out ServerData? serverData) && !string.IsNullOrWhiteSpace(serverData.ReceiverUuid);
        }

        // A known IP whose entry carries a UUID counts as already connected and returns
        // NothingToDo without contacting the provider.
        if (!rxIsConnected)
        {
            string deviceIp = DetermineAddressUsedByUsb(provider.Configurations);
            // Blank, link-local (169.254.x.x) and 0.0-prefixed addresses, on either side, are
            // rejected before the provider is called.
            if (string.IsNullOrWhiteSpace(deviceIp) || deviceIp.StartsWith("169.254") || deviceIp.StartsWith("0.0"))
            {
                Logger.LogError("The TX IP address {UsbIP} of the network interface used for USB is not supported.", deviceIp);
                return OperationOutcome.UsbNotSetupForInterface;
            }

            if (string.IsNullOrWhiteSpace(receiverIpAddress) || receiverIpAddress.StartsWith("169.254") || receiverIpAddress.StartsWith("0.0"))
            {
                Logger.LogError("The RX IP address {UsbIP} of the network interface used for USB is not supported.", receiverIpAddress);
                return OperationOutcome.UsbNotSetupForInterface;
            }

            if (result.IsSuccess())
            {
                result = provider.SetupForTransmission(receiverUuid, receiverIpAddress, encryptionData);
            }
            else
            {
                Logger.LogError("{ManagerTag} Failed to set encryption key for RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
            }

            if (result.IsSuccess())
            {
                using ManualResetEventSlim mres = new();
                // The wait is registered before Connect so that a Connected event arriving before
                // Wait is not missed. A second registration for the same key fails the setup
                // instead of sharing the event.
                result = dontWait || AddEventRequired(UsbServerUpdateEventType.Connected, receiverUuid, receiverIpAddress, mres)
                    ? OperationOutcome.Success
                    : OperationOutcome.UsbFailedToSetup;
                if (result.IsSuccess())
                {
                    result = provider.Connect(receiverUuid, receiverIpAddress);
                }
                else
                {
                    Logger.LogError("{ManagerTag} Failed to connect to USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
                }
                if (result.IsSuccess())
                {
                    result = dontWait || mres.Wait(EventRequiredTimeout)
                        ? OperationOutcome.Success
                        : OperationOutcome.UsbFailedToSetup;
                    if (result.IsSuccess())
                    {
                        Logger.LogInformation("{ManagerTag} Connected to USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
                    }
                    else
                    {
                        Logger.LogError("{ManagerTag} Timed out while trying to connect to USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
                        // On timeout the registration is removed so that a late event finds
                        // nothing to set, since mres is disposed when the method returns.
                        _ = RemoveEventRequired(UsbServerUpdateEventType.Connected, receiverUuid, receiverIpAddress, out _);
                    }
                }
                else
                {
                    // A registration exists only when waiting, so only then is it removed after a
                    // failed Connect.
                    if (!dontWait)
                    {
                        _ = RemoveEventRequired(UsbServerUpdateEventType.Connected, receiverUuid, receiverIpAddress, out _);
                    }
                    Logger.LogError("{ManagerTag} Failed to connect to USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
                }
            }
            else
            {
                Logger.LogError("{ManagerTag} Failed to setup USB for RX {UUID} from IP={IpAddress}, PSK Id {PSKId}.", ManagerTag, receiverUuid, receiverIpAddress, encryptionData?.PskId);
            }
        }
        else
        {
            Logger.LogInformation("{ManagerTag} Already connected to USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
            result = OperationOutcome.NothingToDo;
        }
        return result;
    }

    /// <summary>
    /// Follows the same steps as SetupTxForRx, but waits for Removed, which is keyed by receiver IP
    /// alone. It has no address checks and no shortcut for a receiver that is already gone.
    /// </summary>
    private OperationOutcome TeardownTxForRx(string receiverUuid, string receiverIpAddress, bool dontWait)
    {
        OperationOutcome result = CheckIfCorrectlyInitialized(false);
        if (result.IsFailure())
        {
            return result;
        }

        using ManualResetEventSlim mres = new();
        // A teardown already pending for the same IP makes this call return
        // UsbNotSetupForTransmission.
        result = dontWait || AddEventRequired(UsbServerUpdateEventType.Removed, receiverUuid, receiverIpAddress, mres)
            ? OperationOutcome.Success
            : OperationOutcome.UsbNotSetupForTransmission;
        if (result.IsSuccess())
        {
            result = provider.Disconnect(receiverUuid, receiverIpAddress);
        }
        else
        {
            Logger.LogError("{ManagerTag} Failed to disconnect from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
        }

        if (result.IsSuccess())
        {
            result = dontWait || mres.Wait(EventRequiredTimeout)
                ? OperationOutcome.Success
                : OperationOutcome.UsbNotSetupForTransmission;
            if (result.IsSuccess())
            {
                Logger.LogInformation("{ManagerTag} Disconnected from USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
            }
            else
            {
                Logger.LogInformation("{ManagerTag} Timed out while trying to disconnect from USB from RX {UUID} from IP={IpAddress}.", ManagerTag, receiverUuid, receiverIpAddress);
                // Dropping the registration keeps a late Removed event from setting the disposed
                // mres.
                _ = RemoveEventRequired(UsbServerUpdateEventType.Removed, receiverUuid, receiverIpAddress, out _);
            }
        }
        else if (!dontWait)
        {
            _ = RemoveEventRequired(UsbServerUpdateEventType.Removed, receiverUuid, receiverIpAddress, out _);
        }
        return result;
    }

    /// <summary>
    /// Removing the entry before setting it means each registered wait is released at most once.
    /// </summary>
    private void CheckIfEventIsRequired(UsbServerUpdateEventType eventType, string receiverUuid, string receiverIpAddress)
    {
        if (RemoveEventRequired(eventType, receiverUuid, receiverIpAddress, out ManualResetEventSlim? mres))
        {
            mres?.Set();
        }
    }

    private bool AddEventRequired(UsbServerUpdateEventType eventType, string? receiverUuid, string? receiverIpAddress, ManualResetEventSlim mres)
    {
        // Unknown is refused because GenerateKey maps it to an empty key that no real event would
        // match.
        if (eventType == UsbServerUpdateEventType.Unknown)
        {
            Logger.LogError("{ManagerTag} Cannot add event required for unknown event type.", ManagerTag);
            return false;
        }

        string key = GenerateKey(eventType, receiverUuid, receiverIpAddress);
        lock (eventsRequiredByEventTypeLock)
        {
            if (!eventsRequiredByEventType.TryGetValue(eventType, out Dictionary<string, ManualResetEventSlim>? mresByKey))
            {
                mresByKey = new Dictionary<string, ManualResetEventSlim>();
                eventsRequiredByEventType[eventType] = mresByKey;
            }
            // Only one waiter is allowed per key; a second setup or teardown for the same receiver
            // fails rather than replacing the first caller's event.
            if (mresByKey.ContainsKey(key))
            {
                Logger.LogError("{ManagerTag} Another reset event is already in the list.", ManagerTag);
                return false;
            }
            mresByKey[key] = mres;
        }
        return true;
    }

    private bool RemoveEventRequired(UsbServerUpdateEventType eventType, string? receiverUuid, string? receiverIpAddress, out ManualResetEventSlim? mres)
    {
        mres = null;
        if (eventType == UsbServerUpdateEventType.Unknown)
        {
            Logger.LogError("{ManagerTag} Cannot remove event required for unknown event type.", ManagerTag);
            return false;
        }

        string key = GenerateKey(eventType, receiverUuid, receiverIpAddress);
        lock (eventsRequiredByEventTypeLock)
        {
            // Returns true only when the key was registered; mres then holds its event and the
            // entry is gone.
            return eventsRequiredByEventType.TryGetValue(eventType, out Dictionary<string, ManualResetEventSlim>? mresByKey) &&
                   mresByKey.TryGetValue(key, out mres) &&
                   mresByKey.Remove(key);
        }
    }

    /// <summary>
    /// Tears down every tracked IP other than except (all of them when except is null) and drops
    /// each from the set; iterating a snapshot lets the set change inside the loop. Callers hold
    /// syncLock.
    /// </summary>
    private void TeardownAllUsbFromExcept(string? except = null)
    {
        foreach (var receiverIp in nmosSenderIPs.Where(i => i != except).ToList())
        {
            TeardownTxForRx(string.Empty, receiverIp, true);
            nmosSenderIPs.Remove(receiverIp);
        }
    }

    /// <summary>
    /// Provider-reported state for one receiver IP, replaced with with-copies rather than changed
    /// in place.
    /// </summary>
    private record ServerData
    {
        public required string ReceiverIpAddress { get; init; }

        public string? ReceiverUuid { get; init; }

        public bool Selected { get; init; } = false;
    }
}
