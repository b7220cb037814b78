using System.Collections.Generic;
using System.Collections.ObjectModel;

using InternalTypes.Device;
using InternalTypes.Network;

namespace AppService.Network;

#pragma warning disable CA1724 // No conflict

/// <summary>
/// Model that contains various network related status data
/// </summary>
public record NetworkStatusData
{
    /// <summary>
    /// Gets or sets the speed of the SFP module as reported by the
    /// service
    /// </summary>
    internal SfpModuleSpeed SfpModuleSpeed { get; init; } =
        SfpModuleSpeed.Unknown;

    /// <summary>
    /// Gets or sets the status of the ethernet interfaces as reported by the
    /// service
    /// </summary>
    internal ReadOnlyDictionary<string, EthernetInterfaceStatus>
        NetworkInterfacesStatuses
    { get; init; } =
        new ReadOnlyDictionary<string,
            EthernetInterfaceStatus>(
                new Dictionary<string, EthernetInterfaceStatus>());
}
