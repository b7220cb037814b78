/*
 * Stream details record that adds the NMOS audio format, the audio mode and the packet time to the
 * base details.
 */
namespace InternalTypes.Streaming;
using InternalTypes.Nmos;
using InternalTypes.Signal;
using System.Diagnostics.CodeAnalysis;

public record AudioStreamDetails : StreamDetails
{
    public AudioStreamDetails()
    {
    }

    /// <summary>
    /// Copy constructor for with-expressions; base(original) runs first, then the three required
    /// audio members are copied.
    /// </summary>
    [SetsRequiredMembers]
    protected AudioStreamDetails(
        AudioStreamDetails original)
        : base(original)
    {
        AudioFormat = original.AudioFormat;
        AudioMode = original.AudioMode;
        PacketTime = original.PacketTime;
    }

    public required NmosAudioFormat AudioFormat { get; init; }

    public required AudioMode AudioMode { get; init; }

    public required double PacketTime { get; init; }
}
