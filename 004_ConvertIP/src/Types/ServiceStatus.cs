/*
 * Immutable service status entry carrying a code, two integer parameters, a string parameter and a
 * description; every property must be set at creation.
 */
namespace ConvertIP.Types;

public record ServiceStatus
{
    public required int Id { get; init; }
    public required long Timestamp { get; init; }
    public required ServiceType Service { get; init; }
    public required int Code { get; init; }
    public required int Param0 { get; init; }
    public required int Param1 { get; init; }
    public required string ParamStr { get; init; }
    public required string Description { get; init; }
}
