
// ReSharper disable CheckNamespace
namespace InternalTypes.Streaming;


public record StreamConnectionBase
{
	public required StreamType StreamType { get; init; }
	public required int Index { get; init; }
	/// <summary>
	/// This is not required, so it takes the enum's default value when it is left out of the
	/// initializer.
	/// </summary>
	public StreamConnectionStatus StreamConnectionStatus { get; init; }
}
