using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
/// Interface for the single configuration builder. This interface is used to configure the service
/// the return OperationOutcome will be Success even if an error occurred, because we will using the default config.
/// </summary>
public interface IUsbProviderConfigurationsSingletonBuilder
{
    /// <summary>
    /// Build configurations from providers.
    /// </summary>
    /// <param name="configurations"> Loaded usb configurations. </param>
    /// <returns> Operation Outcome. </returns>
    OperationOutcome Build(out UsbProviderConfigurations configurations);
}
