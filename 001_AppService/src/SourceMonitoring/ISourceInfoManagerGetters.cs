/*
 * Exposes known source devices in a read-only string-keyed dictionary, with a lookup by uuid.
 */
using Discovery.Types;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace AppService.SourceMonitoring;

public interface ISourceInfoManagerGetters
{
    ReadOnlyDictionary<string, Device> Sources { get; }

    bool TryGetSource(string uuid, [NotNullWhen(true)] out Device? source);
}
