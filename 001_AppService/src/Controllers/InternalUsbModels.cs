using System.Linq;

using SignalRApi = SignalR.Attributes;

using SystemTextJsonSchemaGeneratorApi = System.Text.Json.Serialization;

namespace AppService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class UsbRuleHolder
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public UsbRuleHolder() {
        }

        public UsbRuleHolder(UsbRule usbRule) {
            this.UsbRule = usbRule;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("usbRule")]
        public UsbRule UsbRule { get; init; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class UsbDeviceInfo : System.IEquatable<UsbDeviceInfo>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public UsbDeviceInfo() {
        }

        public UsbDeviceInfo(UsbClassId @class, string deviceId, UsbFamilyId family, string id, string manufacturer, string model, string serialNumber) {
            Id = id;
            DeviceId = deviceId;
            Family = family;
            Class = @class;
            Manufacturer = manufacturer;
            Model = model;
            SerialNumber = serialNumber;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("id")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Id { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("deviceId")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DeviceId { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("family")]
        public UsbFamilyId Family { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("class")]
        public UsbClassId Class { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("manufacturer")]
        public string Manufacturer { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("model")]
        public string Model { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("serialNumber")]
        public string SerialNumber { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as UsbDeviceInfo);
        }

        public bool Equals(UsbDeviceInfo other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Model == other.Model &&
                SerialNumber == other.SerialNumber &&
                Class == other.Class &&
                Family == other.Family &&
                Id == other.Id &&
                Manufacturer == other.Manufacturer &&
                DeviceId == other.DeviceId;
        }

        public override int GetHashCode() {
            return (Model, SerialNumber, Class, Family, Id, Manufacturer, DeviceId).GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(Id)} = {Id ?? "(null)"}, {nameof(DeviceId)} = {DeviceId}, {nameof(SerialNumber)} = {SerialNumber ?? "(none)"}, {nameof(Family)} = {Family}, {nameof(Class)} = {Class}, {nameof(Manufacturer)} = {Manufacturer ?? "(null)"}, {nameof(Model)} = {Model ?? "(null)"} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("status.usb.device")]
    public class UsbDeviceStatus : System.IEquatable<UsbDeviceStatus>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public UsbDeviceStatus() {
        }

        public UsbDeviceStatus(System.Collections.Generic.List<string> busIds, string effectiveDestination, UsbRule effectiveRule, UsbDeviceInfo info) {
            Info = info;
            BusIds = busIds;
            EffectiveRule = effectiveRule;
            EffectiveDestination = effectiveDestination;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("info")]
        [System.ComponentModel.DataAnnotations.Required()]
        public UsbDeviceInfo Info { get; init; } = new UsbDeviceInfo();

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("effectiveRule")]
        public UsbRule EffectiveRule { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("effectiveDestination")]
        public string EffectiveDestination { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("busIds")]
        [System.ComponentModel.DataAnnotations.Required()]
        public System.Collections.Generic.List<string> BusIds { get; init; } = new System.Collections.Generic.List<string>();

        public override bool Equals(object other) {
            return this.Equals(other as UsbDeviceStatus);
        }

        public bool Equals(UsbDeviceStatus other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                EffectiveRule == other.EffectiveRule &&
                EffectiveDestination == other.EffectiveDestination &&
                (BusIds is null) == (other.BusIds is null) && BusIds?.SequenceEqual(other.BusIds) != false &&
                (ReferenceEquals(Info, other.Info) || Info?.Equals(other.Info) == true)
            ;
        }

        public override int GetHashCode() {
            return (EffectiveDestination, EffectiveDestination, BusIds, Info).GetHashCode();
        }

        public override string ToString() {
            var builder = new System.Text.StringBuilder();

            builder.Append($$"""{ {{nameof(BusIds)}} = [{{string.Join(", ", BusIds)/* list of primitive type(s) */}}], """);
            builder.Append($$"""{{nameof(EffectiveRule)}} = {{EffectiveRule}}, """);
            builder.Append($$"""{{nameof(EffectiveDestination)}} = {{EffectiveDestination ?? "(null)"}}""");
            if (Info is not null) {
                builder.Append($$""", {{nameof(Info)}} = {{Info}}""");
            }
            builder.Append(" }");

            return builder.ToString();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.usb.override")]
    public class UsbDeviceSettings : System.IEquatable<UsbDeviceSettings>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public UsbDeviceSettings() {
        }

        public UsbDeviceSettings(UsbDeviceInfo info, UsbRule rule) {
            Info = info;
            Rule = rule;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("info")]
        [System.ComponentModel.DataAnnotations.Required()]
        public UsbDeviceInfo Info { get; init; } = new UsbDeviceInfo();

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("rule")]
        public UsbRule Rule { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as UsbDeviceSettings);
        }

        public bool Equals(UsbDeviceSettings other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Rule == other.Rule &&
                (ReferenceEquals(Info, other.Info) || Info?.Equals(other.Info) == true)
            ;
        }

        public override int GetHashCode() {
            return (Rule, Info).GetHashCode();
        }

        public override string ToString() {
            var builder = new System.Text.StringBuilder();

            builder.Append($$"""{ {{nameof(Rule)}} = {{Rule}}""");
            if (Info is not null) {
                builder.Append($$""", {{nameof(Info)}} = {{Info}}""");
            }
            builder.Append(" }");

            return builder.ToString();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.usb.familyrule")]
    public class UsbRuleWithFamilyId : System.IEquatable<UsbRuleWithFamilyId>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public UsbRuleWithFamilyId() {
        }

        public UsbRuleWithFamilyId(UsbFamilyId family, UsbRule rule) {
            Family = family;
            Rule = rule;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("family")]
        public UsbFamilyId Family { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("rule")]
        public UsbRule Rule { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as UsbRuleWithFamilyId);
        }

        public bool Equals(UsbRuleWithFamilyId other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Rule == other.Rule &&
                Family == other.Family;
        }

        public override int GetHashCode() {
            return (Rule, Family).GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(Rule)} = {Rule}, {nameof(Family)} = {Family} }}";
        }
    }
}
