/*
 * Synchronous setters for per-source settings: replace the whole map, add or remove one source id,
 * or set the defaults.
 */
using System.Collections.Generic;
using InternalTypes.Device;

namespace AppService.SourcesSettings;

public interface ISourceSettingsManagerSetters
{
    /// <summary>
    /// Takes the full map keyed by source id, unlike Add, which handles a single entry.
    /// </summary>
    OperationOutcome Set(IDictionary<string, SourceSettings> settingsBySourceId);

    OperationOutcome Add(string sourceId, SourceSettings settings);

    OperationOutcome Remove(string sourceId);

    OperationOutcome SetDefault(SourceSettings settings);
}
