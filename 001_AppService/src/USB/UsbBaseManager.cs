/*
 * Abstract base for USB managers that gates their work behind a one-time initialization and then
 * keeps subclasses informed of USB link and NMOS settings changes. The subclass's CompleteInit
 * runs on each initialization call until it succeeds. After that, PostInit subscribes to the
 * status and settings events and replays the current USB status. The event handlers log what
 * changed and then forward to abstract hooks. A helper resolves the IPv4 address of the Ethernet
 * interface named in the configuration.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Net.NetworkInformation;
using AppService.Nmos;
using AppService.Network;
using ConvertIP;
using ConvertIP.Types;
using InternalTypes.Device;
using InternalTypes.Network;
using AppService.Managers;

namespace AppService.USB;

internal abstract class UsbBaseManager<TUsbData> : ManagerSyncBase<TUsbData, OperationOutcome> where TUsbData : class, new()
{
    private readonly IR5StatusProvider r5StatusProvider;
    private readonly INmosSettingsGetters nmosSettingsGetters;
    private readonly INetworkStatusManagerGetters networkInfos;
    private bool isInitialized = false;

    public UsbBaseManager(ILoggerFactory loggerFactory, IR5StatusProvider r5StatusProvider,
        INetworkStatusManagerGetters networkInfos, INmosSettingsGetters nmosSettingsGetters) 
        : base(loggerFactory)
    {
        this.r5StatusProvider = r5StatusProvider;
        this.networkInfos = networkInfos;
        this.nmosSettingsGetters = nmosSettingsGetters;
    }

    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        var initStatus = CheckIfCorrectlyInitialized(true);
        if (initStatus.IsFailure())
            return Task.FromResult(initStatus);

        // If CompleteInit fails, the flag stays false, so a later call retries it. Once it
        // succeeds, further calls return TrueSuccess_Configured without re-running it, so PostInit
        // never attaches the event handlers twice.
        if (!isInitialized)
        {
            initStatus = CompleteInit();
            isInitialized = initStatus.IsSuccess();
            if (isInitialized)
                PostInit();

            return Task.FromResult(initStatus);
        }

        return Task.FromResult(OperationOutcome.TrueSuccess_Configured);
    }

    protected override TUsbData InitBaseObject() => new();

    /// <summary>
    /// Subclasses use this before doing work: it returns Failure_Uninitialized until initialization
    /// has succeeded, unless bypassInit is set. bypassLogging only suppresses the error log, not
    /// the failure result.
    /// </summary>
    protected OperationOutcome CheckIfCorrectlyInitialized(bool bypassInit = false, bool bypassLogging = false)
    {
        if (!isInitialized && !bypassInit)
        {
            if (!bypassLogging)
                Logger.LogError("{ManagerTag} USB manager was not initialized.", ManagerTag);
            return OperationOutcome.Failure_Uninitialized;
        }

        return OperationOutcome.Success;
    }

    protected abstract OperationOutcome CompleteInit();

    /// <summary>
    /// The handlers are attached before the current status is replayed, so the subclass starts in
    /// sync without waiting for a change event. An override that skips the base call leaves both
    /// events unsubscribed.
    /// </summary>
    protected virtual void PostInit()
    {
        r5StatusProvider.UsbStatusChanged += R5StatusProvider_UsbStatusChanged;
        nmosSettingsGetters.NmosSettingsChanged += NmosSettingsGetters_NmosSettingsChanged;

        R5UsbStatusChangedHandler(r5StatusProvider.CurrentUsbStatus);
    }

    private void R5StatusProvider_UsbStatusChanged(object? sender, R5StatusChangedEventArgs<CipUsbStatus> e)
    {
        Logger.LogInformation("{ManagerTag} Received an NMOS USB update.", ManagerTag);

        if (e.Status.Enable != e.PreviousStatus.Enable)
            Logger.LogInformation("{ManagerTag} NMOS USB link is now {State}.",
                ManagerTag, e.Status.Enable ? "active" : "inactive");
        
        if (e.Status.SenderIP != e.PreviousStatus.SenderIP || e.Status.ServerPort != e.PreviousStatus.ServerPort
            || e.Status.SenderReceiverIdFormatted != e.PreviousStatus.SenderReceiverIdFormatted)
            Logger.LogInformation("{ManagerTag} NMOS USB link destination is now {Address}:{Port} ({Node}).",
                ManagerTag, e.Status.SenderIP, e.Status.ServerPort, e.Status.SenderReceiverIdFormatted);

        // The null test catches the case where exactly one side is null. SequenceEqual then
        // compares contents when the current array exists, and "?? true" treats both-null as
        // unchanged. Example: current [1,2] with previous null makes the first clause true, so the
        // change is logged.
        if (e.Status.KeyId != e.PreviousStatus.KeyId
            || e.Status.IV != e.PreviousStatus.IV
            || e.Status.KeyVersion != e.PreviousStatus.KeyVersion
            || e.Status.KeyGenerator == null != (e.PreviousStatus.KeyGenerator == null)
            || !(e.Status.KeyGenerator?.SequenceEqual(e.PreviousStatus.KeyGenerator) ?? true))
            Logger.LogInformation("{ManagerTag} NMOS USB link cryptographic values changed.",
                ManagerTag);

        // The handler is called on every update, even when none of the logged fields differ.
        R5UsbStatusChangedHandler(e.Status);
    }

    protected abstract void R5UsbStatusChangedHandler(CipUsbStatus newUsbStatus);

    private void NmosSettingsGetters_NmosSettingsChanged(object? sender, NmosSettingsChangedEventArgs e)
    {
        // The first event, which has no previous settings, is always forwarded. After that, only a
        // toggle of IsEnabled is forwarded, and other setting changes are ignored here.
        if (e.PreviousSettings == null || e.CurrentSettings.IsEnabled != e.PreviousSettings?.IsEnabled)
        {
            Logger.LogInformation("{ManagerTag} Received an NMOS settings update. NMOS feature is now {State}.", 
                ManagerTag, e.CurrentSettings.IsEnabled ? "active" : "inactive");

            NmosEnableChanged(e.CurrentSettings.IsEnabled);
        }
    }

    protected abstract void NmosEnableChanged(bool isEnabled);

    /// <summary>
    /// Returns an empty string when the configuration is null, the interface name is blank, the
    /// interface is unknown or the address is blank. Callers must treat an empty result as "no
    /// address".
    /// </summary>
    protected string DetermineAddressUsedByUsb(UsbProviderConfigurations? usbProviderConfigurations)
    {
        if (!string.IsNullOrWhiteSpace(usbProviderConfigurations?.EthernetInterfaceName))
        {
            if (networkInfos.TryGetInterfaceStatus(usbProviderConfigurations.EthernetInterfaceName, out var interfaceStatus))
            {
                if (!string.IsNullOrWhiteSpace(interfaceStatus?.IPv4Address?.Address))
                    return interfaceStatus?.IPv4Address?.Address ?? string.Empty;
            }
        }

        return string.Empty;
    }

}
