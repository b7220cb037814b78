using System.Runtime.CompilerServices;

namespace AppService.Network;

/// <summary>
/// Model that contains the DHCP override settings of a network interface
/// </summary>
public sealed record DhcpOverrides
{
    /// <summary>
    /// Gets whether or not to use NTP servers that are provided
    /// by the interface based off of the configuration (on unless set, as in netplan)
    /// </summary>
    public bool UseNtp
    { get; init; } = true;

    /// <summary>
    /// Gets whether or not to use DNS servers that are provided
    /// by the interface based off of the configuration
    /// </summary>
    public bool UseDns
    { get; init; }

    /// <summary>
    /// Gets whether or not to use domains provided by the interface
    /// based off of the configuration
    /// </summary>
    public bool UseDomains
    { get; init; }

    /// <summary>
    /// Gets a metric added to the metric provided in the interface
    /// configuration
    /// </summary>
    public uint RouteMetric
    { get; init; }
}
