/*
 * Immutable description of one server endpoint. Every property is required, so the compiler
 * rejects any object initializer that omits one.
 */
namespace ConvertIP.Types;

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
