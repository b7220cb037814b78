using System.CodeDom.Compiler;
using System.Text.Json.Serialization;

namespace AppService.Controllers;

/// <summary>
/// Audio Info
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class AudioMode
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public AudioMode()
    {
    }

    public AudioMode(int bitDepth, int channelNumber, int measuredSampleRate, int sampleRate)
    {
        BitDepth = bitDepth;
        SampleRate = sampleRate;
        ChannelNumber = channelNumber;
        MeasuredSampleRate = measuredSampleRate;
    }

    [JsonPropertyName("bitDepth")]
    public int BitDepth { get; init; }

    [JsonPropertyName("sampleRate")]
    public int SampleRate { get; init; }

    [JsonPropertyName("channelNumber")]
    public int ChannelNumber { get; init; }

    [JsonPropertyName("measuredSampleRate")]
    public int MeasuredSampleRate { get; init; }

    public override bool Equals(object? obj)
    {
        return obj is AudioMode other
            && BitDepth == other.BitDepth
            && SampleRate == other.SampleRate
            && ChannelNumber == other.ChannelNumber
            && MeasuredSampleRate == other.MeasuredSampleRate;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(BitDepth, SampleRate, ChannelNumber, MeasuredSampleRate);
    }
}
