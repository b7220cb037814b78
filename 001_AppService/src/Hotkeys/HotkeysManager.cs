/*
 * Keeps a receiver device's hotkey setup, made of one OSD key combination plus a map from key
 * combinations to source ids. It saves this setup to a JSON file store and pushes every
 * combination to the USB receiver. Public setters check that the manager is initialized, then
 * enqueue a typed entry and await its outcome. ProcessConsumption sends each entry to a Process
 * method, which builds a new settings record, validates it and applies it through
 * ApplyHotkeysSettings, then saves it and signals the change. Key presses from the USB provider
 * are matched back to the OSD or a source id, pass through the same queue and are raised as
 * events. InitializeManagerAsync must succeed before anything else does real work, and it only
 * succeeds in Receiver mode.
 */
using System.Collections.ObjectModel;
using AppService.DeviceData;
using AppService.Hotkeys.Types;
using AppService.Managers;
using AppService.SourcesSettings;
using AppService.USB;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Hotkeys;

using HotkeysDataType = HotkeysData;

/// <summary>
/// The base class supplies the queue, SyncLock, BaseObject and change signalling used below.
/// Settings changes, OSD presses and source presses are enqueued with three separate HotkeyPriority
/// values.
/// </summary>
internal class HotkeysManager : ManagerBase<HotkeysDataType, HotkeyPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, IHotkeysManager
{
    /// <summary>
    /// Shared fallback returned by the readers before initialization and by InitBaseObject. Its
    /// empty map is wrapped in a ReadOnlyDictionary, so nothing can add entries through this
    /// instance.
    /// </summary>
    private static readonly HotkeysDataType DefaultHotkeysData = new()
    {
        OsdHotkeysCombination = HotkeysData.DefaultOsdHotkeysCombination,
        SourceIdByHotkeys = new ReadOnlyDictionary<KeyCombination, string>(new Dictionary<KeyCombination, string>())
    };

    /// <summary>
    /// Holds the saved form of the settings. Its Value is read once during initialization and
    /// reassigned after each change the device accepts.
    /// </summary>
    private readonly IFileStore<SavedHotkeysData> persistedSettings;

    private readonly IDeviceStatusGetters deviceInfos;
    private readonly IUsbReceiverProvider usbReceiverProvider;
    private readonly ISourceSettingsManagerGetters sourceSettingsManager;

    /// <summary>
    /// Becomes true only when every initialization step succeeds. CheckIfCorrectlyInitialized reads
    /// it on each public call.
    /// </summary>
    private bool isInitialized;

    public HotkeysManager(
        ILoggerFactory loggerFactory,
        IFileStoreFactory filestoreFactory,
        IDeviceStatusGetters deviceInfos,
        IUsbReceiverProvider usbReceiverProvider,
        ISourceSettingsManagerGetters sourceSettingsManager)
        : base(new HotkeysManagerQueue(loggerFactory), loggerFactory)
    {
        persistedSettings = filestoreFactory.Create<SavedHotkeysData>("hotkeys-settings.json", TimeSpan.FromMilliseconds(1500));

        this.deviceInfos = deviceInfos;
        this.usbReceiverProvider = usbReceiverProvider;
        this.sourceSettingsManager = sourceSettingsManager;
    }

    public event EventHandler<OsdHotkeyPressedEventArgs> OsdHotkeyPressed;

    public event EventHandler<SourceHotkeyPressedEventArgs> SourceHotkeyPressed;

    public KeyCombination DefaultOsdHotkey
    {
        get => HotkeysData.DefaultOsdHotkeysCombination;
    }

    public KeyCombination OsdHotkey
    {
        get
        {
            // Before initialization this logs an error and returns the built-in default
            // combination instead of reading BaseObject.
            if (!CheckIfCorrectlyInitialized().IsSuccess())
            {
                return DefaultHotkeysData.OsdHotkeysCombination;
            }

            lock (SyncLock)
            {
                return BaseObject.OsdHotkeysCombination;
            }
        }
    }

