using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
///     Interface for the USB Provider. This interface is used to both configure the service and perform
///     internal USB management functionality.
/// </summary>
public interface IUsbProvider
{
    /// <summary>
    ///     Gets the configuration for the USB Provider.
    /// </summary>
    UsbProviderConfigurations Configurations { get; }

    /// <summary>
    ///     Initialize the USB Provider.
    ///     For cache to work, we need to set the configurations outside for each test.
    /// </summary>
    OperationOutcome Init();
}
