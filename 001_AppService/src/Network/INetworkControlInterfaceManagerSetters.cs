using InternalTypes.Device;
using InternalTypes.Network;

namespace AppService.Network;

public interface INetworkControlInterfaceManagerSetters
{
    /// <summary>
    ///     Sets the given NetworkConnector as the network to use for device control.
    /// </summary>
    /// <param name="controlNetworkConnector"> The network connector information to use for device control. </param>
    /// <returns> The status of this operation. </returns>
    OperationOutcome DispatchSetControlInterface(NetworkConnector controlNetworkConnector);
}
