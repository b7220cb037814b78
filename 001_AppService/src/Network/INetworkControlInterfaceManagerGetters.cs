/*
 * Exposes the network connector currently set as the control interface.
 */
using InternalTypes.Network;

namespace AppService.Network;

public interface INetworkControlInterfaceManagerGetters
{
    NetworkConnector ControlInterface { get; }
}
