using System.CodeDom.Compiler;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

/// <summary>
/// Video Details State
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("status.video.connector")]
public class VideoConnectorStatus : IEquatable<VideoConnectorStatus>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public VideoConnectorStatus()
    {
    }

    public VideoConnectorStatus(int id, VideoConnectorState state)
    {
        Id = id;
        State = state;
    }

    [JsonPropertyName("id")]
    [System.ComponentModel.DataAnnotations.Range(0, 1)]
    public int Id { get; init; }

    [JsonPropertyName("state")]
    public VideoConnectorState State { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as VideoConnectorStatus);
    }

    public bool Equals(VideoConnectorStatus? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return Id == other.Id && State == other.State;
    }

    public override int GetHashCode()
    {
        return (Id, State).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(Id)} = {Id}, {nameof(State)} = {State} }}";
    }
}
