using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

/// <summary>
/// Video Info
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("info.video.connector")]
public class VideoConnectorInfo : IEquatable<VideoConnectorInfo>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public VideoConnectorInfo()
    {
    }

    public VideoConnectorInfo(IoConnectorDirection direction, int id, string label, VideoConnectorType type)
    {
        Id = id;
        Type = type;
        Direction = direction;
        Label = label;
    }

    [JsonPropertyName("id")]
    [System.ComponentModel.DataAnnotations.Range(0, 1)]
    public int Id { get; init; }

    [JsonPropertyName("type")]
    public VideoConnectorType Type { get; init; }

    [JsonPropertyName("direction")]
    public IoConnectorDirection Direction { get; init; }

    [JsonPropertyName("label")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string Label { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as VideoConnectorInfo);
    }

    public bool Equals(VideoConnectorInfo? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return Id == other.Id
            && Label == other.Label
            && Direction == other.Direction
            && Type == other.Type;
    }

    public override int GetHashCode()
    {
        return (Id, Type, Direction, Label).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(Id)} = {Id}, {nameof(Type)} = {Type}, {nameof(Direction)} = {Direction}, {nameof(Label)} = {Label} }}";
    }
}
