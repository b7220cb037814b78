using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class SourcesSettings : System.Collections.Generic.Dictionary<string, SourceSettings>, IEquatable<SourcesSettings>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public SourcesSettings()
    {
    }

    public override bool Equals(object? other)
    {
        return Equals(other as SourcesSettings);
    }

    public bool Equals(SourcesSettings? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return this.CompareDictionaries(other);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ [{string.Join('.', this.Select(pair => $"[{pair.Key}] = {pair.Value}"))}] }}";
    }
}
