/*
 * Stores the chosen keyboard layout in a JSON file store and applies it through the keyboard
 * provider. Initialization loads the stored data and subscribes to USB changes. It then applies
 * the stored layout, or the default when none is stored, and fires the first event.
 * SetKeyboardLayout queues a user change. Adding or resetting a keyboard or composite USB device
 * queues a re-apply that carries no layout. Each queued change is matched against the available
 * layouts, applied, saved together with the in-memory data, and published.
 */
namespace AppService.Locale;

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppService.Managers;
using AppService.USB;
using AutoMapper;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Locale;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;
using SignalR.Events;

public class LocaleManager : ManagerBase<LocaleData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ILocaleManager
{
    /// <summary>
    /// Auto-mapper instance.
    /// </summary>
    private readonly IMapper mapper;

    /// <summary>
    /// Provides keyboard operation services.
    /// </summary>
    private readonly IKeyboardLayoutProvider keyboardProvider;

    /// <summary>
    /// File storage.
    /// </summary>
    private readonly IFileStore<LocaleData> fileStore;

    /// <summary>
    /// USB provider object.
    /// </summary>
    private readonly IUsbReceiverProvider usbReceiverProvider;

    /// <summary>
    /// List of available layouts.
    /// </summary>
    private readonly List<KeyboardLayout> availableLayouts;

    /// <summary>
    /// The queue entry for setting the keyboard layout.
    /// </summary>
    private class ChangeKeyboardLayoutEntry : ManagerEntry<InternalTypes.Device.OperationOutcome>
    {
        /// <summary>
        /// Gets or inits the new layout.
        /// </summary>
        public KeyboardLayout Layout { get; init; }

        /// <summary>
        /// Gets or inits whether the layout should be applied even if the current layout is the same.
        /// </summary>
        public bool Reapply { get; init; }
    }

