/*
 * Read side of per-source settings: a change event, the default settings, all settings keyed by
 * source id, and a lookup by id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace AppService.SourcesSettings;

public interface ISourceSettingsManagerGetters
{
    event EventHandler<SourceSettingsEventArgs> SourceSettingsChanged;

    SourceSettings DefaultSettings { get; }

    IReadOnlyDictionary<string, SourceSettings> AllSourceSettings { get; }

    /// <summary>
    /// sourceSettings is non-null whenever this returns true.
    /// </summary>
    bool TryGetSourceSettings(string sourceId, [NotNullWhen(true)] out SourceSettings? sourceSettings);
}
