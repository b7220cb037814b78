using System.CodeDom.Compiler;
using System.Text;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

/// <summary>
/// Web Interface Connection Settings
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("settings.connection")]
public class ConnectionSettings : IEquatable<ConnectionSettings>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public ConnectionSettings()
    {
    }

    public ConnectionSettings(AutoConnectionSettings autoSource, ConnectionType connectionType)
    {
        ConnectionType = connectionType;
        AutoSource = autoSource;
    }

    [JsonPropertyName("connectionType")]
    public ConnectionType ConnectionType { get; init; }

    [JsonPropertyName("autoSource")]
    public AutoConnectionSettings AutoSource { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as ConnectionSettings);
    }

    public bool Equals(ConnectionSettings? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        bool equals = ConnectionType == other.ConnectionType;

        if (equals && ConnectionType == ConnectionType.Auto)
        {
            equals = object.Equals(AutoSource, other.AutoSource);
        }

        return equals;
    }

    public override int GetHashCode()
    {
        var hcb = new HashCodeBuilder(521);

        hcb.Add(ConnectionType);

        if (ConnectionType == ConnectionType.Auto)
        {
            hcb.Add(AutoSource);
        }

        return hcb.Hash;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append($"{{ {nameof(ConnectionType)} = {ConnectionType}");

        if (ConnectionType == ConnectionType.Auto)
        {
            sb.Append($", {nameof(AutoSource)} = {AutoSource}");
        }

        sb.Append(" }");

        return sb.ToString();
    }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class AutoConnectionSettings : IEquatable<AutoConnectionSettings>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public AutoConnectionSettings()
    {
    }

    /// <param name="sourceId">The last connected unique source id</param>
    public AutoConnectionSettings(string sourceId)
    {
        SourceId = sourceId;
    }

    /// <summary>
    /// The last connected unique source identifier, can be empty when there's no connection history
    /// </summary>
    [JsonPropertyName("sourceId")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string SourceId { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as AutoConnectionSettings);
    }

    public bool Equals(AutoConnectionSettings? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return SourceId == other.SourceId;
    }

    public override int GetHashCode()
    {
        return SourceId?.GetHashCode() ?? 0;
    }

    public override string ToString()
    {
        return $"{{ {nameof(SourceId)} = {SourceId}}}";
    }
}
