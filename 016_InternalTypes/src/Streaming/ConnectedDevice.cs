// ReSharper disable CheckNamespace
namespace InternalTypes.Streaming;


/// <summary>
/// Uuid compares as an ordinal string, so case or format differences make devices unequal.
/// </summary>
public record ConnectedDevice
{
	public required string Uuid { get; init; }
}
