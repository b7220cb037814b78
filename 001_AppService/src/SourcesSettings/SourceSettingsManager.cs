/*
 * Keeps per-source settings plus one default setting in a persisted store, and loads them at
 * initialization. Each change copies the current dictionary under SyncLock, edits the copy, then
 * swaps the immutable BaseObject and writes it to the file store in a single assignment chain.
 * Logging, internal data-change signals and the SourceSettingsChanged event all run after the lock
 * is released, driven by a success flag or an operations list captured inside it.
 */
using System.Diagnostics.CodeAnalysis;
using FileStore;
using Microsoft.Extensions.Logging;
using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.SourcesSettings;

public class SourceSettingsManager : ManagerSyncBase<SourceSettingsData, OperationOutcome>,
    ISourceSettingsManager
{
    /// <summary>
    /// Source id used for the default settings, both as their Uuid and as the key in data-change
    /// signals.
    /// </summary>
    const string DefaultId = "default";
    private readonly IFileStore<SourceSettingsData> persistedSettings;

    public SourceSettingsManager(ILoggerFactory loggerFactory, IFileStoreFactory fileStoreFactory)
        : base(loggerFactory)
    {
        this.persistedSettings = fileStoreFactory.Create<SourceSettingsData>(
            "source-settings.json",
            TimeSpan.FromMilliseconds(1500));
    }

    public event EventHandler<SourceSettingsEventArgs>? SourceSettingsChanged;

    public IReadOnlyDictionary<string, SourceSettings> AllSourceSettings
    {
        get
        {
            lock (this.SyncLock)
                return this.BaseObject.Settings;
        }
    }

    public SourceSettings DefaultSettings
    {
        get
        {
            lock (this.SyncLock)
                return this.BaseObject.DefaultSettings;
        }
    }


    protected override string ManagerTag => "[Settings/Source]";


    public bool TryGetSourceSettings(string sourceId, [NotNullWhen(true)] out SourceSettings? sourceSettings)
    {
        lock (this.SyncLock)
            return this.BaseObject.Settings.TryGetValue(sourceId, out sourceSettings);
    }

    /// <summary>
    /// When the store returns SourceSettingsData.Empty, the basic value is stored in both memory
    /// and the file, so later reads never see the empty marker.
    /// </summary>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        lock (this.SyncLock)
            if ((this.BaseObject = this.persistedSettings.Value) == SourceSettingsData.Empty)
                this.persistedSettings.Value = this.BaseObject = BasicSourceSettingsValue;
        return Task.FromResult(OperationOutcome.Success);
    }

    public OperationOutcome Add(string sourceId, SourceSettings settings)
    {
        OperationOutcome result;
        lock (this.SyncLock)
        {
            // Edits go to a copy so that readers holding the previous read-only Settings never see
            // it change under them.
            var sources = new Dictionary<string, SourceSettings>(this.BaseObject.Settings);
            result = AddInternal(sourceId, settings, sources);
            if (result == OperationOutcome.Success)
                this.persistedSettings.Value = this.BaseObject = this.BaseObject with { Settings = sources.AsReadOnly() };
        }
        // Runs outside the lock, so event handlers that call back into this manager cannot
        // deadlock on SyncLock.
        LogAndSignalAddOrUpdateOperation(result == OperationOutcome.Success, settings);
        return result;
    }

    public OperationOutcome Remove(string sourceId)
    {
        OperationOutcome result;
        SourceSettings? removedValue;
        lock (this.SyncLock)
        {
            var sources = new Dictionary<string, SourceSettings>(this.BaseObject.Settings);
            result = RemoveInternal(sourceId, sources, out removedValue);
            if (result == OperationOutcome.Success)
                this.persistedSettings.Value = this.BaseObject = this.BaseObject with { Settings = sources.AsReadOnly() };
        }
        LogAndSignalRemoveOperation(result == OperationOutcome.Success, sourceId, removedValue);
        return result;
    }

    /// <summary>
    /// Replaces the whole map with settingsBySourceId and returns Success if any entry changed,
    /// otherwise Redundant.
    /// </summary>
    public OperationOutcome Set(IDictionary<string, SourceSettings> settingsBySourceId)
    {
        var operations = new List<(bool Updated, SourceSettings SourceSettings, DataOperation Operation)>();
        lock (this.SyncLock)
        {
            var existing = new Dictionary<string, SourceSettings>(this.BaseObject.Settings);

            // Pairs equal in both key and value need no change.
            var sameExisting = existing.Intersect(settingsBySourceId).ToList();
            var differentExisting = existing.Except(sameExisting).ToList();
            var differentNew = settingsBySourceId.Except(sameExisting).ToList();

            if (differentExisting.Any() || differentNew.Any())
            {
                // Existing keys that do not appear among the new differing entries. Worked
                // example: existing {a:X, b:Y}, new {b:Y2, c:Z} gives toBeRemoved {a:X}.
                var toBeRemoved = differentExisting.Where(i => !differentNew.Select(a => a.Key).Contains(i.Key)).ToList();
                // New entries whose key already exists with a different value; in the example this
                // is {b:Y2}.
                var toBeAdded = differentNew.Where(i => differentExisting.Select(a=>a.Key).Contains(i.Key)).ToList();
                // What remains are keys not present before; in the example this is {c:Z}, so the
                // final map is {b:Y2, c:Z}.
                var toBeUpdated = differentNew.Except(toBeAdded).Except(toBeRemoved).ToList();

                foreach (var (key, value) in toBeRemoved)
                {
                    var result = RemoveInternal(key, existing, out var _);
                    operations.Add((result == OperationOutcome.Success, value, DataOperation.Remove));
                }

                foreach (var (key, value) in toBeAdded)
                {
                    var result = AddInternal(key, value, existing);
                    operations.Add((result == OperationOutcome.Success, value, DataOperation.Update));
                }

                foreach (var (key, value) in toBeUpdated)
                {
                    var result = AddInternal(key, value, existing);
                    operations.Add((result == OperationOutcome.Success, value, DataOperation.Update));
                }

                // Persisted once after all edits rather than after each one.
                this.persistedSettings.Value = this.BaseObject = this.BaseObject with
                {
                    Settings = existing.AsReadOnly()
                };
            }

            // Unchanged entries are recorded as not updated, so they are only logged as already
            // configured and raise no signal.
            foreach (var (key, value) in sameExisting)
                operations.Add((false, value, DataOperation.Update));
        }

        foreach (var (updated, settings, operation) in operations)
        {
            switch (operation)
            {
                case DataOperation.Update:
                    LogAndSignalAddOrUpdateOperation(updated, settings);
                    break;
                case DataOperation.Remove:
                    // The source id is taken from the removed value's Uuid, not from the
                    // dictionary key it was stored under.
                    LogAndSignalRemoveOperation(updated, settings.Uuid, settings);
                    break;
            }
        }

        return operations.Any(i=>i.Updated) ? OperationOutcome.Success : OperationOutcome.Redundant;
    }


    /// <summary>
    /// The default is compared with the current one, so setting an equal value is Redundant and
    /// nothing is persisted. A change signals an internal update under DefaultId but does not raise
    /// SourceSettingsChanged.
    /// </summary>
    public OperationOutcome SetDefault(SourceSettings settings)
    {
        var result = OperationOutcome.Redundant;
        lock (this.SyncLock)
            if (this.BaseObject.DefaultSettings != settings)
            {
                this.persistedSettings.Value = this.BaseObject = this.BaseObject with { DefaultSettings = settings };
                result = OperationOutcome.Success;
            }

        if (result == OperationOutcome.Success)
        {
            Logger.LogInformation("{ManagerTag} Default source settings are now : {Settings}.", ManagerTag, settings);
            SignalInternalDataChanged(this, DataOperation.Update, (sourceId: DefaultId, settings));
            return OperationOutcome.Success;
        }

        Logger.LogInformation("{ManagerTag} Default source settings are already : {Settings}.", ManagerTag, settings);
        return OperationOutcome.Redundant;
    }

    protected override SourceSettingsData InitBaseObject()
    {
        return BasicSourceSettingsValue;
    }

    /// <summary>
    /// Starting state: no per-source entries, and a default that does not allow sources.
    /// </summary>
    private static readonly SourceSettingsData BasicSourceSettingsValue = new()
    {
        Settings = new Dictionary<string, SourceSettings>().AsReadOnly(),
        DefaultSettings = new SourceSettings
        {
            Uuid = DefaultId,
            IsAllowed = false,
        }
    };

    /// <summary>
    /// Writes when the key is missing or its value differs, so an identical entry reports Redundant
    /// and leaves the dictionary untouched.
    /// </summary>
    private static OperationOutcome AddInternal(string sourceId, SourceSettings settings,
        IDictionary<string, SourceSettings> sources)
    {
        if (!sources.TryGetValue(sourceId, out var existing) || existing != settings)
        {
            sources[sourceId] = settings;
            return OperationOutcome.Success;
        }

        return OperationOutcome.Redundant;
    }

    /// <summary>
    /// Redundant for an unknown id. valueRemoved carries the prior value so the removal signal can
    /// include it.
    /// </summary>
    private static OperationOutcome RemoveInternal(string sourceId,
        IDictionary<string, SourceSettings> sources,
        out SourceSettings? valueRemoved)
    {
        if (sources.TryGetValue(sourceId, out valueRemoved))
        {
            sources.Remove(sourceId);
            return OperationOutcome.Success;
        }

        return OperationOutcome.Redundant;
    }

    /// <summary>
    /// On success, both the internal data-change signal and the public SourceSettingsChanged event
    /// fire; otherwise there is only a log line.
    /// </summary>
    private void LogAndSignalAddOrUpdateOperation(bool signalUpdate, SourceSettings settings)
    {
        if (signalUpdate)
        {
            Logger.LogInformation("{ManagerTag} {SourceId} is now set with these source settings : {Settings}.",
                ManagerTag, settings.Uuid, settings);
            SignalInternalDataChanged(this, DataOperation.Update, (sourceId: settings.Uuid, settings));
            SourceSettingsChanged?.Invoke(this, new SourceSettingsEventArgs { SourceSettings = settings });
        }
        else
            Logger.LogInformation("{ManagerTag} {SourceId} is already configured to use these source settings : {Settings}.",
                ManagerTag, settings.Uuid, settings);
    }

    /// <summary>
    /// Removal raises only the internal data-change signal; SourceSettingsChanged is not raised for
    /// removals.
    /// </summary>
    private void LogAndSignalRemoveOperation(bool signalUpdate, string sourceId, SourceSettings? valueRemoved)
    {
        if (signalUpdate)
        {
            Logger.LogInformation(
                "{ManagerTag} Removed source settings for {SourceId}. Default source settings are now in effect.",
                ManagerTag, sourceId);
            SignalInternalDataChanged(this, DataOperation.Remove, (sourceId, valueRemoved));
        }
        else
            Logger.LogInformation("{ManagerTag} Couldn't remove settings. No settings were set for {SourceId}.",
                ManagerTag, sourceId);
    }
}
