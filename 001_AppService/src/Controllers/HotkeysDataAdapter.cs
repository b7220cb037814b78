/*
 * Keeps a lock-guarded public (DTO) copy of the hotkeys manager's OSD hotkey, default OSD hotkey
 * and per-source hotkeys, and republishes the manager's changes as PublicDataChanged events. The
 * setter methods convert DTOs to internal form and forward them to the manager without touching
 * the copy. The copy changes only when the manager raises InternalDataChanged. The shape of that
 * payload picks the branch in UpdatePublicSettingsData and then the event payload built in the
 * handler. Getters and the update path share adapterLock, and events are raised after the lock is
 * released.
 */
using AppService.Hotkeys;
using AppService.Controllers.Extensions;
using AppService.Hotkeys.Types;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System.Diagnostics.CodeAnalysis;

namespace AppService.Controllers;

public class HotkeysDataAdapter : IHotkeysDataAdapter, IPublicDataEventSource
{
    private readonly ILogger logger;
    private readonly IHotkeysManager hotkeysManager;
    /// <summary>
    /// Guards osdHotkey and hotkeysBySourcesId; the getters, TryGetSourceIdHotkey and
    /// UpdatePublicSettingsData all take it.
    /// </summary>
    private readonly object adapterLock = new object();

    private readonly HotkeysCombination defaultOsdHotkey;
    private HotkeysCombination osdHotkey;

    private HotkeysCombinations hotkeysBySourcesId;

    public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

    public HotkeysDataAdapter(ILogger<HotkeysDataAdapter> logger, IHotkeysManager hotkeysManager)
    {
        this.logger = logger;
        this.hotkeysManager = hotkeysManager;
        // The handler is subscribed before the cache is filled, but its update takes adapterLock.
        // An update arriving on another thread during construction waits until the initial fill
        // below completes, then applies on top of it.
        this.hotkeysManager.InternalDataChanged += InternalStatusDataChangedHandler;

        lock (adapterLock)
        {
            // Captured once here; no update branch ever changes it afterwards.
            this.defaultOsdHotkey = this.hotkeysManager.DefaultOsdHotkey.ToDTO();
            this.osdHotkey = this.hotkeysManager.OsdHotkey.ToDTO();

            this.hotkeysBySourcesId = new HotkeysCombinations();
            // The manager's map goes from combination to source id; the cache is built the other
            // way round so lookups go by source id.
            foreach (var pair in this.hotkeysManager.AllSourceIdHotkeys)
            {
                this.hotkeysBySourcesId.Add(pair.Value, pair.Key.ToDTO()); // key and value switched
            }
        }

        logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
    }

    public HotkeysCombination DefaultOsdHotkey
    {
        get
        {
            lock (adapterLock)
            {
                return this.defaultOsdHotkey;
            }
        }
    }

    public HotkeysCombination OsdHotkey
    {
        get
        {
            lock (adapterLock)
            {
                return this.osdHotkey;
            }
        }
    }

    public HotkeysCombinations AllSourceIdHotkeys
    {
        get
        {
            // A new collection is filled under the lock and returned, so callers can add or remove
            // entries without altering the cache.
            HotkeysCombinations hotkeys = new HotkeysCombinations();
            lock (adapterLock)
            {
                hotkeys.AddRange(this.hotkeysBySourcesId);
                return hotkeys;
            }
        }
    }

    public bool TryGetSourceIdHotkey(string sourceId, [NotNullWhen(true)] out HotkeysCombination? hotkey)
    {
        lock (adapterLock)
        {
            return this.hotkeysBySourcesId.TryGetValue(sourceId, out hotkey);
        }
    }

    /// <summary>
    /// The cache is not updated here; the new value appears only once the manager raises
    /// InternalDataChanged.
    /// </summary>
    public Task<OperationOutcome> SetOsdHotkeyAsync(HotkeysCombination osdHotkey)
    {
        return this.hotkeysManager.SetOsdHotkeyAsync(osdHotkey.ToInternal());
    }

    public Task<OperationOutcome> SetAllSourcesHotkeysAsync(HotkeysCombinations sourcesHotkeys)
    {
        return this.hotkeysManager.SetAllSourcesHotkeysAsync(sourcesHotkeys.ToInternal());
    }

