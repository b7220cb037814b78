/*
 * Immutable settings for device-discovery clients, tagged with a SignalR public name; the record
 * starts active, with an empty interface-name list.
 */
using System.Collections.Generic;
using SignalR.Attributes;

namespace InternalTypes.Discovery;

[SignalRPublicName("internal.settings.discovery.clients")]
public record DeviceDiscoverySettings : IDeviceDiscoveryClientSettings
{
    public List<string> AllowedNetworkInterfaceNames { get; init; } = new();
    
    /// <summary>
    /// Defaults to true, so discovery runs unless a sender turns it off.
    /// </summary>
    public bool               Active                 { get; init; } = true;
    
    public DiscoveryMode       Mode                  { get; init; }
    
    public DeviceDiscoveryMethod Method      { get; init; }
}
