/*
 * Adds a required audio format, audio mode and float packet time to the base stream details.
 */
namespace ConvertIP.Types;

public record AudioStreamDetails : BaseStreamDetails
{
    public required NmosAudioFormat AudioFormat { get; init; }

    public required AudioMode AudioMode { get; init; }

    public required float PacketTime { get; init; }
}
