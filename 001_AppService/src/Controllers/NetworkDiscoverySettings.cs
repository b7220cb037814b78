using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("settings.discovery.clients")]
public class NetworkDiscoverySettings : IEquatable<NetworkDiscoverySettings>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public NetworkDiscoverySettings()
    {
    }

    public NetworkDiscoverySettings(NetworkDiscoveryMethod method, NetworkDiscoveryMode mode)
    {
        Method = method;
        Mode = mode;
    }

    [JsonPropertyName("method")]
    public NetworkDiscoveryMethod Method { get; init; }

    [JsonPropertyName("mode")]
    public NetworkDiscoveryMode Mode { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as NetworkDiscoverySettings);
    }

    public bool Equals(NetworkDiscoverySettings? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return Method == other.Method
            && Mode == other.Mode;
    }

    public override int GetHashCode()
    {
        var hcb = new HashCodeBuilder(521);
        hcb.Add(Mode);
        return hcb.Hash;
    }

    public override string ToString()
    {
        return $"{{ {nameof(Method)} = {Method}, {nameof(Mode)} = {Mode} }}";
    }
}
