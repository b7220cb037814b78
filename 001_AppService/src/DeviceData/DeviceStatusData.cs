using InternalTypes.Device;

namespace AppService.DeviceData;

/// <summary>
/// Represents a data record with all the device status info.
/// </summary>
public record DeviceStatusData
{
    /// <summary>
    /// Gets how a device is currently working.
    /// </summary>
    internal OperationalMode OperationalMode { get; init; } = OperationalMode.Idle;

    /// <summary>
    /// Gets the R5F operating temperature in Celsius degrees.
    /// </summary>
    internal int R5TemperatureInCelsius { get; init; }

    /// <summary>
    /// Gets the SFP1 temperature in Celsius degrees.
    /// </summary>
    internal int Sfp1TemperatureInCelsius { get; init; }

    /// <summary>
    /// Gets the SFP2 temperature in Celsius degrees.
    /// </summary>
    internal int Sfp2TemperatureInCelsius { get; init; }
}
