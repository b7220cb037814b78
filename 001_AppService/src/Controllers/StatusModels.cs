namespace AppService.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Text.Json.Serialization;
    using FrameworkExt;
    using SignalR.Attributes;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CompleteAppApiVersion
    {
        [JsonConstructor]
        public CompleteAppApiVersion()
        {
        }

        public CompleteAppApiVersion(string detailedVersion, string majorVersion)
        {
            MajorVersion = majorVersion;
            DetailedVersion = detailedVersion;
        }

        [JsonPropertyName("majorVersion")]
        [Required(AllowEmptyStrings = true)]
        public string MajorVersion { get; init; }

        [JsonPropertyName("detailedVersion")]
        [Required(AllowEmptyStrings = true)]
        public string DetailedVersion { get; init; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllAppApiVersions : Collection<AppApiVersion>
    {
        [JsonConstructor]
        public AllAppApiVersions()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ApiPaths : Collection<string>
    {
        [JsonConstructor]
        public ApiPaths()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.buttons")]
    public class HardwareButtons : IEquatable<HardwareButtons>
    {
        [JsonConstructor]
        public HardwareButtons()
        {
        }

        public HardwareButtons(ButtonLock buttonsLock)
        {
            ButtonsLock = buttonsLock;
        }

        [JsonPropertyName("buttonsLock")]
        public ButtonLock ButtonsLock { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as HardwareButtons);
        }

        public bool Equals(HardwareButtons other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return ButtonsLock == other.ButtonsLock;
        }

        public override int GetHashCode()
        {
            return ButtonsLock.GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ ButtonsLock = {ButtonsLock} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LocateDevice : IEquatable<LocateDevice>
    {
        [JsonConstructor]
        public LocateDevice()
        {
        }

        public LocateDevice(bool enable)
        {
            Enable = enable;
        }

        [JsonPropertyName("enable")]
        public bool Enable { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as LocateDevice);
        }

        public bool Equals(LocateDevice other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return Enable == other.Enable;
        }

        public override int GetHashCode()
        {
            return Enable.GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ Enable = {Enable} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("status.temperature")]
    public class DeviceTemperature : Dictionary<string, Int32>, IEquatable<DeviceTemperature>
    {
        /// <summary>
        /// Default constructor for DeviceTemperature.
        /// </summary>
        [JsonConstructor]
        public DeviceTemperature()
        {
        }

        /// <summary>
        /// Copy constructor for DeviceTemperature.
        /// </summary>
        /// <param name="other">Dictionary whose entries are copied.</param>
        public DeviceTemperature(IDictionary<string, Int32> other)
        {
            DictionaryHelper.AddRange<string, Int32>(this, other);
        }

        public override bool Equals(object other)
        {
            return Equals(other as DeviceTemperature);
        }

        public bool Equals(DeviceTemperature other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return DictionaryHelper.CompareDictionaries<string, Int32>(this, other, null, null);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return "{ [" + string.Join(", ", this.Select(pair => $"[{pair.Key}] = {pair.Value}")) + "] }";
        }
    }
}

namespace AppService.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Text.Json.Serialization;
    using SignalR.Attributes;

    /// <summary>
    /// Device identity block.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.identity")]
    public class DeviceIdentity : IEquatable<DeviceIdentity>
    {
        [JsonConstructor]
        public DeviceIdentity()
        {
        }

        public DeviceIdentity(string description, string label)
        {
            Label = label;
            Description = description;
        }

        [JsonPropertyName("label")]
        [Required(AllowEmptyStrings = true)]
        public string Label { get; init; }

        [JsonPropertyName("description")]
        [Required(AllowEmptyStrings = true)]
        public string Description { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as DeviceIdentity);
        }

        public bool Equals(DeviceIdentity other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(other, this))
            {
                return true;
            }

            return Label == other.Label && Description == other.Description;
        }

        public override int GetHashCode()
        {
            return (Label, Description).GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ Label = {Label}, Description = '{Description}' }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class R5Status
    {
        [JsonPropertyName("registryServer")]
        [Required]
        public R5ServerStatus RegistryServer { get; init; } = new R5ServerStatus();

        [JsonPropertyName("servicesStatus")]
        [Required]
        public List<R5ServiceStatus> ServicesStatus { get; init; } = new List<R5ServiceStatus>();

        [JsonConstructor]
        public R5Status()
        {
        }

        public R5Status(bool isNmosResourcesRegistered, R5ServerStatus registryServer, int reserved, List<R5ServiceStatus> servicesStatus)
        {
            IsNmosResourcesRegistered = isNmosResourcesRegistered;
            Reserved = reserved;
            RegistryServer = registryServer;
            ServicesStatus = servicesStatus;
        }

        [JsonPropertyName("isNmosResourcesRegistered")]
        public bool IsNmosResourcesRegistered { get; init; }

        [JsonPropertyName("reserved")]
        public int Reserved { get; init; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class R5ServiceStatus
    {
        [JsonConstructor]
        public R5ServiceStatus()
        {
        }

        public R5ServiceStatus(int code, string description, int id, int param0, int param1, string paramStr, R5ServiceStatusService service, long timestamp)
        {
            Id = id;
            Timestamp = timestamp;
            Service = service;
            Code = code;
            Param0 = param0;
            Param1 = param1;
            ParamStr = paramStr;
            Description = description;
        }

        [JsonPropertyName("id")]
        public int Id { get; init; }

        [JsonPropertyName("timestamp")]
        public long Timestamp { get; init; }

        [JsonPropertyName("service")]
        public R5ServiceStatusService Service { get; init; }

        [JsonPropertyName("code")]
        public int Code { get; init; }

        [JsonPropertyName("param0")]
        public int Param0 { get; init; }

        [JsonPropertyName("param1")]
        public int Param1 { get; init; }

        [JsonPropertyName("paramStr")]
        [Required(AllowEmptyStrings = true)]
        public string ParamStr { get; init; }

        [JsonPropertyName("description")]
        [Required(AllowEmptyStrings = true)]
        public string Description { get; init; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class R5ServerStatus
    {
        [JsonConstructor]
        public R5ServerStatus()
        {
        }

        public R5ServerStatus(string host, bool isClientServerRole, bool isIPv6, bool isSecured, string name, int port, int priority, R5ServerStatusSelectPrivateKey selectPrivateKey)
        {
            Name = name;
            Host = host;
            IsIPv6 = isIPv6;
            Port = port;
            IsSecured = isSecured;
            SelectPrivateKey = selectPrivateKey;
            IsClientServerRole = isClientServerRole;
            Priority = priority;
        }

        [JsonPropertyName("name")]
        [Required(AllowEmptyStrings = true)]
        public string Name { get; init; }

        [JsonPropertyName("host")]
        [Required(AllowEmptyStrings = true)]
        public string Host { get; init; }

        [JsonPropertyName("isIPv6")]
        public bool IsIPv6 { get; init; }

        [JsonPropertyName("port")]
        [Range(0, 65535)]
        public int Port { get; init; }

        [JsonPropertyName("isSecured")]
        public bool IsSecured { get; init; }

        [JsonPropertyName("selectPrivateKey")]
        public R5ServerStatusSelectPrivateKey SelectPrivateKey { get; init; }

        [JsonPropertyName("isClientServerRole")]
        public bool IsClientServerRole { get; init; }

        [JsonPropertyName("priority")]
        [Range(0, 65535)]
        public int Priority { get; init; }
    }
}
