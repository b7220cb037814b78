using System.Diagnostics.CodeAnalysis;
using InternalTypes.Signal;

namespace InternalTypes.Signal;

/// <summary>
/// <para>Descriptor for an audio signal.</para>
/// </summary>
public record AudioInfo
{
    /// <summary>
    /// SetsRequiredMembers lets callers write new AudioInfo() with no initializer, so this
    /// constructor must assign every required property itself.
    /// </summary>
    [SetsRequiredMembers]
    public AudioInfo()
    {
        AudioMode = new AudioMode()
        {
            BitDepth = 0,
            ChannelNumber = 0,
            MeasuredSampleRate = 0,
            SampleRate = 0
        };
        AudioDataType = AudioDataType.PCM;
    }

    /// <summary>
    /// Data type of this signal.
    /// </summary>
    public required AudioDataType AudioDataType { get; init; }

    /// <summary>
    /// Mode of this signal.
    /// </summary>
    public required AudioMode AudioMode { get; init; }
}
