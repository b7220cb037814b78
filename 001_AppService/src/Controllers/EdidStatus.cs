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
[SignalRPublicName("status.video.edid")]
public class EdidStatus : IEquatable<EdidStatus>
{
    [JsonPropertyName("info")]
    [System.ComponentModel.DataAnnotations.Required]
    public EdidInfo Info { get; init; } = new EdidInfo();

    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public EdidStatus()
    {
    }

    public EdidStatus(EdidInfo info, EdidSource source, int? videoConnectorId)
    {
        Source = source;
        Info = info;
        VideoConnectorId = videoConnectorId;
    }

    [JsonPropertyName("source")]
    public EdidSource Source { get; init; }

    [JsonPropertyName("videoConnectorId")]
    [System.ComponentModel.DataAnnotations.Range(0, 1)]
    public int? VideoConnectorId { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as EdidStatus);
    }

    public bool Equals(EdidStatus? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return Info == other.Info && Source == other.Source;
    }

    public override int GetHashCode()
    {
        return (Source, Source).GetHashCode();
    }

    public override string ToString()
    {
        System.Text.StringBuilder sb = new();
        sb.Append("{ ");
        sb.Append($"{nameof(Source)} = {Source}");
        sb.Append($"{nameof(Info)} = {Info}");
        sb.Append(" }");
        return sb.ToString();
    }
}
