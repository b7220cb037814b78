using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

using AppService.SourcesSettings;

namespace AppService.Controllers;

/// <summary>
/// Adapter pattern for source settings manager.
/// This class caches the values to not make unecessary calls to <see cref="SourceSettingsManager"/>.
/// It also throws events when publicly visible data is changed.
/// This class is designed to contain no knowledge about the underlying
/// manager and is therefore not a wrapper.
/// </summary>
public class SourceSettingsAdapter : ISourceSettingsAdapter, IPublicDataEventSource
{
    private readonly ILogger logger;
    private readonly ISourceSettingsManager sourceSettingsManager;

    private readonly object adapterLock = new();
    private readonly Dictionary<string, SourceSettings> sourceSettings = new();
    private SourceSettings defaultSettings = new();

    public SourceSettingsAdapter(ILogger<SourceSettingsAdapter> logger,
                                 ISourceSettingsManager sourceSettingsManager)
    {
        this.logger = logger;
        this.sourceSettingsManager = sourceSettingsManager;

        // When internal data changes, handle the event to transform data to publicly
        // visible data.
        sourceSettingsManager.InternalDataChanged += InternalDataChangedHandler;

        // The cache is filled after subscribing, under the same lock that the change handler uses.
        InitCache();

        logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
    }

    public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

    public SourceSettings DefaultSettings
    {
        get
        {
            lock (adapterLock)
            {
                // This returns the cached object itself, not a copy.
                return defaultSettings;
            }
        }
    }

    public Dictionary<string, SourceSettings> AllSourceSettings
    {
        get
        {
            lock (adapterLock)
            {
                // A new dictionary is returned so callers can enumerate it without holding the
                // lock. The settings objects themselves are shared with the cache.
                return new Dictionary<string, SourceSettings>(sourceSettings);
            }
        }
    }

    private static string AdapterTag => "[Adapter/Settings/Source]"; // Used in log messages

    public bool TryGetSourceSettings(
        string sourceId,
        [NotNullWhen(true)] out SourceSettings? settings)
    {
        lock (adapterLock)
        {
            // GetValueOrDefault yields null for an unknown id, which makes the method return
            // false.
            settings = sourceSettings.GetValueOrDefault(sourceId);
        }

        return settings != null;
    }

    /// <inheritdoc />
    public OperationOutcome Set(IDictionary<string, SourceSettings> settingsBySourceId)
    {
        // The write only converts each value to internal form. The cache changes later, when the
        // manager raises InternalDataChanged.
        return sourceSettingsManager.Set(settingsBySourceId.ToDictionary(key => key.Key,
                                                                         value => value.Value.ToInternal()));
    }

    /// <inheritdoc />
    public OperationOutcome Add(string sourceId, SourceSettings settings)
    {
        return sourceSettingsManager.Add(sourceId, settings.ToInternal());
    }

    /// <inheritdoc />
    public OperationOutcome Remove(string sourceId)
    {
        return sourceSettingsManager.Remove(sourceId);
    }

    /// <inheritdoc />
    public OperationOutcome SetDefault(SourceSettings settings)
    {
        return sourceSettingsManager.SetDefault(settings.ToInternal());
    }

    private void InitCache()
    {
        lock (adapterLock)
        {
            // Submit personal copies of all cached values which are publicly visible
            foreach (var (k, v) in sourceSettingsManager.AllSourceSettings)
            {
                // Entries are converted to public objects, so the cache holds none of the
                // manager's internal instances.
                sourceSettings[k] = v.ToDTO();
            }

            defaultSettings = sourceSettingsManager.DefaultSettings.ToDTO();
        }
    }

    // The parameter 'isDelete' is used instead of checking OK console responses,
    // as this is intended to be a direct reflection of the internal data
    // when it is changed.
    private void UpdatePublicData(bool isDelete, object? newValue)
    {
        lock (adapterLock)
        {
            // Only a two-element tuple of (source id, internal settings) changes the cache. Any
            // other shape is ignored without a log entry.
            if (newValue is ITuple tuple
                // ReSharper disable once UseIsOperatorInsteadOfIs
                && tuple.Length == 2
                && tuple[0] is string sourceId
                && tuple[1] is AppService.SourcesSettings.SourceSettings settings)
            {
                // Update cache to syncronize it with the new public data
                if (sourceId == "default")
                {
                    // The id "default" always replaces the default settings and returns, even for
                    // a delete, so it never appears as a dictionary entry.
                    defaultSettings = settings.ToDTO();
                    return;
                }

                if (isDelete)
                {
                    // Removing an absent source only logs a warning. The notice is still
                    // processed.
                    if (!sourceSettings.Remove(sourceId))
                    {
                        logger.LogWarning(
                            "{AdapterTag} Couldn't remove {SourceId}: Source was not present in the dictionary.",
                            AdapterTag,
                            sourceId);
                    }
                }
                else
                {
                    sourceSettings[sourceId] = settings.ToDTO();
                }
            }
        }
    }

    private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation, object?)> args)
    {
        (var op, var newValue) = args.Value;

        // A notice without a value is dropped, and no public event follows.
        if (newValue == null)
        {
            logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        // If the data was deleted, make a personal copy of it before updating
        // public data, as the personal copy would otherwise get overwritten with the next event.
        SourceSettings? deletedSettingsCopy = null;
        if (newValue is ITuple { Length: 2 } removed && removed[0] is string removedId && op == DataOperation.Remove)
        {
            TryGetSourceSettings(removedId, out deletedSettingsCopy);
        }

        // The cache is updated before the event is built, so subscribers receive the value now
        // held in the cache rather than the manager's internal object.
        UpdatePublicData(op == DataOperation.Remove, newValue);

        if (newValue is ITuple tuple
            // ReSharper disable once UseIsOperatorInsteadOfIs
            && tuple.Length == 2
            && tuple[0] is string sourceId
            && tuple[1] is AppService.SourcesSettings.SourceSettings _)
        {
            // Send publicly visible data to subscribers
            if (TryGetSourceSettings(sourceId, out var newCachedValue))
            {
                // The payload is the cached public copy, not the internal settings carried by the
                // notice.
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object?)>((op, newCachedValue)));
            }
            else if (deletedSettingsCopy != null)
            {
                // After a delete the entry is gone from the cache, so the copy taken before the
                // update is sent instead. If none was taken, no event is raised.
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object?)>((op, deletedSettingsCopy)));
            }
        }
    }
}