    public Task<OperationOutcome> ClearAllSourcesHotkeysAsync()
    {
        return this.hotkeysManager.ClearAllSourcesHotkeysAsync();
    }

    public Task<OperationOutcome> UpdateSourceHotkeyAsync(string sourceId, HotkeysCombination hotkey)
    {
        return this.hotkeysManager.UpdateSourceHotkeyAsync(sourceId, hotkey.ToInternal());
    }

    public Task<OperationOutcome> RemoveSourceHotkeyAsync(string sourceId)
    {
        return this.hotkeysManager.RemoveSourceHotkeyAsync(sourceId);
    }

    private static string AdapterTag
    {
        get { return "[Adapter/Settings/USB]"; }
    }

    /// <summary>
    /// Branch order matters. The delete and set branches match the same (string, (id, combination))
    /// shape, so the delete branch must come first and only match when isDelete is true. A payload
    /// matching no branch leaves the cache unchanged and removedValue null.
    /// </summary>
    private void UpdatePublicSettingsData(bool isDelete, object value, out object? removedValue)
    {
        removedValue = null;
        lock (adapterLock)
        {
            // OSD
            if (value is (string, KeyCombination internalOsdHotkey))
            {
                this.osdHotkey = internalOsdHotkey.ToDTO();
            }
            // Sources
            else if (value is (string, IDictionary<KeyCombination, string> internalSourcesHotkeys))
            {
                // The whole source map is replaced, not merged, so sources missing from the new
                // dictionary disappear from the cache.
                this.hotkeysBySourcesId = internalSourcesHotkeys.ToDTOSource();
            }
            // Delete source
            else if (isDelete && value is (string, (string srcId, KeyCombination srcHotkey)))
            {
                // Only the source id is used; the hotkey carried with the delete is ignored.
                // Example: deleting cached "src1" puts its old DTO in removedValue and drops the
                // entry, while deleting an absent "src1" logs the warning below and leaves
                // removedValue null.
                if (this.hotkeysBySourcesId.TryGetValue(srcId, out var oldHotkey))
                {
                    removedValue = oldHotkey;
                    this.hotkeysBySourcesId.Remove(srcId);
                }
                else
                {
                    this.logger.LogWarning("{AdapterTag} Couldn't remove {SourceId}: Source ID was not present in the dictionary.", AdapterTag, srcId);
                }
            }
            // Set source
            else if (value is (string, (string srcId2, KeyCombination srcHotkey2)))
            {
                // The indexer adds a new source or overwrites the hotkey of an existing one.
                this.hotkeysBySourcesId[srcId2] = srcHotkey2.ToDTO();
            }
        }
    }

    //***********************
    // Data changed handlers
    //***********************

    private void InternalStatusDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
    {
        (DataOperation type, object? value) = args.Value;

        // This shouldn't happen in an event such as this.
        if (value is null)
        {
            // A null payload changes nothing in the cache and raises no event.
            this.logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        // Update public data
        this.UpdatePublicSettingsData((type == DataOperation.Remove), value, out var oldValue);

        // Notify event
        if (value is (string, KeyCombination internalOsdHotkey)) // OSD
        {
            // The event carries a fresh DTO built from the internal value, tagged with the Osd
            // role, rather than the cached instance.
            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((type, new HotkeysCombinationWithRole { Combination = internalOsdHotkey.ToDTO(), Role = HotkeysCombinationRole.Osd })));
        }
        else if (value is (string, IDictionary<KeyCombination, string> internalSourcesHotkeys1)) // Sources
        {
            this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((type, internalSourcesHotkeys1.ToDTOSource())));
        }
        else if (value is (string, (string sourceId, KeyCombination sourceHotkey))) // Source Ids
        {
            // Can be either set or delete, try to find value in dict and use oldValue if not.
            // The old value is null if the Add was performed, so it will try to find the new
            // value in the dict (which is correct)
            if (!TryGetSourceIdHotkey(sourceId, out var newId))
            {
                newId = oldValue as HotkeysCombination;
            }

            // A remove for an id that was never cached leaves both the lookup and oldValue empty,
            // so no event is raised.
            if (newId is not null)
            {
                this.PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((type, new HotkeysCombinationWithRole { Combination = newId, Role = HotkeysCombinationRole.Source, SourceId = sourceId })));
            }
        }
    }
}
