namespace AppService.OSD;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppService.Connection;
using AppService.DeviceData;
using AppService.Hotkeys;
using AppService.Managers;
using AppService.Reboot;
using AppService.USB;
using AutoMapper;
using ConvertIP;
using ConvertIP.Types;
using FrameworkExt;
using InternalTypes;
using InternalTypes.Device;
using InternalTypes.Streaming;
using Microsoft.Extensions.Logging;
using SignalR.Events;

using AudioStreamStatus = InternalTypes.Streaming.AudioStreamStatus;
using AVStreamStatusBase = ConvertIP.Types.AVStreamStatusBase;
using StreamConnectionStatus = InternalTypes.Streaming.StreamConnectionStatus;
using StreamType = ConvertIP.Types.StreamType;
using StreamStatusBase = InternalTypes.Streaming.StreamStatusBase;
using UsbStreamStatus = InternalTypes.Streaming.UsbStreamStatus;
using VideoStreamStatus = InternalTypes.Streaming.VideoStreamStatus;

/// <summary>
/// Defines the controller class for interacting with and changing the OSD.
/// </summary>
internal sealed class OSDManager :
    ManagerBase<OSDManagerData, OSDPriority, ManagerEntry<OperationOutcome>, OperationOutcome>,
    IOSDManager
{
    /// <summary>
    /// Defines the width of the OSD.
    /// </summary>
    private const uint OSDWidth = 1280;

    /// <summary>
    /// Defines the height of the OSD.
    /// </summary>
    private const uint OSDHeight = 720;

    /// <summary>
    /// Provides the device status information.
    /// </summary>
    private readonly IDeviceStatusGetters deviceInfos;

    /// <summary>
    /// Provides all operations related to getting USB receiver data.
    /// </summary>
    private readonly IUsbReceiverProvider usbReceiverProvider;

    /// <summary>
    /// Provides the overlay operations.
    /// </summary>
    private readonly IConvertIP convertIP;

    /// <summary>
    /// Provides the stream and overlay statuses.
    /// </summary>
    private readonly IR5StatusProvider r5StatusProvider;

    /// <summary>
    /// Provides the hotkey events.
    /// </summary>
    private readonly IHotkeysManagerGetters hotkeysManager;

    /// <summary>
    /// Provides the receiver connection state events.
    /// </summary>
    private readonly IReceiverConnectionGetters receiverConnectionGetters;

    /// <summary>
    /// Provides all operations related to receiver's reboot.
    /// </summary>
    private readonly IRebootListenerProviderGetter rebootListenerProvider;

    /// <summary>
    /// Defines the mappings of the Core classes to internal classes.
    /// </summary>
    private readonly IMapper mapper;

    /// <summary>
    /// Defines the current video stream status.
    /// </summary>
    private VideoStreamStatus videoStreamStatus;

    /// <summary>
    /// Defines the current audio stream status.
    /// </summary>
    private AudioStreamStatus audioStreamStatus;

    /// <summary>
    /// Defines the current USB stream status.
    /// </summary>
    private UsbStreamStatus usbStreamStatus;

    /// <summary>
    /// Defines whether the OSD can be hidden.
    /// </summary>
    private bool canHideOsd;

    /// <summary>
    /// Initializes a new instance of the <see cref="OSDManager"/> class.
    /// </summary>
    /// <param name="loggerFactory">
    /// The provider of <see cref="ILogger"/>s used for logging.
    /// </param>
    /// <param name="deviceInfos">
    /// The device information manager.
    /// </param>
    /// <param name="usbReceiverProvider">
    /// Provider of <see cref="IUsbReceiverProvider"/>.
    /// </param>
    /// <param name="convertIP">
    /// Provider of <see cref="IConvertIP"/>.
    /// </param>
    /// <param name="r5StatusProvider">
    /// Provider of <see cref="IR5StatusProvider"/>.
    /// </param>
    /// <param name="hotkeysManager">
    /// Provider of <see cref="IHotkeysManagerGetters"/>.
    /// </param>
    /// <param name="receiverConnectionGetters">
    /// Provider of <see cref="IReceiverConnectionGetters"/>.
    /// </param>
    /// <param name="rebootListenerProvider">
    /// Provider of <see cref="IRebootListenerProviderGetter"/>.
    /// </param>
    /// <param name="mapper">
    /// Manager of core to internal object mappings.
    /// </param>
    public OSDManager(
        ILoggerFactory loggerFactory,
        IDeviceStatusGetters deviceInfos,
        IUsbReceiverProvider usbReceiverProvider,
        IConvertIP convertIP,
        IR5StatusProvider r5StatusProvider,
        IHotkeysManagerGetters hotkeysManager,
        IReceiverConnectionGetters receiverConnectionGetters,
        IRebootListenerProviderGetter rebootListenerProvider,
        IMapper mapper)
    : base(new OSDManagerQueue(loggerFactory), loggerFactory)
    {
        this.deviceInfos = deviceInfos;
        this.usbReceiverProvider = usbReceiverProvider;
        this.convertIP = convertIP;
        this.r5StatusProvider = r5StatusProvider;
        this.hotkeysManager = hotkeysManager;
        this.receiverConnectionGetters = receiverConnectionGetters;
        this.rebootListenerProvider = rebootListenerProvider;
        this.mapper = mapper;
    }

    /// <inheritdoc/>
    public event EventHandler<EventArgs<bool>> OsdVisibilityChanged;

    /// <inheritdoc/>
    public event EventHandler<EventArgs<OverlayMessageBoxSettings>> OverlayMessageBoxSettingsChanged;

    /// <inheritdoc/>
    public event EventHandler<EventArgs<OverlayMessage>> OverlayMessageChanged;

    /// <inheritdoc/>
    public bool IsOSDVisible
    {
        get
        {
            // Before initialization, the getters return defaults instead of the stored state:
            // hidden, and default message settings.
            if (CheckIfCorrectlyInitialized().IsSuccess())
            {
                lock (SyncLock)
                {
                    return BaseObject.IsOSDVisible;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <inheritdoc/>
    public OverlayMessageBoxSettings OverlayMessageBoxSettings
    {
        get
        {
            if (CheckIfCorrectlyInitialized().IsSuccess())
            {
                lock (SyncLock)
                {
                    return BaseObject.OverlayMessageBoxSettings;
                }
            }
            else
            {
                return OverlayMessageBoxSettings.Default;
            }
        }
    }

    /// <inheritdoc/>
    public OverlayMessage OverlayMessage
    {
        get
        {
            if (CheckIfCorrectlyInitialized().IsSuccess())
            {
                lock (SyncLock)
                {
                    return BaseObject.OverlayMessage;
                }
            }
            else
            {
                return OverlayMessage.Default;
            }
        }
    }

    /// <inheritdoc/>
    protected override string ManagerTag => "[Settings/OSDManager]";

    /// <inheritdoc/>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        if (InitDone)
        {
            return Task.FromResult(OperationOutcome.Success_ObjectAlreadyInitialized);
        }

        // Only receivers host the OSD. Other operational modes leave the manager uninitialized, so
        // every public call returns ManagerNotInitialized.
        if (this.deviceInfos.OperationalModeStatus != OperationalMode.Receiver)
        {
            this.Logger.LogTrace(
                message: "{ManagerTag} Device is not configured as a receiver. Cannot initialize hotkeys manager.",
                this.ManagerTag);
            return Task.FromResult(OperationOutcome.ManagerInitialization_NotReceiver);
        }

        OperationOutcome managerInitialized = OperationOutcome.Success;

        // The USB provider must be ready before any event handler can redirect input. On failure,
        // no events are attached and InitDone stays false.
        managerInitialized = this.usbReceiverProvider.Init();
        if (managerInitialized.IsFailure())
        {
            this.Logger.LogError(
                message: "{ManagerTag} Failed to initialize the USB receiver provider.",
                this.ManagerTag);
            return Task.FromResult(managerInitialized);
        }

        // Attach to the necessary events.
        this.hotkeysManager.OsdHotkeyPressed += this.HotkeysManager_OsdHotkeyPressed;
        this.r5StatusProvider.BaseStreamStatusChanged += this.R5StatusProvider_BaseStreamStatusChanged;
        this.r5StatusProvider.OverlayStatusChanged += this.R5StatusProvider_OverlayStatusChangedHandler;
        this.receiverConnectionGetters.ConnectionStateChanged += this.ReceiverConnectionGetters_ConnectionStateChangedHandler;
        this.rebootListenerProvider.Rebooting += this.RebootListenerProvider_RebootingHandler;

        // Enqueue the OSD settings initialization.
        _ = this.EnqueueItem(new OSDInitialize(), OSDPriority.Initialization);

        // Set the manager as initialized and fire-up event to initialize observers.
        this.FireFirstEventToInitializeObserver();
        // InitDone is set last, after the handlers are attached and the initialization entry is
        // queued. Public calls are rejected until then.
        this.InitDone = true;

        return Task.FromResult(managerInitialized);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> ShowOSDAsync()
    {
        // ShowOSDAsync and HideOSDAsync never force: the change is skipped when the state already
        // matches, and hiding is also skipped while canHideOsd is false.
        return this.ChangeOSDVisibilityAsync(true);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> HideOSDAsync()
    {
        return this.ChangeOSDVisibilityAsync(false);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> RequestShowOSDAsync()
    {
        return this.RequestOSDVisibilityAsync(true);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> RequestHideOSDAsync()
    {
        return this.RequestOSDVisibilityAsync(false);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> SetOverlayMessageBoxSettingsAsync(OverlayMessageBoxSettings overlayMessageBoxSettings)
    {
        return this.ChangeOverlayMessageBoxSettingsAsync(overlayMessageBoxSettings);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> ClearOverlayMessageBoxSettingsAsync()
    {
        // Clearing goes through the same path as setting, so Default is compared with the stored
        // settings like any other value.
        return this.ChangeOverlayMessageBoxSettingsAsync(OverlayMessageBoxSettings.Default);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> SetOverlayMessageAsync(OverlayMessage overlayMessage)
    {
        return this.ChangeOverlayMessageAsync(overlayMessage);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> ClearOverlayMessageAsync()
    {
        return this.ChangeOverlayMessageAsync(OverlayMessage.Default);
    }

    /// <inheritdoc/>
    protected override OSDManagerData InitBaseObject()
    {
        // The OSD starts as visible, so the queued initialization shows it on the hardware first.
        return new OSDManagerData
        {
            IsOSDVisible = true,
            OverlayMessageBoxSettings = OverlayMessageBoxSettings.Default,
            OverlayMessage = OverlayMessage.Default,
        };
    }

    /// <inheritdoc/>
    protected override void ProcessConsumption(
        ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
    {
        // Every entry type sets its task result. An unknown or null entry is only logged, so a
        // caller awaiting such an entry would never complete.
        switch (entry?.Value)
        {
            case OSDInitialize item:
                // Initialization forces the stored visibility (initially visible) onto the
                // hardware. It retries every second until this succeeds, for example until a video
                // signal large enough for the overlay is present.
                var initializationStatus = this.ProcessChangeOSDVisibility(this.BaseObject.IsOSDVisible, true);

                if (initializationStatus.IsFailure())
                {
                    this.Logger.LogWarning(
                        message: "{ManagerTag} Failed to initialize OSD visibility to {State}. Retrying later.",
                        this.ManagerTag,
                        this.BaseObject.IsOSDVisible);

                    // Delay, and then re-enqueue the initialization.
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    _ = this.EnqueueItem(item, OSDPriority.Initialization);
                    return;
                }

                // The task completes only after a successful attempt. Failed attempts re-enqueue
                // the same entry instead of completing it.
                item.TaskCompletionSource.SetResult(initializationStatus);
                return;
            case OSDRequestUpdateEntry item:
                item.TaskCompletionSource.SetResult(
                    this.ProcessRequestOSDVisibility(item.IsOSDRequested));
                return;
            case OSDVisibilityUpdateEntry item:
                item.TaskCompletionSource.SetResult(
                    this.ProcessChangeOSDVisibility(item.IsOSDVisibility, item.ForceApply));
                return;
            case OverlayMessageBoxUpdateEntry item:
                item.TaskCompletionSource.SetResult(
                    this.ProcessChangeOverlayMessageBoxSettings(item.OverlayMessageBoxSettings));
                return;
            case OverlayMessageUpdateEntry item:
                item.TaskCompletionSource.SetResult(
                    this.ProcessChangeOverlayMessage(item.OverlayMessage));
                return;
            case OverlayStatusUpdateEntry item:
                item.TaskCompletionSource.SetResult(
                    this.ProcessOverlayStatusUpdate(item.OverlayEnabled, item.Width, item.Height));
                return;
            default:
                this.Logger.LogError(
                    message: "{ManagerTag} Unable to process unexpected entry type {EntryType}.",
                    this.ManagerTag,
                    entry?.Value?.GetType().Name ?? "null");
                return;
        }
    }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.hotkeysManager.OsdHotkeyPressed -= this.HotkeysManager_OsdHotkeyPressed;
            this.r5StatusProvider.BaseStreamStatusChanged -= this.R5StatusProvider_BaseStreamStatusChanged;
            this.r5StatusProvider.OverlayStatusChanged -= this.R5StatusProvider_OverlayStatusChangedHandler;
            this.receiverConnectionGetters.ConnectionStateChanged -= this.ReceiverConnectionGetters_ConnectionStateChangedHandler;
            this.rebootListenerProvider.Rebooting -= this.RebootListenerProvider_RebootingHandler;
            // On dispose, the message box settings are reset and the OSD is force-hidden directly,
            // not through the queue, because the consumer may already be stopping.
            _ = this.ProcessChangeOverlayMessageBoxSettings(OverlayMessageBoxSettings.Default);
            _ = this.ProcessHideOSD(forceApply: true);
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Changes OSD visibility.
    /// </summary>
    /// <param name="isVisible">
    /// Should the OSD be visible?
    /// </param>
    /// <param name="forceApply">
    /// Whether the OSD visibility should be applied regardless if it has the same requested state.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private Task<OperationOutcome> ChangeOSDVisibilityAsync(bool isVisible, bool forceApply = false)
    {
        var checkState = this.CheckIfCorrectlyInitialized();
        if (checkState.IsFailure())
        {
            return Task.FromResult(checkState);
        }

        return this.EnqueueItem(new OSDVisibilityUpdateEntry
        {
            IsOSDVisibility = isVisible,
            ForceApply = forceApply,
        }, OSDPriority.OsdOperation);
    }

    /// <summary>
    /// Requests a change of OSD visibility.
    /// </summary>
    /// <param name="isVisible">
    /// Should the OSD be visible?
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private Task<OperationOutcome> RequestOSDVisibilityAsync(bool isVisible)
    {
        var checkState = this.CheckIfCorrectlyInitialized();
        if (checkState.IsFailure())
        {
            return Task.FromResult(checkState);
        }

        return this.EnqueueItem(new OSDRequestUpdateEntry
        {
            IsOSDRequested = isVisible,
        }, OSDPriority.OsdRequest);
    }

    /// <summary>
    /// Changes overlay message box settings.
    /// </summary>
    /// <param name="overlayMessageBoxSettings">
    /// The new overlay message box settings.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private Task<OperationOutcome> ChangeOverlayMessageBoxSettingsAsync(OverlayMessageBoxSettings overlayMessageBoxSettings)
    {
        var checkState = this.CheckIfCorrectlyInitialized();
        if (checkState.IsFailure())
        {
            return Task.FromResult(checkState);
        }

        return this.EnqueueItem(new OverlayMessageBoxUpdateEntry
        {
            OverlayMessageBoxSettings = overlayMessageBoxSettings,
        }, OSDPriority.OverlayMessageOperation);
    }

    /// <summary>
    /// Changes overlay message.
    /// </summary>
    /// <param name="overlayMessage">
    /// The new overlay message.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private Task<OperationOutcome> ChangeOverlayMessageAsync(OverlayMessage overlayMessage)
    {
        var checkState = this.CheckIfCorrectlyInitialized();
        if (checkState.IsFailure())
        {
            return Task.FromResult(checkState);
        }

        return this.EnqueueItem(new OverlayMessageUpdateEntry
        {
            OverlayMessage = overlayMessage,
        }, OSDPriority.OverlayMessageRequest);
    }

    /// <summary>
    /// Requests a change of OSD visibility.
    /// </summary>
    /// <param name="isVisible">
    /// The new OSD visibility state or <see langword="null"/> to set the last requested state.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessRequestOSDVisibility(bool? isVisible = null)
    {
        bool? isOSDRequestChanged = null;
        var retVal = OperationOutcome.Success_ObjectAlreadyInitialized;
        lock (this.SyncLock)
        {
            var isFromDefault = isVisible == null;
            if (isFromDefault)
            {
                isVisible = this.BaseObject.IsOSDVisible;
            }

            // A null request re-signals the current visibility even when nothing differs; an
            // explicit request only signals when it differs from the current visibility.
            if (isVisible != this.BaseObject.IsOSDVisible || isFromDefault)
            {
                this.Logger.LogTrace(
                    message: "{ManagerTag} Requested to set OSD visibility to {Message}.",
                    this.ManagerTag,
                    isVisible.Value ? "visible" : "hidden");
                isOSDRequestChanged = isVisible;
                retVal = OperationOutcome.Success;
            }
        }

        if (isOSDRequestChanged.HasValue)
        {
            this.SignalOsdRequestedChanged(isOSDRequestChanged.Value);
        }

        return retVal;
    }

    /// <summary>
    /// Changes OSD visibility.
    /// </summary>
    /// <param name="isVisible">
    /// The new OSD visibility state.
    /// </param>
    /// <param name="forceApply">
    /// Whether the OSD visibility should be applied regardless if it has the same requested state.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessChangeOSDVisibility(bool isVisible, bool forceApply = false)
    {
        OperationOutcome retVal;
        if (isVisible)
        {
            retVal = this.ProcessShowOSD(forceApply);
        }
        else
        {
            retVal = this.ProcessHideOSD(forceApply);

            // After a successful hide, the stored overlay message is republished: a null argument
            // re-signals the current message even when it is unchanged. The message box settings
            // recorded while the OSD was visible are then applied.
            if (retVal.IsSuccess())
            {
                retVal = this.ProcessChangeOverlayMessage();
                _ = this.ProcessChangeOverlayMessageBoxSettings();
            }
        }

        return retVal;
    }

    /// <summary>
    /// Shows the OSD.
    /// </summary>
    /// <param name="forceApply">
    /// Whether the OSD visibility should be applied regardless if it has the same requested state.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessShowOSD(bool forceApply = false)
    {
        bool? isOSDVisibilityChanged = null;
        var retVal = OperationOutcome.Success;
        lock (this.SyncLock)
        {
            // When already visible, showing is a no-op unless forced. Initialization forces it so
            // the hardware matches the stored state, which starts as visible.
            if (this.BaseObject.IsOSDVisible && !forceApply)
            {
                return OperationOutcome.Success_ObjectAlreadyInitialized;
            }

            // USB input is sent to the OSD first, then the overlay is shown. If showing fails,
            // input is sent back to the focus so the user is never left typing into a hidden
            // overlay. The rollback result is ignored, so the first failure is the one returned.
            retVal = this.RedirectUSBToOsd();
            if (retVal.IsSuccess())
            {
                retVal = this.ShowOverlay(OSDWidth, OSDHeight);
                if (retVal.IsFailure())
                {
                    _ = this.RedirectUSBToFocus();
                }
                else
                {
                    const bool isOSDVisible = true;
                    this.Logger.LogTrace(
                        message: "{ManagerTag} Changed OSD visibility to {Message}.",
                        this.ManagerTag,
                        isOSDVisible ? "visible" : "hidden");
                    // The state is only written after both the USB redirect and the overlay call
                    // succeed, so a failure leaves the recorded visibility unchanged.
                    this.BaseObject = this.BaseObject with
                    {
                        IsOSDVisible = isOSDVisible,
                    };
                    isOSDVisibilityChanged = isOSDVisible;
                    retVal = OperationOutcome.Success;
                }
            }
        }

        // Signals are raised outside the lock so handlers that call back into this manager cannot
        // deadlock on SyncLock.
        if (isOSDVisibilityChanged.HasValue)
        {
            this.SignalOsdVisibilityChanged(isOSDVisibilityChanged.Value);
        }

        return retVal;
    }

    /// <summary>
    /// Hides the OSD.
    /// </summary>
    /// <param name="forceApply">
    /// Whether the OSD visibility should be applied regardless if it has the same requested state.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessHideOSD(bool forceApply = false)
    {
        bool? isOSDVisibilityChanged = null;
        var retVal = OperationOutcome.Success;
        lock (this.SyncLock)
        {
            // Unless forced, hiding is skipped when the OSD is already hidden or when no stream is
            // negotiating or streaming (canHideOsd is false). In both cases the result is "already
            // initialized", not a failure, so callers do not retry.
            if (!forceApply && (!this.BaseObject.IsOSDVisible || !this.canHideOsd))
            {
                return OperationOutcome.Success_ObjectAlreadyInitialized;
            }

            // USB input is moved back to the focused window before the overlay is hidden. If
            // hiding fails, the redirect is undone so that input still reaches the visible OSD.
            retVal = this.RedirectUSBToFocus();
            if (retVal.IsSuccess())
            {
                retVal = this.HideOverlay();
                if (retVal.IsFailure())
                {
                    _ = this.RedirectUSBToOsd();
                }
                else
                {
                    const bool isOSDVisible = false;
                    this.Logger.LogTrace(
                        message: "{ManagerTag} Changed OSD visibility to {Message}.",
                        this.ManagerTag,
                        isOSDVisible ? "visible" : "hidden");
                    this.BaseObject = this.BaseObject with
                    {
                        IsOSDVisible = isOSDVisible,
                    };
                    isOSDVisibilityChanged = isOSDVisible;
                    retVal = OperationOutcome.Success;
                }
            }
        }

        if (isOSDVisibilityChanged.HasValue)
        {
            this.SignalOsdVisibilityChanged(isOSDVisibilityChanged.Value);
        }

        return retVal;
    }

    /// <summary>
    /// Changes overlay message box settings.
    /// </summary>
    /// <param name="overlayMessageBoxSettings">
    /// The new OSD message box settings or <see langword="null"/> to set the last settings.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessChangeOverlayMessageBoxSettings(OverlayMessageBoxSettings? overlayMessageBoxSettings = null)
    {
        OverlayMessageBoxSettings? overlayMessageBoxSettingsChanged = null;
        var retVal = OperationOutcome.Success_ObjectAlreadyInitialized;
        lock (this.SyncLock)
        {
            bool applyOverlay = false;
            var isOverlayMessageBoxSettingsChanged = false;
            var isFromDefault = overlayMessageBoxSettings == null;
            if (isFromDefault)
            {
                overlayMessageBoxSettings = this.BaseObject.OverlayMessageBoxSettings;
            }

            // OverlayMessageBoxSettings compares by value here. A null argument means "reapply the
            // stored settings".
            var isDifferent = overlayMessageBoxSettings != this.BaseObject.OverlayMessageBoxSettings;

            // While the OSD is visible, the overlay belongs to the OSD. New settings are only
            // recorded and are not pushed to the hardware. They are applied the next time this
            // runs while the OSD is hidden.
            if (this.BaseObject.IsOSDVisible)
            {
                isOverlayMessageBoxSettingsChanged = isDifferent;
            }
            else
            {
                // While the OSD is hidden, the message box drives the overlay. It is applied when
                // the settings differ, or when reapplying the stored settings.
                applyOverlay = isDifferent || isFromDefault;
            }

            if (applyOverlay)
            {
                // Message box overlays are shown at half opacity and at their own size, not at the
                // fixed OSD size.
                retVal = overlayMessageBoxSettings.Value.Enable ?
                    this.ShowOverlay(overlayMessageBoxSettings.Value.Width, overlayMessageBoxSettings.Value.Height, true) :
                    this.HideOverlay();

                // A reapply of stored settings never counts as a change, so it does not re-signal.
                // New settings are only recorded if the hardware call succeeded.
                isOverlayMessageBoxSettingsChanged = !isFromDefault && retVal.IsSuccess();
            }

            if (isOverlayMessageBoxSettingsChanged)
            {
                this.Logger.LogTrace(
                    message: "{ManagerTag} Changed OSD message box settings to {Message}.",
                    this.ManagerTag,
                    overlayMessageBoxSettings.Value);

                this.BaseObject = this.BaseObject with
                {
                    OverlayMessageBoxSettings = overlayMessageBoxSettings.Value,
                };
                overlayMessageBoxSettingsChanged = overlayMessageBoxSettings;
                retVal = OperationOutcome.Success;
            }
        }

        if (overlayMessageBoxSettingsChanged.HasValue)
        {
            this.SignalOverlayMessageBoxSettingsChanged(overlayMessageBoxSettingsChanged.Value);
        }

        return retVal;
    }

    /// <summary>
    /// Changes overlay message.
    /// </summary>
    /// <param name="overlayMessage">
    /// The new OSD message or <see langword="null"/> to set the last message.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessChangeOverlayMessage(OverlayMessage? overlayMessage = null)
    {
        OverlayMessage? overlayMessageChanged = null;
        var retVal = OperationOutcome.Success_ObjectAlreadyInitialized;
        lock (this.SyncLock)
        {
            bool isOverlayMessageChanged;
            var isFromDefault = overlayMessage == null;
            if (isFromDefault)
            {
                overlayMessage = this.BaseObject.OverlayMessage;
            }

            if (overlayMessage != this.BaseObject.OverlayMessage)
            {
                isOverlayMessageChanged = true;
            }
            else
            {
                // An explicit message equal to the stored one returns early without signalling.
                // Only a null argument (reapply) re-signals an unchanged message.
                if (!isFromDefault)
                {
                    return OperationOutcome.Success_ObjectAlreadyInitialized;
                }

                isOverlayMessageChanged = false;
            }

            if (isOverlayMessageChanged || isFromDefault)
            {
                this.Logger.LogTrace(
                    message: "{ManagerTag} Set overlay message to {Message}.",
                    this.ManagerTag,
                    overlayMessage);

                this.BaseObject = this.BaseObject with
                {
                    OverlayMessage = overlayMessage.Value,
                };
                overlayMessageChanged = overlayMessage;
                retVal = OperationOutcome.Success;
            }
        }

        if (overlayMessageChanged.HasValue)
        {
            this.SignalOverlayMessageChanged(overlayMessageChanged.Value);
        }

        return retVal;
    }

    /// <summary>
    /// Processes any CiP overlay status changes.
    /// </summary>
    /// <param name="overlayEnabled">
    /// Whether the overlay is enabled.
    /// </param>
    /// <param name="width">
    /// The width of the overlay.
    /// </param>
    /// <param name="height">
    /// The height of the overlay.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ProcessOverlayStatusUpdate(bool overlayEnabled, uint width, uint height)
    {
        lock (this.SyncLock)
        {
            // This reconciles the hardware overlay with the recorded visibility. When the device
            // reports a different state, the recorded state wins and is pushed back, using the
            // reported size when showing.
            if (overlayEnabled != this.BaseObject.IsOSDVisible)
            {
                // The width and height here come from the device status, not from the fixed OSD
                // size.
                return this.BaseObject.IsOSDVisible ?
                    this.ShowOverlay(width, height) :
                    this.HideOverlay();
            }

            return OperationOutcome.Success_ObjectAlreadyInitialized;
        }
    }

    /// <summary>
    /// Redirects the USB devices being streamed to the OSD.
    /// </summary>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome RedirectUSBToOsd()
    {
        var retVal = this.usbReceiverProvider.RedirectToOsd();

        if (retVal.IsSuccess())
        {
            this.Logger.LogTrace(
                message: "{ManagerTag} Redirected USB devices following OSD to OSD.",
                this.ManagerTag);
        }
        else
        {
            this.Logger.LogError(
                message: "{ManagerTag} Failed to redirect USB devices following OSD to OSD.",
                this.ManagerTag);
        }

        return retVal;
    }

    /// <summary>
    /// Redirects the USB devices being streamed to the focused window.
    /// </summary>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome RedirectUSBToFocus()
    {
        var retVal = this.usbReceiverProvider.RedirectToFocus();

        if (retVal.IsSuccess())
        {
            this.Logger.LogTrace(
                message: "{ManagerTag} Redirected USB devices following OSD to current focus.",
                this.ManagerTag);
        }
        else
        {
            this.Logger.LogError(
                message: "{ManagerTag} Failed to redirect USB devices following OSD to current focus.",
                this.ManagerTag);
        }

        return retVal;
    }

    /// <summary>
    /// Shows the overlay.
    /// </summary>
    /// <param name="overlayWidth">
    /// Width of the overlay.
    /// </param>
    /// <param name="overlayHeight">
    /// Height of the overlay.
    /// </param>
    /// <param name="halfOpacity">
    /// Whether the overlay has opacity of one half.
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome ShowOverlay(uint overlayWidth, uint overlayHeight, bool halfOpacity = false)
    {
        // Width and height fall back to 0 when no video signal info is known, so with no signal
        // the size check below always fails and no overlay is shown.
        var displayHeight = (uint)(this.r5StatusProvider.CurrentVideoSignalInfo?.VideoMode.Height ?? 0);
        var displayWidth = (uint)(this.r5StatusProvider.CurrentVideoSignalInfo?.VideoMode.Width ?? 0);

        // The size check must come before the centring arithmetic: the values are unsigned, and a
        // display smaller than the overlay would wrap around to a huge offset instead of going
        // negative.
        if (displayWidth < overlayWidth || displayHeight < overlayHeight)
        {
            this.Logger.LogError(
                message: "{ManagerTag} Current display size ({Width}x{Height}) is too small to display overlay. Display must be at least {OverlayWidth}x{OverlayHeight}.",
                this.ManagerTag,
                displayWidth,
                displayHeight,
                overlayWidth,
                overlayHeight);
            return OperationOutcome.OSD_FailedToShowOverlay;
        }

        // The overlay is centred on the display. For example, the 1280x720 OSD on a 1920x1080
        // display gives top = (1080 - 720) / 2 = 180 and left = (1920 - 1280) / 2 = 320.
        var top = (displayHeight - overlayHeight) / 2;
        var left = (displayWidth - overlayWidth) / 2;
        var retVal = this.convertIP.ShowOverlay(overlayWidth, overlayHeight, top, left, halfOpacity) ?
            OperationOutcome.Success :
            OperationOutcome.OSD_FailedToShowOverlay;

        if (retVal.IsSuccess())
        {
            this.Logger.LogTrace(
                message: "{ManagerTag} Showing overlay of size {OverlayWidth}x{OverlayHeight} at position {Left}x{Top} of display of size {Width}x{Height}.",
                this.ManagerTag,
                overlayWidth,
                overlayHeight,
                left,
                top,
                displayWidth,
                displayHeight);
        }
        else
        {
            this.Logger.LogError(
                message: "{ManagerTag} Failed to show overlay of size {OverlayWidth}x{OverlayHeight} at position {Left}x{Top} of display of size {Width}x{Height}.",
                this.ManagerTag,
                overlayWidth,
                overlayHeight,
                left,
                top,
                displayWidth,
                displayHeight);
        }

        return retVal;
    }

    /// <summary>
    /// Hides the overlay.
    /// </summary>
    /// <returns>
    /// Status.
    /// </returns>
    private OperationOutcome HideOverlay()
    {
        // A failed hide reports the same outcome code as a failed show, so callers cannot tell the
        // two apart from the result alone.
        var retVal = this.convertIP.HideOverlay() ?
            OperationOutcome.Success :
            OperationOutcome.OSD_FailedToShowOverlay;

        if (retVal.IsSuccess())
        {
            this.Logger.LogTrace(
                message: "{ManagerTag} Hiding overlay.",
                this.ManagerTag);
        }
        else
        {
            this.Logger.LogError(
                message: "{ManagerTag} Failed to hide overlay.",
                this.ManagerTag);
        }

        return retVal;
    }

    /// <summary>
    /// Called when OSD hotkey is pressed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void HotkeysManager_OsdHotkeyPressed(object? sender, OsdHotkeyPressedEventArgs e)
    {
        // A hotkey press both records a show request and actually shows the OSD; these are two
        // separate queue entries.
        _ = this.RequestShowOSDAsync();
        _ = this.ShowOSDAsync();
    }

    /// <summary>
    /// Handles <see cref="IReceiverConnectionGetters.ConnectionStateChanged"/> event.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void ReceiverConnectionGetters_ConnectionStateChangedHandler(object? sender, ConnectionStateChangedEventArgs e)
    {
        // Connection changes not started by the user leave the OSD untouched.
        if (!e.UserInitiated)
        {
            return;
        }

        switch (e.State)
        {
            // The request entry is queued before the visibility change. Requests, changes and
            // message box updates go in at different priorities, so the queue decides the final
            // order.
            case ConnectionState.Disconnected:
                _ = this.RequestShowOSDAsync();
                _ = this.ShowOSDAsync();
                return;
            case ConnectionState.Connecting:
                _ = this.RequestHideOSDAsync();
                _ = this.HideOSDAsync();
                return;
            case ConnectionState.Disconnecting:
                _ = this.ClearOverlayMessageBoxSettingsAsync();
                return;
            case ConnectionState.Connected:
                _ = this.ClearOverlayMessageBoxSettingsAsync();
                _ = this.RequestHideOSDAsync();
                _ = this.HideOSDAsync();
                return;
            case ConnectionState.ConnectionError:
                _ = this.RequestShowOSDAsync();
                _ = this.ShowOSDAsync();
                _ = this.ClearOverlayMessageBoxSettingsAsync();
                return;
        }
    }

    /// <summary>
    /// Handles <see cref="IRebootListenerProviderGetter.Rebooting"/> event.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void RebootListenerProvider_RebootingHandler(object? sender, EventArgs e)
    {
        _ = this.ClearOverlayMessageBoxSettingsAsync();
        // On reboot, hiding is forced, so it ignores both the current visibility and canHideOsd.
        _ = this.ChangeOSDVisibilityAsync(false, true);
    }

    /// <summary>
    /// Called when R5 stream statuses change.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void R5StatusProvider_BaseStreamStatusChanged(object? sender, R5StatusChangedEventArgs<ConvertIP.Types.StreamStatusBase> e)
    {
        // The lock guards the cached stream statuses and canHideOsd. The synthetic connection
        // events raised below only enqueue work, so they do not re-enter the lock.
        lock (this.SyncLock)
        {
            switch (e.Status)
            {
                // Video and audio are told apart by StreamType. Other audio/video kinds are
                // ignored. Any other non-null status is treated as USB.
                case AVStreamStatusBase when e.Status.StreamType == StreamType.Video:
                    this.videoStreamStatus = this.mapper.Map<VideoStreamStatus>(e.Status as ConvertIP.Types.VideoStreamStatus);
                    break;
                case AVStreamStatusBase when e.Status.StreamType == StreamType.Audio:
                    this.audioStreamStatus = this.mapper.Map<AudioStreamStatus>(e.Status as ConvertIP.Types.AudioStreamStatus);
                    break;
                case AVStreamStatusBase:
                    break;
                case not null:
                    this.usbStreamStatus = this.mapper.Map<UsbStreamStatus>(e.Status as ConvertIP.Types.UsbStreamStatus);
                    break;
            }

            // A stream type that had no event yet has no cached status and is left out.
            List<StreamStatusBase> streamStatuses = new List<StreamStatusBase>
            {
                this.videoStreamStatus,
                this.audioStreamStatus,
                this.usbStreamStatus,
            }.Where(i => i != null).ToList();

            // Any stream that is negotiating or streaming allows hiding. The OSD returns only once
            // every stream is idle or has no peripheral. Mixed states change nothing.
            if (streamStatuses.Any(i =>
                    i.StreamConnectionStatus == StreamConnectionStatus.Connected ||
                    i.StreamConnectionStatus == StreamConnectionStatus.Streaming))
            {
                this.canHideOsd = true;

                // OSD might be shown after stream configuration, but the connection state might update before that occurs in mixed (both transmitter and receiver) usecases causing the OSD
                // to be shown again. Therefore, we need to call the OSD hide manager after a connection has been established.
                this.ReceiverConnectionGetters_ConnectionStateChangedHandler(
                    this,
                    new ConnectionStateChangedEventArgs
                    {
                        State = ConnectionState.Connected,
                        UserInitiated = true,
                    });
            }
            else if (streamStatuses.All(i =>
                    i.StreamConnectionStatus == StreamConnectionStatus.NotConnected ||
                    i.StreamConnectionStatus == StreamConnectionStatus.Unused))
            {
                // canHideOsd is cleared before the synthetic Disconnected event, so a pending hide
                // will not take effect, while showing is still allowed.
                this.canHideOsd = false;
                this.ReceiverConnectionGetters_ConnectionStateChangedHandler(
                    this,
                    new ConnectionStateChangedEventArgs
                    {
                        State = ConnectionState.Disconnected,
                        UserInitiated = true,
                    });
            }
        }
    }

    /// <summary>
    /// Called when overlay status changes.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The event arguments.
    /// </param>
    private void R5StatusProvider_OverlayStatusChangedHandler(object? sender, R5StatusChangedEventArgs<CipOverlayStatus> e)
    {
        // Overlay status reports are queued, not applied inline, so they are serialized with other
        // OSD operations.
        _ = this.EnqueueItem(new OverlayStatusUpdateEntry
        {
            OverlayEnabled = e.Status.Enable,
            Width = e.Status.Width,
            Height = e.Status.Height,
        }, OSDPriority.OverlayStatusUpdate);
    }

    /// <summary>
    /// Checks if the manager was correctly initialized.
    /// </summary>
    /// <param name="bypassInit">
    /// A value indicating whether the check for initialization should be by passed.
    /// </param>
    /// <param name="bypassLogging">
    /// A value indicating whether the logging should be bypassed.
    /// </param>
    /// <returns>
    /// Manager initialized status.
    /// </returns>
    private OperationOutcome CheckIfCorrectlyInitialized(
        bool bypassInit = false,
        bool bypassLogging = false)
    {
        // bypassLogging only matters when the check fails; bypassInit skips the check altogether.
        if (!this.InitDone && !bypassInit)
        {
            if (!bypassLogging)
            {
                this.Logger.LogError(
                    message: "{ManagerTag} OSD manager was not initialized.",
                    this.ManagerTag);
            }

            return OperationOutcome.ManagerNotInitialized;
        }

        return OperationOutcome.Success;
    }

    /// <summary>
    /// Emits signal on whether OSD is visible.
    /// </summary>
    /// <param name="isOsdVisible">
    /// Whether OSD is visible.
    /// </param>
    private void SignalOsdVisibilityChanged(bool isOsdVisible)
    {
        // Each change is published twice: under an internal data key and through the public event,
        // in that order.
        this.SignalInternalDataChanged(
            this,
            DataOperation.Set,
            ("internal.settings.osd.visible", new OSDVisibility
            {
                IsVisible = isOsdVisible,
            }));

        // The public event is raised on whichever thread processed the change, usually the queue
        // consumer.
        this.OsdVisibilityChanged?.Invoke(this, new EventArgs<bool>(isOsdVisible));
    }

    /// <summary>
    /// Emits signal on whether OSD visibility was requested.
    /// </summary>
    /// <param name="isOsdRequested">
    /// Whether OSD visibility was requested.
    /// </param>
    private void SignalOsdRequestedChanged(bool isOsdRequested)
    {
        // Requests are only published as internal data. No public event is raised for them.
        this.SignalInternalDataChanged(
            this,
            DataOperation.Set,
            ("internal.settings.osd.request", new OSDVisibilityRequest
            {
                IsVisible = isOsdRequested,
            }));
    }

    /// <summary>
    /// Emits signal on whether OSD message box settings have changed.
    /// </summary>
    /// <param name="overlayMessageBoxSettings">
    /// New OSD message box settings.
    /// </param>
    private void SignalOverlayMessageBoxSettingsChanged(OverlayMessageBoxSettings overlayMessageBoxSettings)
    {
        this.SignalInternalDataChanged(
            this,
            DataOperation.Set,
            ("internal.settings.overlay", overlayMessageBoxSettings));

        // The published settings are the ones recorded, even while the OSD is visible and the
        // hardware overlay was not changed.
        this.OverlayMessageBoxSettingsChanged?.Invoke(this, new EventArgs<OverlayMessageBoxSettings>(overlayMessageBoxSettings));
    }

    /// <summary>
    /// Emits signal on whether OSD message has changed.
    /// </summary>
    /// <param name="overlayMessage">
    /// New OSD message.
    /// </param>
    private void SignalOverlayMessageChanged(OverlayMessage overlayMessage)
    {
        this.SignalInternalDataChanged(
            this,
            DataOperation.Set,
            ("internal.settings.overlay.message", overlayMessage));

        this.OverlayMessageChanged?.Invoke(this, new EventArgs<OverlayMessage>(overlayMessage));
    }

    /// <summary>
    /// Represents OSD initialization entry that should be handled by the produce/consume method.
    /// </summary>
    private sealed class OSDInitialize : ManagerEntry<OperationOutcome>
    {
    }

    /// <summary>
    /// Represents OSD request update entry that should be handled by the produce/consume method.
    /// </summary>
    private sealed class OSDRequestUpdateEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets a value indicating whether the OSD should be shown or hidden.
        /// </summary>
        public required bool IsOSDRequested { get; init; }
    }

    /// <summary>
    /// Represents OSD visibility update entry that should be handled by the produce/consume method.
    /// </summary>
    private sealed class OSDVisibilityUpdateEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets a value indicating whether the OSD should be shown or hidden.
        /// </summary>
        public required bool IsOSDVisibility { get; init; }

        /// <summary>
        /// Gets a value indicating whether the OSD visibility should be applied regardless if it has the same requested state.
        /// </summary>
        public bool ForceApply { get; init; }
    }

    /// <summary>
    /// Represents OSD message box settings update entry that should be handled by the produce/consume method.
    /// </summary>
    private sealed class OverlayMessageBoxUpdateEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets a the OSD message box settings.
        /// </summary>
        public required OverlayMessageBoxSettings OverlayMessageBoxSettings { get; init; }
    }

    /// <summary>
    /// Represents OSD message update entry that should be handled by the produce/consume method.
    /// </summary>
    private sealed class OverlayMessageUpdateEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets a the OSD message.
        /// </summary>
        public required OverlayMessage OverlayMessage { get; init; }
    }

    /// <summary>
    /// Represents CiP overlay status update entry that should be handled by the produce/consume method.
    /// </summary>
    private sealed class OverlayStatusUpdateEntry : ManagerEntry<OperationOutcome>
    {
        /// <summary>
        /// Gets a value indicating whether overlay is enabled.
        /// </summary>
        public required bool OverlayEnabled { get; init; }

        /// <summary>
        /// Gets a value indicating the width of the overlay.
        /// </summary>
        public required uint Width { get; init; }

        /// <summary>
        /// Gets a value indicating the height of the overlay.
        /// </summary>
        public required uint Height { get; init; }
    }
}
