/*
 * Audio stream status whose default constructor sets its own and inherited members to idle values:
 * disabled, absent, unused connection, zero bitrate and index, and PCM with a zeroed mode.
 */
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP.Types;

public record AudioStreamStatus : AVStreamStatusBase
{
    [SetsRequiredMembers]
    public AudioStreamStatus()
    {
        Index = 0;
        StreamType = StreamType.Audio;
        State = SignalState.Disabled;
        IsPresent = false;
        BitrateKbits = 0;
        StreamConnectionStatus = StreamConnectionStatus.Unused;
        AudioMode = new AudioMode { BitDepth = 00, ChannelNumber = 0, MeasuredSampleRate = 0, SampleRate = 0 };
        AudioDataType = AudioDataType.PCM;
        TrackingClock = 0;
    }

    public required AudioDataType AudioDataType { get; init; }

    public required AudioMode AudioMode { get; init; }

    /// <summary>
    /// Optional, unlike the other members; it stays 0 unless an initializer sets it.
    /// </summary>
    public uint TrackingClock { get; init; }
}
