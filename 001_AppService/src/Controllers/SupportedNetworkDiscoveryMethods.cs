using FrameworkExt;
using System.Text.Json.Serialization;

namespace AppService.Controllers;

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class SupportedNetworkDiscoveryMethods : System.Collections.ObjectModel.Collection<NetworkDiscoveryMethod>, IEquatable<SupportedNetworkDiscoveryMethods>
{
    [JsonConstructor]
    public SupportedNetworkDiscoveryMethods()
    {
    }

    public override bool Equals(object? other)
    {
        return Equals(other as SupportedNetworkDiscoveryMethods);
    }

    public bool Equals(SupportedNetworkDiscoveryMethods? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return this.ContentEqual(other);
    }

    public override int GetHashCode()
    {
        var hcb = new HashCodeBuilder(521);
        hcb.Add(this);
        return hcb.Hash;
    }

    public override string ToString()
    {
        return $"{{ [{string.Join('.', this)}] }}";
    }
}
