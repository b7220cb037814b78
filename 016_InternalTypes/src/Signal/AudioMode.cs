namespace InternalTypes.Signal;

/// <summary>
/// <para>Describes the operating mode for an audio signal.</para>
/// </summary>
public record AudioMode
{
    /// <summary>
    /// <para>Bit depth used to encode audio data.</para>
    /// </summary>
    public required uint BitDepth { get; init; }

    /// <summary>
    /// <para>The number of samples per second (per channel) used in signals with this mode.</para>
    /// </summary>
    public required uint SampleRate { get; init; }

    /// <summary>
    /// <para>The number of channels present in signals characterized by this mode.</para>
    /// </summary>
    public required uint ChannelNumber { get; init; }

    /// <summary>
    /// <para>The measured sample rate produced by this signal, expressed in samples per second.</para>
    /// </summary>
    public required uint MeasuredSampleRate { get; init; }
}
