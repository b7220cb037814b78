/*
 * Record holding bit depth, sample rates and channel count as unsigned values.
 */
using System.Diagnostics.CodeAnalysis;

namespace ConvertIP.Types;

public record AudioMode
{
    /// <summary>
    /// Lets new AudioMode() compile without setting each required member; all four then start at
    /// zero, and an initializer can still override any of them.
    /// </summary>
    [SetsRequiredMembers]
    public AudioMode()
    {
        BitDepth = 00;
        ChannelNumber = 0;
        SampleRate = 0;
        MeasuredSampleRate = 0;
    }

    public required uint BitDepth { get; init; }

    public required uint SampleRate { get; init; }

    public required uint ChannelNumber { get; init; }

    public required uint MeasuredSampleRate { get; init; }
}
