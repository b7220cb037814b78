/*
 * Record pairing an audio data type with an audio mode; its parameterless constructor fills both
 * with PCM and zeroed mode values.
 */
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP.Types;

public record AudioInfo
{
    [SetsRequiredMembers]
    public AudioInfo()
    {
        AudioMode = new AudioMode { BitDepth = 00, ChannelNumber = 0, MeasuredSampleRate = 0, SampleRate = 0 };
        AudioDataType = AudioDataType.PCM;
    }

    public required AudioDataType AudioDataType { get; init; }

    public required AudioMode AudioMode { get; init; }
}
