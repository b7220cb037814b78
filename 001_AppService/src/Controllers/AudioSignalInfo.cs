using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

/// <summary>
/// Audio Info
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("status.audiosignal")]
public class AudioSignalInfo : IEquatable<AudioSignalInfo>
{
    [JsonPropertyName("audioInfo")]
    [System.ComponentModel.DataAnnotations.Required]
    public AudioInfo AudioInfo { get; init; } = new AudioInfo();

    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public AudioSignalInfo()
    {
    }

    public AudioSignalInfo(int audioIndex, AudioInfo audioInfo)
    {
        AudioIndex = audioIndex;
        AudioInfo = audioInfo;
    }

    [JsonPropertyName("audioIndex")]
    public int AudioIndex { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as AudioSignalInfo);
    }

    public bool Equals(AudioSignalInfo? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return AudioIndex == other.AudioIndex
            && Equals(AudioInfo, other.AudioInfo);
    }

    public override int GetHashCode()
    {
        return (AudioIndex, AudioInfo).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(AudioIndex)} = {AudioIndex}, {nameof(AudioInfo)} = {AudioInfo} }}";
    }
}

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class AudioInfo
{
    [JsonPropertyName("audioMode")]
    [System.ComponentModel.DataAnnotations.Required]
    public AudioMode AudioMode { get; init; } = new AudioMode();

    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public AudioInfo()
    {
    }

    public AudioInfo(AudioDataType audioDataType, AudioMode audioMode)
    {
        AudioDataType = audioDataType;
        AudioMode = audioMode;
    }

    [JsonPropertyName("audioDataType")]
    public AudioDataType AudioDataType { get; init; }

    public override bool Equals(object? obj)
    {
        return obj is AudioInfo other
            && Equals(AudioDataType, other.AudioDataType)
            && Equals(AudioMode, other.AudioMode);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(AudioDataType, AudioMode);
    }
}
