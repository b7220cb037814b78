/*
 * Describes one server endpoint: name, host and port, IPv6 and security flags, key selection,
 * client-server role and priority, all required at creation.
 */
namespace InternalTypes.Diagnostics;

public record ServerStatus
{
    public required string Name { get; init; }
    public required string Host { get; init; }
    public required bool IsIPv6 { get; init; }
    public required int Port { get; init; }
    public required bool IsSecured { get; init; }
    public required SelectPrivateKey SelectPrivateKey { get; init; }
    public required bool IsClientServerRole { get; init; }
    public required int Priority { get; init; }
}
