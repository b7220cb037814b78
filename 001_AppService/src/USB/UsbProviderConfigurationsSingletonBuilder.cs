using InternalTypes.Device;
using InternalTypes.Network;

namespace AppService.USB;

/// <summary>
/// The one USB configuration both providers serve with: the media interface that carries USB (the
/// host side of SFP1, where the receiver connection manager also takes its USB address) and the
/// USB-over-IP server port.
/// </summary>
public class UsbProviderConfigurationsSingletonBuilder : IUsbProviderConfigurationsSingletonBuilder
{
    /// <summary>
    /// The registered USB/IP port.
    /// </summary>
    public const uint DefaultServerPort = 3240;

    private static readonly UsbProviderConfigurations Configurations = new()
    {
        EthernetInterfaceName = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(NetworkConnector.SFP1)
            .FirstOrDefault(NetworkConnectorUtils.IsNotR5InterfaceId),
        ServerPort = DefaultServerPort,
    };

    public OperationOutcome Build(out UsbProviderConfigurations configurations)
    {
        configurations = Configurations;
        return OperationOutcome.Success;
    }
}
