using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using InternalTypes.Device;
using InternalTypes.Network;

namespace AppService.Network;

public interface INetworkSettingsManagerSetters
{
    /// <summary>
    ///     Sets the given interface network settings
    /// </summary>
    /// <param name="netParams"> The network interface settings to set. </param>
    /// <param name="interfaceName"> The name of the interface to change. </param>
    /// <returns> The success of this operation. </returns>
    Task<OperationOutcome> SetNetworkInterfaceSettingsAsync(EthernetInterfaceConfig netParams, string interfaceName);

    /// <summary>
    ///     Changes the network's hostname, updates exports.
    /// </summary>
    /// <param name="hostname">The new hostname for the device.</param>
    /// <returns>The success of this operation.</returns>
    Task<OperationOutcome> SetHostnameAsync(string hostname);

    /// <summary>
    /// Takes a list, so control can be enabled on more than one interface at once.
    /// </summary>
    Task<OperationOutcome> SetControlInterfacesAsync(List<string> interfaces);

    /// <summary>
    /// Replaces the IGMP control setting for the device.
    /// </summary>
    Task<OperationOutcome> SetIgmpAsync(IgmpControl controlSetting);
}
