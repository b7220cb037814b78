using System.Collections.ObjectModel;
using InternalTypes.Discovery;

namespace AppService.NetworkDiscoverySettings;

public interface INetworkDiscoverySettingsManagerGetters
{
    /// <summary>
    /// Only these discovery methods can be configured on this device.
    /// </summary>
    ReadOnlyCollection<DeviceDiscoveryMethod> ValidDiscoveryMethods { get; }

    DeviceDiscoverySettings MdnsSettings { get; }

    DeviceDiscoverySettings LlmnrSettings { get; }

    /// <summary>
    ///     Gets a collection of client discovery modes that are allowed for this device server.
    /// </summary>
    /// <returns>Collection of client discovery modes</returns>
    ReadOnlyCollection<DiscoveryMode> GetAccessibleClientDiscModes(DeviceDiscoveryMethod method);
}