    public LocaleManager(
        ILoggerFactory loggerFactory,
        IMapper mapper,
        IFileStoreFactory fileStoreFactory,
        IKeyboardLayoutProvider keyboardProvider,
        IUsbReceiverProvider usbReceiverProvider)
        : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.mapper = mapper;
        this.keyboardProvider = keyboardProvider;
        this.usbReceiverProvider = usbReceiverProvider;
        this.fileStore = fileStoreFactory.Create<LocaleData>("locale-settings.json", System.TimeSpan.FromMilliseconds(1500));
        // Built once from the provider and mapped to this layer's type; every requested layout
        // must match an entry in this list.
        this.availableLayouts = keyboardProvider.AvailableLayouts.Select(mapper.Map<KeyboardLayout>).ToList();
    }

    /// <inheritdoc/>
    public List<KeyboardLayout> AvailableLayouts => this.availableLayouts;

    /// <inheritdoc/>
    public KeyboardLayout CurrentKeyboardLayout => this.BaseObject.KeyboardLayout ?? KeyboardLayout.DefaultLayout;

    /// <inheritdoc />
    protected override string ManagerTag => "[Settings/Locale]";

    /// <inheritdoc/>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        OperationOutcome ret = OperationOutcome.AlreadyDone;

        if (!this.InitDone)
        {
            // Replaces the empty object from InitBaseObject with the persisted data.
            this.BaseObject = this.fileStore.Value;

            // Subscribed before the layout is applied, so a USB event during initialization can
            // already queue a re-apply.
            this.usbReceiverProvider.UsbDeviceChanged += this.UsbReceiverProvider_UsbDeviceChangedHandler;

            // Initialization reports whatever InitKeyboardLayout returns, including Failure;
            // InitDone is still set, so a second call does not retry.
            ret = this.InitKeyboardLayout();

            // Fire an event for the observers to receive the first data dump.
            this.FireFirstEventToInitializeObserver();

            this.InitDone = true;
        }

        return Task.FromResult(ret);
    }

    /// <inheritdoc/>
    public Task<OperationOutcome> SetKeyboardLayout(KeyboardLayout keyboardLayout)
    {
        // Reapply stays false, so requesting the stored layout again returns AlreadyDone.
        return this.EnqueueItem(
            new ChangeKeyboardLayoutEntry { Layout = keyboardLayout },
            DeviceEventsPriority.DeviceChange);
    }

    /// <inheritdoc />
    protected override LocaleData InitBaseObject() => LocaleData.Empty;

    /// <inheritdoc />
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<InternalTypes.Device.OperationOutcome>> entry)
    {
        if (entry?.Value is ChangeKeyboardLayoutEntry layoutEntry)
        {
            this.Logger.LogInformation("{ManagerTag} Change keyboard event.", this.ManagerTag);

            var outcome = this.ProcessKeyboardLayoutChanged(layoutEntry.Layout, layoutEntry.Reapply);

            // Unblock the awaiting thread
            layoutEntry.TaskCompletionSource.SetResult(outcome);
        }
        else
        {
            this.Logger.LogError("{ManagerTag} Unknown action request {QueueEntryType} - no processing done !", this.ManagerTag, entry?.Value?.GetType().Name ?? "null");
        }
    }

    private InternalTypes.Device.OperationOutcome ProcessKeyboardLayoutChanged(KeyboardLayout layout, bool reapply)
    {
        // A queued USB re-apply carries no layout, so the stored layout is used instead.
        var layoutToApply = layout ?? this.BaseObject.KeyboardLayout;
        // Name and IsVariant must match, and ParentLayoutCode is compared only when the request
        // has one; for example, a variant request with an empty parent code takes the first
        // available variant with that name.
        var availableLayout = this.availableLayouts.FirstOrDefault(x =>
            x.Name == layoutToApply?.Name && x.IsVariant == layoutToApply.IsVariant && (string.IsNullOrEmpty(layoutToApply.ParentLayoutCode) || x.ParentLayoutCode == layoutToApply.ParentLayoutCode));

        if (availableLayout == null)
        {
            // The parent code and an underscore prefix the name only for variants.
            this.Logger.LogWarning("Keyboard layout {ParentName}{LayoutName} does not exist.", (layoutToApply?.IsVariant == true ? layoutToApply.ParentLayoutCode + "_" : string.Empty), layoutToApply?.Name);
            return InternalTypes.Device.OperationOutcome.Failure;
        }

        // Re-applies skip this check so a newly plugged keyboard still gets configured.
        if (!reapply && this.BaseObject.KeyboardLayout == availableLayout)
        {
            this.Logger.LogInformation("Keyboard already set to {ParentName}{LayoutName}.", availableLayout.IsVariant ? availableLayout.ParentLayoutCode + "_" : string.Empty, availableLayout.Name);
            return InternalTypes.Device.OperationOutcome.AlreadyDone;
        }

        // The second argument is !reapply: true for user requests, and false for USB re-applies
        // and at initialization.
        if (!this.keyboardProvider.TrySetKeyboardLayout(this.mapper.Map<LinuxExt.KeyboardLayout>(availableLayout), !reapply))
        {
            this.Logger.LogError("Failed to set keyboard to {ParentName}{LayoutName}.", availableLayout.IsVariant ? availableLayout.ParentLayoutCode + "_" : string.Empty, availableLayout.Name);
            return InternalTypes.Device.OperationOutcome.Failure;
        }

        // Its result is ignored, so a failure here does not change the outcome.
        this.keyboardProvider.TryOverwriteXSessionKeyboardMapping();

        // The in-memory data and the file store receive the same updated record, so both hold the
        // matched layout rather than the request.
        this.fileStore.Value = this.BaseObject = this.BaseObject with { KeyboardLayout = availableLayout };

        // Published even for re-applies; the payload is the layout itself, not a key tuple.
        this.SignalInternalDataChanged(this, DataOperation.Modify, availableLayout, null);

        return InternalTypes.Device.OperationOutcome.Success;
    }

    private InternalTypes.Device.OperationOutcome InitKeyboardLayout()
    {
        // A missing stored layout is replaced with the default and saved before it is applied.
        if (this.BaseObject.KeyboardLayout == null)
        {
            this.fileStore.Value = this.BaseObject = this.BaseObject with { KeyboardLayout = KeyboardLayout.DefaultLayout };
        }

        var layoutToApply = this.BaseObject.KeyboardLayout;

        // Passes false, the same value USB re-applies use, and no equality check is made here.
        if (!this.keyboardProvider.TrySetKeyboardLayout(this.mapper.Map<LinuxExt.KeyboardLayout>(layoutToApply), false))
        {
            this.Logger.LogError("Failed to set keyboard to {ParentName}{LayoutName}.", layoutToApply.IsVariant ? layoutToApply.ParentLayoutCode + "_" : string.Empty, layoutToApply.Name);
            return InternalTypes.Device.OperationOutcome.Failure;
        }

        this.keyboardProvider.TryOverwriteXSessionKeyboardMapping();

        this.SignalInternalDataChanged(this, DataOperation.Modify, layoutToApply, null);

        return InternalTypes.Device.OperationOutcome.Success;
    }

    private void UsbReceiverProvider_UsbDeviceChangedHandler(object sender, UsbDeviceChangedEventArgs e)
    {
        // Only Added or Reset events qualify, for devices with the Keyboard or Composite class
        // flag; a null device status fails both checks.
        if ((e.EventType == UsbDeviceChangedEventType.Added || e.EventType == UsbDeviceChangedEventType.Reset) && (e.UsbDeviceStatus?.Info.Class.HasFlag(UsbClassId.Keyboard) == true || e.UsbDeviceStatus?.Info.Class.HasFlag(UsbClassId.Composite) == true))
        {
            // Not awaited; the re-apply runs later on the queue.
            this.EnqueueItem(new ChangeKeyboardLayoutEntry { Reapply = true }, DeviceEventsPriority.DeviceChange);
        }
    }
}