    public IReadOnlyDictionary<KeyCombination, string> AllSourceIdHotkeys
    {
        get
        {
            if (!CheckIfCorrectlyInitialized().IsSuccess())
            {
                return DefaultHotkeysData.SourceIdByHotkeys;
            }

            lock (SyncLock)
            {
                // Hands out the current read-only map itself. Changes replace BaseObject with a
                // new record and a new map, so a caller's reference keeps showing the old
                // contents.
                return BaseObject.SourceIdByHotkeys;
            }
        }
    }

    protected override string ManagerTag { get => "[Settings/HotkeysManager]"; }

    /// <summary>
    /// All work here is synchronous, and the Task only fits the base contract. After a success,
    /// later calls are bypassed. After a failure, isInitialized stays false, so the call can be
    /// retried.
    /// </summary>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        if (isInitialized)
        {
            return Task.FromResult(OperationOutcome.Operation_Bypassed_Already_Executed);
        }

        // In any other mode, nothing is subscribed and the manager stays uninitialized, so every
        // setter keeps failing with Operation_Failure_Invalid_State.
        if (deviceInfos.OperationalModeStatus != OperationalMode.Receiver)
        {
            Logger.LogInformation(
                "{ManagerTag} Device is not configured as a receiver. Cannot initialize hotkeys manager.", ManagerTag);

            return Task.FromResult(OperationOutcome.Operation_Failure_Invalid_Device_State);
        }

        var outcome = OperationOutcome.Operation_Success;
        var loadedSavedSettings = persistedSettings.Value;

        // Saved data is converted when present; otherwise the defaults are used. The defaults are
        // not written to the store here, so the first write comes with the first successful
        // change.
        lock (SyncLock)
        {
            if (loadedSavedSettings.IsInitialized())
            {
                BaseObject = HotkeysDataConverters.SavedToInternal(loadedSavedSettings);
            }
            else
            {
                Logger.LogInformation(
                    "{ManagerTag} No saved settings are present or loading of existing settings failed. Using default settings.",
                    ManagerTag);

                BaseObject = InitBaseObject();
                loadedSavedSettings = HotkeysDataConverters.InternalToSaved(BaseObject);
            }
        }


        // Both handlers are attached before Init and SetHotkeys. Each failure path below detaches
        // them again so that a retry does not attach them twice.
        usbReceiverProvider.HotkeyPressed += HotkeyPressedEventHandler;

        sourceSettingsManager.SourceSettingsChanged += SourceSettingsEventHandler;

        outcome = usbReceiverProvider.Init();

        if (outcome.IsFailure())
        {
            Logger.LogError("{ManagerTag} Failed to initialize the USB receiver provider.", ManagerTag);
            usbReceiverProvider.HotkeyPressed -= HotkeyPressedEventHandler;
            sourceSettingsManager.SourceSettingsChanged -= SourceSettingsEventHandler;

            return Task.FromResult(outcome);
        }

        // Sends the OSD combination and every source combination. Unlike ApplyHotkeysSettings,
        // this step does not check loaded data for duplicates.
        outcome = usbReceiverProvider.SetHotkeys(GetAllHotkeys(BaseObject));
        if (outcome.IsFailure())
        {
            Logger.LogError("{ManagerTag} Failed to set the hotkeys.", ManagerTag);
            usbReceiverProvider.HotkeyPressed -= HotkeyPressedEventHandler;
            sourceSettingsManager.SourceSettingsChanged -= SourceSettingsEventHandler;

            return Task.FromResult(outcome);
        }

        var initialized = outcome.IsSuccess();
        if (initialized)
        {
            FireFirstEventToInitializeObserver();
        }

        isInitialized = initialized;

