using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using InternalTypes.Discovery;

namespace AppService.NetworkDiscoverySettings;

/// <summary>
///     Network connection discovery settings data.
/// </summary>
public record NetworkDiscoverySettingsData
{
    /// <summary>
    ///     The MDNS device discovery settings.
    /// </summary>
    [Required]
    public DeviceDiscoverySettings MdnsSettings { get; init; } = new();

    /// <summary>
    ///     The LLMNR device discovery settings.
    /// </summary>
    [Required]
    public DeviceDiscoverySettings LlmnrSettings { get; init; } = new();

    /// <summary>
    ///     Determines if the given network discovery data represents default settings.
    /// </summary>
    public bool IsDefault()
    {
        // True when either protocol uses the default method, so customizing only one still counts
        // as default. False only when both mDNS and LLMNR use a non-default method.
        return MdnsSettings.Method == DeviceDiscoveryMethod.Unknown ||
               LlmnrSettings.Method == DeviceDiscoveryMethod.Unknown;
    }
}
