/*
 * Record exposing a read-only, string-keyed map of devices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Discovery.Types;

namespace AppService.SourceMonitoring;

public record SourceInfoData
{
    public SourceInfoData()
    {
        // Starts empty when no initializer sets Devices.
        Devices = new ReadOnlyDictionary<string, Device>(new Dictionary<string, Device>());
    }

    public ReadOnlyDictionary<string, Device> Devices { get; init; }
}