        return Task.FromResult(outcome);
    }

    /// <summary>
    /// Looks a source up by value, not by key. The result is false when the manager is
    /// uninitialized, the id is blank or no combination maps to it; in every false case hotkey is
    /// null.
    /// </summary>
    public bool TryGetSourceIdHotkey(string sourceId, out KeyCombination hotkey)
    {
        var outcome = CheckIfCorrectlyInitialized().IsSuccess() && !string.IsNullOrWhiteSpace(sourceId);
        hotkey = null;

        if (outcome)
        {
            lock (SyncLock)
            {
                // SingleOrDefault throws on two matches, and the duplicate check in
                // ApplyHotkeysSettings keeps each id unique for changes made through the setters.
                // With no match, the default pair has a null Value that cannot equal a non-blank
                // id. Example: map {Ctrl+1: "a"} and sourceId "b" give false.
                var pair = BaseObject.SourceIdByHotkeys.SingleOrDefault(i => i.Value == sourceId);
                if (pair.Value == sourceId)
                {
                    hotkey = pair.Key;
                }
                else
                {
                    outcome = false;
                }
            }
        }

        return outcome;
    }

    /// <summary>
    /// Each public mutator has this shape. It fails fast when uninitialized; otherwise it awaits
    /// the outcome that ProcessConsumption sets on the entry's TaskCompletionSource.
    /// </summary>
    public async Task<OperationOutcome> SetOsdHotkeyAsync(KeyCombination osdHotkey)
    {
        var outcome = CheckIfCorrectlyInitialized();

        if (outcome.IsSuccess())
        {
            var operationOutcome = await EnqueueItem(
                new SetOsdHotkeyEntry
                {
                    Hotkey = osdHotkey
                },
                HotkeyPriority.SettingsChanged).ConfigureAwait(false);

            outcome = operationOutcome;
        }

        return outcome;
    }

    /// <summary>
    /// ProcessSetAllSourcesHotkeys wraps this dictionary rather than copying it, so the caller must
    /// not change it after passing it in.
    /// </summary>
    public async Task<OperationOutcome> SetAllSourcesHotkeysAsync(IDictionary<KeyCombination, string> sourceIdPerHotkeys)
    {
        var outcome = CheckIfCorrectlyInitialized();

        if (outcome.IsSuccess())
        {
            var operationOutcome = await EnqueueItem(
                new SetAllSourcesHotkeysEntry
                {
                    SourceIdPerHotkeys = sourceIdPerHotkeys
                },
                HotkeyPriority.SettingsChanged).ConfigureAwait(false);

            outcome = operationOutcome;
        }

        return outcome;
    }

    public async Task<OperationOutcome> ClearAllSourcesHotkeysAsync()
    {
        var outcome = CheckIfCorrectlyInitialized();

        if (outcome.IsSuccess())
        {
            var operationOutcome = await EnqueueItem(
                new ClearAllSourcesHotkeysEntry(),
                HotkeyPriority.SettingsChanged).ConfigureAwait(false);

            outcome = operationOutcome;
        }

        return outcome;
    }

    public async Task<OperationOutcome> UpdateSourceHotkeyAsync(string sourceId, KeyCombination hotkey)
    {
        var outcome = CheckIfCorrectlyInitialized();

        if (outcome.IsSuccess())
        {
            var operationOutcome = await EnqueueItem(
                new UpdateSourceHotkeyEntry
                {
                    SourceId = sourceId,
                    Hotkey = hotkey
                },
                HotkeyPriority.SettingsChanged).ConfigureAwait(false);

            outcome = operationOutcome;
        }

        return outcome;
    }

    /// <summary>
    /// Also used by SourceSettingsEventHandler when a source stops being allowed.
    /// </summary>
    public async Task<OperationOutcome> RemoveSourceHotkeyAsync(string sourceId)
    {
        var outcome = CheckIfCorrectlyInitialized();

        if (outcome.IsSuccess())
        {
            var operationOutcome = await EnqueueItem(
                new RemoveSourceHotkeyEntry
                {
                    SourceId = sourceId
                },
                HotkeyPriority.SettingsChanged).ConfigureAwait(false);

            outcome = operationOutcome;
        }

        return outcome;
    }

    /// <summary>
    /// Returns the shared default instance itself. Updates go through with-expressions that build
    /// new records, so later changes do not alter this instance.
    /// </summary>
    protected override HotkeysDataType InitBaseObject()
    {
        return DefaultHotkeysData;
    }

    /// <summary>
    /// Runs for each dequeued entry. Setting entries complete their TaskCompletionSource with the
    /// Process result. Press entries only raise events, because their tasks are discarded by
    /// HotkeyPressedEventHandler.
    /// </summary>
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
    {
        var managerEntry = entry?.Value;

        switch (managerEntry)
        {
            case SetOsdHotkeyEntry setOsdHotkeyEntry:
                setOsdHotkeyEntry.TaskCompletionSource.SetResult(ProcessSetOsdHotkey(setOsdHotkeyEntry.Hotkey));
                break;

            case SetAllSourcesHotkeysEntry setAllSourcesHotkeysEntry:
                setAllSourcesHotkeysEntry.TaskCompletionSource.SetResult(
                    ProcessSetAllSourcesHotkeys(setAllSourcesHotkeysEntry.SourceIdPerHotkeys));

                break;

            case ClearAllSourcesHotkeysEntry clearAllSourcesHotkeysEntry:
                clearAllSourcesHotkeysEntry.TaskCompletionSource.SetResult(ProcessClearAllSourcesHotkeys());
                break;

            case UpdateSourceHotkeyEntry updateSourceHotkeyEntry:
                updateSourceHotkeyEntry.TaskCompletionSource.SetResult(ProcessUpdateSourceHotkey(updateSourceHotkeyEntry.SourceId, updateSourceHotkeyEntry.Hotkey));
                break;

            case RemoveSourceHotkeyEntry removeSourceHotkeyEntry:
                removeSourceHotkeyEntry.TaskCompletionSource.SetResult(ProcessRemoveSourceHotkey(removeSourceHotkeyEntry.SourceId));
                break;

            case OsdHotkeyPressedEntry:
                OsdHotkeyPressed?.Invoke(this, new OsdHotkeyPressedEventArgs());
                break;

            case SourceHotkeyPressedEntry sourceHotkeyPressedEntry:
                SourceHotkeyPressed?.Invoke(this, new SourceHotkeyPressedEventArgs
                {
                    SourceId = sourceHotkeyPressedEntry.SourceId
                });

                break;

            default:
                // A null entry or an unknown entry type ends up here and is logged as "null" or by
                // its type name.
                Logger.LogError("{ManagerTag} Unable to process unexpected entry type {EntryType}.", ManagerTag,
                    entry?.Value?.GetType().Name ?? "null");

                break;
        }
    }

    /// <summary>
    /// Detaches from both providers before base disposal, so no press or settings event reaches a
    /// disposed manager.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            usbReceiverProvider.HotkeyPressed -= HotkeyPressedEventHandler;
            sourceSettingsManager.SourceSettingsChanged -= SourceSettingsEventHandler;
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Puts the OSD combination first, then the source combinations in map order. Example: OSD
    /// Ctrl+O with sources {Ctrl+1: "a"} gives [Ctrl+O, Ctrl+1].
    /// </summary>
    private static KeyCombination[] GetAllHotkeys(HotkeysDataType data)
    {
        var results = new List<KeyCombination> { data.OsdHotkeysCombination };
        results.AddRange(data.SourceIdByHotkeys.Keys);

        return results.ToArray();
    }

    /// <summary>
    /// Applying happens under the lock. Saving and signalling come afterwards, outside the lock,
    /// and only when ApplyHotkeysSettings succeeds, so rejected settings are never saved.
    /// </summary>
    private OperationOutcome ProcessSetOsdHotkey(KeyCombination osdHotkey)
    {
        OperationOutcome result;
        HotkeysDataType newSettings;

        lock (SyncLock)
        {
            newSettings = BaseObject with
            {
                OsdHotkeysCombination = osdHotkey
            };

            result = ApplyHotkeysSettings(newSettings);
        }

        if (result.IsSuccess())
        {
            persistedSettings.Value = HotkeysDataConverters.InternalToSaved(newSettings);

            SignalInternalDataChanged(this, DataOperation.Update,
            ("internal.settings.hotkey.osd", osdHotkey));
        }

        return result;
    }

    /// <summary>
    /// The ReadOnlyDictionary wraps the caller's dictionary directly. The signal also carries that
    /// same dictionary.
    /// </summary>
    private OperationOutcome ProcessSetAllSourcesHotkeys(IDictionary<KeyCombination, string> sourceIdPerHotkeys)
    {
        OperationOutcome result;
        HotkeysDataType newSettings;

        lock (SyncLock)
        {
            newSettings = BaseObject with
            {
                SourceIdByHotkeys = new ReadOnlyDictionary<KeyCombination, string>(sourceIdPerHotkeys)
            };

            result = ApplyHotkeysSettings(newSettings);
        }

        if (result.IsSuccess())
        {
            persistedSettings.Value = HotkeysDataConverters.InternalToSaved(newSettings);

            SignalInternalDataChanged(this, DataOperation.Update,
            ("internal.settings.hotkey.sources", sourceIdPerHotkeys));
        }

        return result;
    }

    /// <summary>
    /// Keeps the OSD combination and replaces the source map with an empty one. The signal then
    /// reports an empty map under the sources key.
    /// </summary>
    private OperationOutcome ProcessClearAllSourcesHotkeys()
    {
        OperationOutcome result;
        HotkeysDataType newSettings;

        lock (SyncLock)
        {
            newSettings = BaseObject with
            {
                SourceIdByHotkeys = new ReadOnlyDictionary<KeyCombination, string>(new Dictionary<KeyCombination, string>())
            };

            result = ApplyHotkeysSettings(newSettings);
        }

        if (result.IsSuccess())
        {
            persistedSettings.Value = HotkeysDataConverters.InternalToSaved(newSettings);

            SignalInternalDataChanged(this, DataOperation.Update,
            ("internal.settings.hotkey.sources", new Dictionary<KeyCombination, string>()));
        }

        return result;
    }

    /// <summary>
    /// First drops any existing entry for this source, so a source keeps at most one combination.
    /// Example: "a" on Ctrl+1 updated to Ctrl+2 gives {Ctrl+2: "a"}.
    /// </summary>
    private OperationOutcome ProcessUpdateSourceHotkey(string sourceId, KeyCombination hotkey)
    {
        OperationOutcome result;
        HotkeysDataType newSettings;

        lock (SyncLock)
        {
            var newPerSourceIdHotkeys = BaseObject.SourceIdByHotkeys
                .Where(i => i.Value != sourceId)
                .ToDictionary(i => i.Key, i => i.Value);

            // The indexer overwrites, so if Ctrl+2 belonged to "b", then "b" silently loses its
            // hotkey. If the combination equals the OSD combination, the duplicate check in
            // ApplyHotkeysSettings rejects the whole update.
            newPerSourceIdHotkeys[hotkey] = sourceId;

            newSettings = BaseObject with
            {
                SourceIdByHotkeys = new ReadOnlyDictionary<KeyCombination, string>(newPerSourceIdHotkeys)
            };

            result = ApplyHotkeysSettings(newSettings);
        }

        if (result.IsSuccess())
        {
            persistedSettings.Value = HotkeysDataConverters.InternalToSaved(newSettings);

            SignalInternalDataChanged(this, DataOperation.Update,
            ("internal.settings.hotkey.sources", (sourceId, hotkey)));
        }

        return result;
    }

    /// <summary>
    /// When no combination maps to the id, it returns a bypass from inside the lock, without
    /// touching the device, the store or the signal. A successful removal signals
    /// DataOperation.Remove with KeyCombination.None.
    /// </summary>
    private OperationOutcome ProcessRemoveSourceHotkey(string sourceId)
    {
        OperationOutcome result;
        HotkeysDataType newSettings;

        lock (SyncLock)
        {
            var newPerSourceIdHotkeys = new Dictionary<KeyCombination, string>(BaseObject.SourceIdByHotkeys);
            if (!newPerSourceIdHotkeys.ContainsValue(sourceId))
            {
                return OperationOutcome.Operation_Bypassed_Nothing_To_Be_Performed;
            }

            newSettings = BaseObject with
            {
                SourceIdByHotkeys = new ReadOnlyDictionary<KeyCombination, string>(
                    newPerSourceIdHotkeys.Where(i => i.Value != sourceId).ToDictionary(i => i.Key, i => i.Value))
            };

            result = ApplyHotkeysSettings(newSettings);
        }

        if (result.IsSuccess())
        {
            persistedSettings.Value = HotkeysDataConverters.InternalToSaved(newSettings);

            SignalInternalDataChanged(this, DataOperation.Remove,
            ("internal.settings.hotkey.sources", (sourceId, KeyCombination.None)));
        }

        return result;
    }

    /// <summary>
    /// Callers already hold SyncLock, and lock is reentrant for the same thread, so this nested
    /// lock does not block.
    /// </summary>
    private OperationOutcome ApplyHotkeysSettings(HotkeysDataType newSettings)
    {
        OperationOutcome outcome;

        lock (SyncLock)
        {
            // Record equality compares the members, and the map is compared as an object
            // reference. So a new map always differs from the current one, even with the same
            // contents.
            if (newSettings == BaseObject)
            {
                return OperationOutcome.Operation_Bypassed_Already_Executed;
            }

            var allHotkeys = GetAllHotkeys(newSettings);
            var sourceIds = newSettings.SourceIdByHotkeys.Values.ToList();
            // Example: OSD Ctrl+O plus source "a" on Ctrl+O puts Ctrl+O in allHotkeys twice. The
            // call then fails before reaching the device. Two combinations mapped to the same
            // source id fail the same way.
            if (allHotkeys.AnyDuplicates() || sourceIds.AnyDuplicates())
            {
                return OperationOutcome.Operation_Failure_Invalid_Device_State;
            }

            // BaseObject is replaced only when the receiver accepts the full list. On failure, the
            // in-memory settings stay as they were.
            outcome = usbReceiverProvider.SetHotkeys(allHotkeys);
            if (outcome.IsSuccess())
            {
                BaseObject = newSettings;
            }
        }

        return outcome;
    }

    /// <summary>
    /// Takes a copy under the lock and matches outside it, so later changes cannot alter the lookup
    /// part-way. The OSD check comes first, so it wins if loaded data also maps that combination to
    /// a source. The enqueue is not awaited, and an unknown combination is only logged.
    /// </summary>
    private void HotkeyPressedEventHandler(object sender, UsbHotkeyPressedEventArgs e)
    {
        KeyCombination osdHotkey;
        Dictionary<KeyCombination, string> sourceIdPerHotkeys;

        lock (SyncLock)
        {
            osdHotkey = BaseObject.OsdHotkeysCombination;
            sourceIdPerHotkeys = new Dictionary<KeyCombination, string>(BaseObject.SourceIdByHotkeys);
        }

        if (e.Hotkey == osdHotkey)
        {
            _ = EnqueueItem(new OsdHotkeyPressedEntry(), HotkeyPriority.OsdPressed);
            return;
        }

        if (sourceIdPerHotkeys.TryGetValue(e.Hotkey, out var sourceId))
        {
            _ = EnqueueItem(new SourceHotkeyPressedEntry
            {
                SourceId = sourceId
            }, HotkeyPriority.SourcesPressed);

            return;
        }

        Logger.LogError(
            "{ManagerTag} Unexpected hotkey received [{Hotkey}].",
            ManagerTag, e.Hotkey);
    }

    /// <summary>
    /// Allowed sources are ignored. For a disallowed source, its Uuid is used as the source id to
    /// remove. The outcome is not inspected, so a source without a hotkey just yields a bypass.
    /// </summary>
    private async void SourceSettingsEventHandler(object? sender, SourceSettingsEventArgs e)
    {
        if (e.SourceSettings.IsAllowed)
            return;

        await RemoveSourceHotkeyAsync(e.SourceSettings.Uuid);
    }

    /// <summary>
    /// bypassInit forces success, and bypassLogging suppresses the error log. Every call in this
    /// class uses the defaults.
    /// </summary>
    private OperationOutcome CheckIfCorrectlyInitialized(bool bypassInit = false, bool bypassLogging = false)
    {
        if (!isInitialized && !bypassInit)
        {
            if (!bypassLogging)
            {
                Logger.LogError("{ManagerTag} Hotkeys manager was not initialized.", ManagerTag);
            }

            return OperationOutcome.Operation_Failure_Invalid_State;
        }

        return OperationOutcome.Operation_Success;
    }

    /// <summary>
    /// Converts between the in-memory record with its read-only map and the saved form, which holds
    /// the source pairs as a sequence.
    /// </summary>
    private static class HotkeysDataConverters
    {
        /// <summary>
        /// ToDictionary throws if the saved pairs repeat a key combination.
        /// </summary>
        public static HotkeysDataType SavedToInternal(SavedHotkeysData savedHotkeysData)
        {
            return new HotkeysDataType
            {
                OsdHotkeysCombination = savedHotkeysData.OsdHotkeysCombination,
                SourceIdByHotkeys =
                    new ReadOnlyDictionary<KeyCombination, string>(savedHotkeysData.SourceIdByHotkeys
                        .ToDictionary(i => i.Key, i => i.Value))
            };
        }

        /// <summary>
        /// Flattens the map into a list of key/value pairs in map order, ready to be written to the
        /// file store.
        /// </summary>
        public static SavedHotkeysData InternalToSaved(HotkeysDataType hotkeyData)
        {
            return new SavedHotkeysData
            {
                OsdHotkeysCombination = hotkeyData.OsdHotkeysCombination,
                SourceIdByHotkeys = hotkeyData.SourceIdByHotkeys.ToList()
            };
        }
    }

    /// <summary>
    /// Queue entries for the setters. Each carries its input as required init properties, and
    /// ProcessConsumption tells them apart by type.
    /// </summary>
    private class SetOsdHotkeyEntry : ManagerEntry<OperationOutcome>
    {
        public required KeyCombination Hotkey { get; init; }
    }

    private class SetAllSourcesHotkeysEntry : ManagerEntry<OperationOutcome>
    {
        public required IDictionary<KeyCombination, string> SourceIdPerHotkeys { get; init; }
    }

    private class ClearAllSourcesHotkeysEntry : ManagerEntry<OperationOutcome>
    {
    }

    private class UpdateSourceHotkeyEntry : ManagerEntry<OperationOutcome>
    {
        public required string SourceId { get; init; }

        public required KeyCombination Hotkey { get; init; }
    }

    private class RemoveSourceHotkeyEntry : ManagerEntry<OperationOutcome>
    {
        public required string SourceId { get; init; }
    }

    /// <summary>
    /// Press entries carry no result. Their tasks are discarded, and ProcessConsumption only raises
    /// the matching event.
    /// </summary>
    private class OsdHotkeyPressedEntry : ManagerEntry<OperationOutcome>
    {
    }

    private class SourceHotkeyPressedEntry : ManagerEntry<OperationOutcome>
    {
        public required string SourceId { get; init; }
    }
}
