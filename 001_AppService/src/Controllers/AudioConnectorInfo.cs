using System.CodeDom.Compiler;
using System.Text.Json.Serialization;

namespace AppService.Controllers;

/// <summary>
/// Audio Info
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class AudioConnectorInfo
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public AudioConnectorInfo()
    {
    }

    public AudioConnectorInfo(IoConnectorDirection? direction, int? id, string label, AudioConnectorType? type)
    {
        Id = id;
        Type = type;
        Direction = direction;
        Label = label;
    }

    [JsonPropertyName("id")]
    [System.ComponentModel.DataAnnotations.Range(0, 4)]
    public int? Id { get; init; }

    [JsonPropertyName("type")]
    public AudioConnectorType? Type { get; init; }

    [JsonPropertyName("direction")]
    public IoConnectorDirection? Direction { get; init; }

    [JsonPropertyName("label")]
    public string Label { get; init; }
}
