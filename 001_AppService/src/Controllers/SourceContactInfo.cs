using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class SourceContactInfo : IEquatable<SourceContactInfo>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public SourceContactInfo()
    {
    }

    public SourceContactInfo(string contactAddress, DateTimeOffset? lastContactTime)
    {
        ContactAddress = contactAddress;
        LastContactTime = lastContactTime;
    }

    /// <summary>
    /// The sources contact address
    /// </summary>
    [JsonPropertyName("contactAddress")]
    public string ContactAddress { get; init; }

    /// <summary>
    /// The last contact time
    /// </summary>
    [JsonPropertyName("lastContactTime")]
    public DateTimeOffset? LastContactTime { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as SourceContactInfo);
    }

    public bool Equals(SourceContactInfo? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        int threasholdMilliseconds = 5000;
        bool isLatencyInThreashold = Math.Abs((LastContactTime.GetValueOrDefault() - other.LastContactTime.GetValueOrDefault()).TotalMilliseconds) <= threasholdMilliseconds;

        return ContactAddress == other.ContactAddress && isLatencyInThreashold;
    }

    public override int GetHashCode()
    {
        return ContactAddress?.GetHashCode() ?? 0;
    }

    public override string ToString()
    {
        return $"{{ {nameof(ContactAddress)} = {ContactAddress}, {nameof(LastContactTime)} = {LastContactTime} }}";
    }
}
