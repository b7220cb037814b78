using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("settings.sources")]
public class SourceSettings : IEquatable<SourceSettings>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public SourceSettings()
    {
    }

    public SourceSettings(bool isAllowed, string sourceId)
    {
        SourceId = sourceId;
        IsAllowed = isAllowed;
    }

    [JsonPropertyName("sourceId")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string SourceId { get; init; }

    [JsonPropertyName("isAllowed")]
    public bool IsAllowed { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as SourceSettings);
    }

    public bool Equals(SourceSettings? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return IsAllowed == other.IsAllowed;
    }

    public override int GetHashCode()
    {
        return IsAllowed.GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(IsAllowed)} = {IsAllowed} }} ";
    }
}
