/*
 * Read side of network status: the SFP module speed and the per-interface Ethernet status keyed by
 * name.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using InternalTypes.Device;
using InternalTypes.Network;

namespace AppService.Network;

public interface INetworkStatusManagerGetters
{
    SfpModuleSpeed SfpModuleSpeed { get; }

    ReadOnlyDictionary<string, EthernetInterfaceStatus> AllInterfaceStatuses { get; }

    /// <summary>
    /// interfaceStatus is non-null whenever this returns true.
    /// </summary>
    bool TryGetInterfaceStatus(string name, [NotNullWhen(true)] out EthernetInterfaceStatus? interfaceStatus);
}
