// ReSharper disable CheckNamespace
namespace InternalTypes.Streaming;


/// <summary>
/// Abstract, so only derived records are created, and every required member must be set in the
/// object initializer.
/// </summary>
public abstract record StreamDetails
{
	public required string SdpUrl { get; init; }
	public required string Source { get; init; }
	public required string Destination { get; init; }
	public required int DestinationPort { get; init; }
	public required string RedundancySource { get; init; }
	public required string RedundancyDestination { get; init; }
	public required int RedundancyDestinationPort { get; init; }
	public required int RtpPayloadType { get; init; }
	public required bool IsRedundancyEnabled { get; init; }
	public required bool IsIpmxMode { get; init; }
	public required int LinkOffset { get; init; }
	public required StreamPrivacyData PrivacyData { get; init; }


	public bool IsSourceIPAddressValid()
	{
		return Source.Trim() != "0.0.0.0";
	}
}
