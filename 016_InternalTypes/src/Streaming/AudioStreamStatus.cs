/*
 * Audio status record that extends the shared audio/video status with the sample data type, the
 * audio mode and a tracking clock.
 */
namespace InternalTypes.Streaming;
using InternalTypes.Signal;
using System.Diagnostics.CodeAnalysis;

public record AudioStreamStatus : AVStreamStatusBase
{
    /// <summary>
    /// Builds an idle placeholder: index 0, disabled, absent and unused, with zero bitrate, an
    /// all-zero audio mode and PCM data; SetsRequiredMembers lets callers write new() with no
    /// initializer.
    /// </summary>
    [SetsRequiredMembers]
    public AudioStreamStatus()
    {
        Index = 0;
        StreamType = StreamType.Audio;
        State = SignalState.Disabled;
        IsPresent = false;
        BitrateKbits = 0;
        StreamConnectionStatus = StreamConnectionStatus.Unused;
        AudioMode =
            new()
            {
                BitDepth = 0,
                ChannelNumber = 0,
                MeasuredSampleRate = 0,
                SampleRate = 0,
            };
        AudioDataType = AudioDataType.PCM;
        TrackingClock = 0;
    }

    /// <summary>
    /// Copy constructor for with-expressions, chaining through the audio/video base copy.
    /// </summary>
    [SetsRequiredMembers]
    protected AudioStreamStatus(
        AudioStreamStatus original)
        : base(original)
    {
        AudioDataType = original.AudioDataType;
        AudioMode = original.AudioMode;
        TrackingClock = original.TrackingClock;
    }

    public required AudioDataType AudioDataType { get; init; }

    public required AudioMode AudioMode { get; init; }

    /// <summary>
    /// Not required, so it stays 0 when an initializer omits it.
    /// </summary>
    public uint TrackingClock { get; init; }
}
