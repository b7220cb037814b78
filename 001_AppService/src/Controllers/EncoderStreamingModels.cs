using FrameworkExt;

using SignalRApi = SignalR.Attributes;

using SystemTextJsonSchemaGeneratorApi = System.Text.Json.Serialization;

namespace AppService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class AllStreamsType : System.Collections.ObjectModel.Collection<StreamType>, System.IEquatable<AllStreamsType>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public AllStreamsType() {
        }

        public override bool Equals(object other) {
            return this.Equals(other as AllStreamsType);
        }

        public bool Equals(AllStreamsType other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return this.ContentEqual(other);
        }

        public override int GetHashCode() {
            var hashBuilder = new FrameworkExt.HashCodeBuilder(0);

            hashBuilder.Add<StreamType>(this);

            return hashBuilder.Hash;
        }

        public override string ToString() {
            return "{ [" + string.Join(", ", this) + "] }";
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.streaming.routing")]
    public class RoutingSettings : System.IEquatable<RoutingSettings>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public RoutingSettings() {
        }

        public RoutingSettings(string address, int index, int? port, string redundancyAddress, int? redundancyPort, RoutingScheme routingScheme, StreamType type) {
            Type = type;
            Index = index;
            RoutingScheme = routingScheme;
            Address = address;
            Port = port;
            RedundancyAddress = redundancyAddress;
            RedundancyPort = redundancyPort;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("type")]
        public StreamType Type { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]
        public int Index { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("routingScheme")]
        public RoutingScheme RoutingScheme { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("address")]
        public string Address { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("port")]
        [System.ComponentModel.DataAnnotations.Range(1024, 49152)]
        public int? Port { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("redundancyAddress")]
        public string RedundancyAddress { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("redundancyPort")]
        [System.ComponentModel.DataAnnotations.Range(1024, 49152)]
        public int? RedundancyPort { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as RoutingSettings);
        }

        public bool Equals(RoutingSettings other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Index == other.Index &&
                Type == other.Type &&
                RoutingScheme == other.RoutingScheme &&
                Address == other.Address &&
                Port == other.Port;
        }

        public override int GetHashCode() {
            return (RoutingScheme, Address, Port).GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(Index)} = {Index}, {{ {nameof(Type)} = {Type}, {{ {nameof(RoutingScheme)} = {RoutingScheme}, {nameof(Address)} = {Address}, {nameof(Port)} = {Port} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.streaming.video.bandwidth")]
    public class VideoBandwidthSettings : System.IEquatable<VideoBandwidthSettings>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public VideoBandwidthSettings() {
        }

        public VideoBandwidthSettings(int index, VideoBandwidthLevel level, int? targetBitrateHD, int? targetBitrateUHD) {
            Index = index;
            Level = level;
            TargetBitrateHD = targetBitrateHD;
            TargetBitrateUHD = targetBitrateUHD;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]
        public int Index { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("level")]
        public VideoBandwidthLevel Level { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("targetBitrateHD")]
        public int? TargetBitrateHD { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("targetBitrateUHD")]
        public int? TargetBitrateUHD { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as VideoBandwidthSettings);
        }

        public bool Equals(VideoBandwidthSettings other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Index == other.Index &&
                Level == other.Level &&
                (Level != VideoBandwidthLevel.Custom || (
                    TargetBitrateHD == other.TargetBitrateHD &&
                    TargetBitrateUHD == other.TargetBitrateUHD
                ));
        }

        public override int GetHashCode() {
            return Level switch {
                VideoBandwidthLevel.Custom => (Index, Level, TargetBitrateHD, TargetBitrateUHD).GetHashCode(), _ => (Index, Level).GetHashCode()
            };
        }

        public override string ToString() {
            return Level switch {
                VideoBandwidthLevel.Custom => $"{{ {nameof(Index)} = {Index}, {nameof(Level)} = {Level}, {nameof(TargetBitrateHD)} = {TargetBitrateHD}, {nameof(TargetBitrateUHD)} = {TargetBitrateUHD} }}", _ => $"{{ {nameof(Index)} = {Index}, {nameof(Level)} = {Level} }}"
            };
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class BitrateBounds : System.IEquatable<AppService.Streaming.BitrateBounds>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public BitrateBounds() {
        }

        public BitrateBounds(int maxHdBitrate, int maxUhdBitrate, int minHdBitrate, int minUhdBitrate) {
            MinHdBitrate = minHdBitrate;
            MaxHdBitrate = maxHdBitrate;
            MinUhdBitrate = minUhdBitrate;
            MaxUhdBitrate = maxUhdBitrate;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("minHdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]
        public int MinHdBitrate { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("maxHdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]
        public int MaxHdBitrate { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("minUhdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]
        public int MinUhdBitrate { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("maxUhdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]
        public int MaxUhdBitrate { get; init; }

        public override bool Equals(object other) {
            if (other is BitrateBounds bounds) {
                return
                    MinHdBitrate == bounds.MinHdBitrate &&
                    MaxHdBitrate == bounds.MaxHdBitrate &&
                    MinUhdBitrate == bounds.MinUhdBitrate &&
                    MaxUhdBitrate == bounds.MaxUhdBitrate;
            }
            return this.Equals(other as AppService.Streaming.BitrateBounds);
        }

        public bool Equals(AppService.Streaming.BitrateBounds other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                MinHdBitrate == other.MinHdBitrate &&
                MaxHdBitrate == other.MaxHdBitrate &&
                MinUhdBitrate == other.MinUhdBitrate &&
                MaxUhdBitrate == other.MaxUhdBitrate;
        }

        public override int GetHashCode() {
            return (MinHdBitrate, MaxHdBitrate, MinUhdBitrate, MaxUhdBitrate).GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(MinHdBitrate)} = {MinHdBitrate}, {nameof(MaxHdBitrate)} = {MaxHdBitrate}, {nameof(MinUhdBitrate)} = {MinUhdBitrate}, {nameof(MaxUhdBitrate)} = {MaxUhdBitrate} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class AudioStreamInputSourceSettings
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public AudioStreamInputSourceSettings() {
        }

        public AudioStreamInputSourceSettings(AudioStreamInputSource selection) {
            Selection = selection;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("selection")]
        public AudioStreamInputSource Selection { get; init; }
    }
}
