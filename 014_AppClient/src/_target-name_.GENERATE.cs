namespace AppClient {

#pragma warning disable CS1591

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NetworkConnectorStatusWithInterfaceIds
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public NetworkConnectorStatusWithInterfaceIds()
        {
        }
    
        /// <summary>Status of all network connectors and their network interfaces.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        public NetworkConnectorStatus Status { get; set; } = default!;
    
        [System.Text.Json.Serialization.JsonPropertyName("interfaceIds")]
        public System.Collections.Generic.ICollection<System.String> InterfaceIds { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static NetworkConnectorStatusWithInterfaceIds FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<NetworkConnectorStatusWithInterfaceIds>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NetworkConnectorStatusDetails
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public NetworkConnectorStatusDetails()
        {
        }
    
        /// <summary>Status of the network connector hardware</summary>
        [System.Text.Json.Serialization.JsonPropertyName("connectorStatus")]
        public NetworkConnectorStatus ConnectorStatus { get; set; } = default!;
    
        /// <summary>Status details of the network interfaces</summary>
        [System.Text.Json.Serialization.JsonPropertyName("interfaces")]
        public System.Collections.Generic.IDictionary<System.String, NetworkInterfaceStatus> Interfaces { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static NetworkConnectorStatusDetails FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<NetworkConnectorStatusDetails>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SupportedNetworkDiscoveryMode : System.Collections.ObjectModel.Collection<NetworkDiscoveryMode>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public SupportedNetworkDiscoveryMode()
        {
        }
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static SupportedNetworkDiscoveryMode FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<SupportedNetworkDiscoveryMode>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SupportedNetworkDiscoveryMethods : System.Collections.ObjectModel.Collection<NetworkDiscoveryMethod>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public SupportedNetworkDiscoveryMethods()
        {
        }
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static SupportedNetworkDiscoveryMethods FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<SupportedNetworkDiscoveryMethods>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NetworkDiscoverySettings
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public NetworkDiscoverySettings()
        {
        }
    
        /// <summary>Method to discover other devices in the network.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("method")]
        public NetworkDiscoveryMethod Method { get; set; } = default!;
    
        /// <summary>Discovery mode of a network connector.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("mode")]
        public NetworkDiscoveryMode Mode { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static NetworkDiscoverySettings FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<NetworkDiscoverySettings>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoConnectorInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public VideoConnectorInfo()
        {
        }
    
        /// <summary>Connector identifier</summary>
        [System.ComponentModel.DataAnnotations.Range(0, 1)]
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public System.Int32 Id { get; set; } = default!;
    
        /// <summary>Type of physical connector</summary>
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public VideoConnectorType Type { get; set; } = default!;
    
        /// <summary>Direction of the physical connector</summary>
        [System.Text.Json.Serialization.JsonPropertyName("direction")]
        public IoConnectorDirection Direction { get; set; } = default!;
    
        /// <summary>Descriptive label for the connector</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("label")]
        public System.String Label { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static VideoConnectorInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<VideoConnectorInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoConnectorStatus
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public VideoConnectorStatus()
        {
        }
    
        /// <summary>ConnectorIdentifier for the status</summary>
        [System.ComponentModel.DataAnnotations.Range(0, 1)]
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public System.Int32 Id { get; set; } = default!;
    
        /// <summary>Current state of the video connector</summary>
        [System.Text.Json.Serialization.JsonPropertyName("state")]
        public VideoConnectorState State { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static VideoConnectorStatus FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<VideoConnectorStatus>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EdidStatus
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public EdidStatus()
        {
        }
    
        /// <summary>The published EDID info. Null when unpublish</summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.Text.Json.Serialization.JsonPropertyName("info")]
        public EdidInfo Info { get; set; } = new EdidInfo();
    
        [System.Text.Json.Serialization.JsonPropertyName("source")]
        public EdidSource Source { get; set; } = default!;
    
        /// <summary>The video connector ID when source is IoConnector or unavailable</summary>
        [System.ComponentModel.DataAnnotations.Range(0, 1)]
        [System.Text.Json.Serialization.JsonPropertyName("videoConnectorId")]
        public System.Nullable<System.Int32> VideoConnectorId { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static EdidStatus FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<EdidStatus>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public VideoInfo()
        {
        }
    
        /// <summary>Describes the resolution and refresh-rate.</summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.Text.Json.Serialization.JsonPropertyName("videoMode")]
        public VideoMode VideoMode { get; set; } = new VideoMode();
    
        /// <summary>Describes the pixel format.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("pixelFormat")]
        public PixelFormat PixelFormat { get; set; } = default!;
    
        [System.Text.Json.Serialization.JsonPropertyName("resolutionScan")]
        public ResolutionScan ResolutionScan { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static VideoInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<VideoInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoMode
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public VideoMode()
        {
        }
    
        /// <summary>Describes the resolution as a pair of Width and Height. The dimensions may include additional pixels that are invisible</summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.Text.Json.Serialization.JsonPropertyName("resolution")]
        public Resolution Resolution { get; set; } = new Resolution();
    
        /// <summary>{The target number of frames per second (i.e. 1/Rate represents the target millisecond-interval for displaying each frame). "Refresh Rate" as defined in EDID})</summary>
        [System.ComponentModel.DataAnnotations.Range(0d, double.MaxValue)]
        [System.Text.Json.Serialization.JsonPropertyName("refreshRate")]
        public System.Nullable<System.Single> RefreshRate { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static VideoMode FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<VideoMode>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class Resolution
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public Resolution()
        {
        }
    
        /// <summary>{Pixel Width})</summary>
        [System.ComponentModel.DataAnnotations.Range(0, System.Int32.MaxValue)]
        [System.Text.Json.Serialization.JsonPropertyName("width")]
        public System.Int32 Width { get; set; } = default!;
    
        /// <summary>{Pixel Height})</summary>
        [System.ComponentModel.DataAnnotations.Range(0, System.Int32.MaxValue)]
        [System.Text.Json.Serialization.JsonPropertyName("height")]
        public System.Int32 Height { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static Resolution FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<Resolution>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EdidInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public EdidInfo()
        {
        }
    
        /// <summary>{Equivalent of the "Preferred Timing Mode (PTM)" in EDID})</summary>
        [System.ComponentModel.DataAnnotations.Required]
        [System.Text.Json.Serialization.JsonPropertyName("preferredMode")]
        public VideoMode PreferredMode { get; set; } = new VideoMode();
    
        /// <summary>{3-character industry-standard prefix})</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("manufacturer")]
        public System.String Manufacturer { get; set; } = default!;
    
        /// <summary>{"Monitor Name" in EDID})</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("model")]
        public System.String Model { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static EdidInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<EdidInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AudioConnectorInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AudioConnectorInfo()
        {
        }
    
        /// <summary>Connector identifier</summary>
        [System.ComponentModel.DataAnnotations.Range(0, 4)]
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public System.Int32 Id { get; set; } = default!;
    
        /// <summary>Type of physical connector</summary>
        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public AudioConnectorType Type { get; set; } = default!;
    
        /// <summary>Direction of the physical connector</summary>
        [System.Text.Json.Serialization.JsonPropertyName("direction")]
        public IoConnectorDirection Direction { get; set; } = default!;
    
        /// <summary>Descriptive label for the connector</summary>
        [System.Text.Json.Serialization.JsonPropertyName("label")]
        public System.String Label { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static AudioConnectorInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<AudioConnectorInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AudioMode
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AudioMode()
        {
        }
    
        /// <summary>sample bit depth</summary>
        [System.Text.Json.Serialization.JsonPropertyName("bitDepth")]
        public System.Int32 BitDepth { get; set; } = default!;
    
        /// <summary>the sample rate in Hz</summary>
        [System.Text.Json.Serialization.JsonPropertyName("sampleRate")]
        public System.Int32 SampleRate { get; set; } = default!;
    
        /// <summary>the number of audio channles</summary>
        [System.Text.Json.Serialization.JsonPropertyName("channelNumber")]
        public System.Int32 ChannelNumber { get; set; } = default!;
    
        /// <summary>the actual mesured sample rate in Hz, associated with wemidi audio signal. SRC is used if SampleRate different from MeasuredSamleRate</summary>
        [System.Text.Json.Serialization.JsonPropertyName("measuredSampleRate")]
        public System.Int32 MeasuredSampleRate { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static AudioMode FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<AudioMode>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AudioSignalInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AudioSignalInfo()
        {
        }
    
        [System.Text.Json.Serialization.JsonPropertyName("audioInfo")]
        [System.ComponentModel.DataAnnotations.Required]
        public AudioInfo AudioInfo { get; set; } = new AudioInfo();
    
        [System.Text.Json.Serialization.JsonPropertyName("audioIndex")]
        public System.Int32 AudioIndex { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static AudioSignalInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<AudioSignalInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AudioInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AudioInfo()
        {
        }
    
        [System.Text.Json.Serialization.JsonPropertyName("audioMode")]
        [System.ComponentModel.DataAnnotations.Required]
        public AudioMode AudioMode { get; set; } = new AudioMode();
    
        [System.Text.Json.Serialization.JsonPropertyName("audioDataType")]
        public AudioDataType AudioDataType { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static AudioInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<AudioInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SourceSettings
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public SourceSettings()
        {
        }
    
        /// <summary>The unique identifier associated with this source. Must match the sourceId in request header.</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("sourceId")]
        public System.String SourceId { get; set; } = default!;
    
        [System.Text.Json.Serialization.JsonPropertyName("isAllowed")]
        public System.Boolean IsAllowed { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static SourceSettings FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<SourceSettings>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SourceContactInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public SourceContactInfo()
        {
        }
    
        /// <summary>Address of the source that accessed the Management API</summary>
        [System.Text.Json.Serialization.JsonPropertyName("contactAddress")]
        public string? ContactAddress { get; set; } = default!;
    
        /// <summary>UTC date and time of when the source last accessed the Management API</summary>
        [System.Text.Json.Serialization.JsonPropertyName("lastContactTime")]
        public System.DateTimeOffset LastContactTime { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static SourceContactInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<SourceContactInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class SourceInfo
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public SourceInfo()
        {
        }
    
        /// <summary>Indicates the operating system of the source device</summary>
        [System.Text.Json.Serialization.JsonPropertyName("sourceType")]
        public SourceType SourceType { get; set; } = default!;
    
        /// <summary>The host name of the source device</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("hostName")]
        public System.String HostName { get; set; } = default!;
    
        /// <summary>The device label of the source device</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("deviceLabel")]
        public System.String DeviceLabel { get; set; } = default!;
    
        /// <summary>The unique identifier with no hyphens or open/close curly brackets</summary>
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        public System.String Uuid { get; set; } = default!;
    
        /// <summary>Indicates the connection status of the source device</summary>
        [System.Text.Json.Serialization.JsonPropertyName("isConnected")]
        public System.Nullable<System.Boolean> IsConnected { get; set; } = default!;
    
        /// <summary>Contact detail containing  the contact address of the source that accessed The Management API and the daterTime of the contact.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("contacts")]
        public System.Collections.Generic.ICollection<SourceContactInfo?>? Contacts { get; set; } = default!;
    
        public string ToJson() => System.Text.Json.JsonSerializer.Serialize(this, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
        public static SourceInfo FromJson(string data) => System.Text.Json.JsonSerializer.Deserialize<SourceInfo>(data, new System.Text.Json.JsonSerializerOptions { Converters = { new JsonExt.JsonStringEnumConverterFactory() } });
    }
}
