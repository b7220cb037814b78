using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
[SignalRPublicName("info.sources")]
public class SourceInfo : IEquatable<SourceInfo>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public SourceInfo()
    {
    }

    public SourceInfo(List<SourceContactInfo> contacts, string deviceLabel, string hostName, bool? isConnected, SourceType sourceType, string uuid)
    {
        SourceType = sourceType;
        HostName = hostName;
        DeviceLabel = deviceLabel;
        Uuid = uuid;
        IsConnected = isConnected;
        Contacts = contacts;
    }

    [JsonPropertyName("sourceType")]
    public SourceType SourceType { get; init; }

    [JsonPropertyName("hostName")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string HostName { get; init; }

    [JsonPropertyName("deviceLabel")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string DeviceLabel { get; init; }

    [JsonPropertyName("uuid")]
    [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
    public string Uuid { get; init; }

    [JsonPropertyName("isConnected")]
    public bool? IsConnected { get; init; }

    [JsonPropertyName("contacts")]
    public List<SourceContactInfo> Contacts { get; init; }

    public override bool Equals(object? other)
    {
        return Equals(other as SourceInfo);
    }

    public bool Equals(SourceInfo? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(other, this))
        {
            return true;
        }

        return Uuid == other.Uuid
            && IsConnected == other.IsConnected
            && SourceType == other.SourceType
            && HostName == other.HostName
            && DeviceLabel == other.DeviceLabel
            && Contacts.ContentEqual(other.Contacts);
    }

    public override int GetHashCode()
    {
        return (Uuid, SourceType, HostName, DeviceLabel, IsConnected).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(Uuid)} = {Uuid}, {nameof(DeviceLabel)} = {DeviceLabel}, {nameof(HostName)} = {HostName}, {nameof(SourceType)} = {SourceType}, {nameof(IsConnected)} = {IsConnected}, {nameof(Contacts)} = [{string.Join(',', Contacts ?? Enumerable.Empty<SourceContactInfo>())}] }}";
    }
}

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class SourcesInfo : System.Collections.ObjectModel.Collection<SourceInfo>, IEquatable<SourcesInfo>
{
    /// <summary>
    /// Parameterless constructor for de-serialization only
    /// </summary>
    [JsonConstructor]
    public SourcesInfo()
    {
    }

    public override bool Equals(object? other)
    {
        return Equals(other as SourcesInfo);
    }

    public bool Equals(SourcesInfo? other)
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
        return Count.GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ [{string.Join('.', this)}] }}";
    }
}
