using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosNodeStatus 
    {
        [JsonConstructor]
        public NmosNodeStatus()
        {
        }

        /// <summary>NMOS node registering network connector</summary>
        [JsonPropertyName("networkConnectorId")]
        public NetworkConnectorId? NetworkConnectorId { get; set; }

        /// <summary>NMOS node API server port</summary>
        [JsonPropertyName("portNumber")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int PortNumber { get; set; }

        /// <summary>Status of the nmos node registration</summary>
        [JsonPropertyName("registrationStatus")]
        public NmosRegistryCommunicationStatus RegistrationStatus { get; set; }

        /// <summary>Node name attribute as shown in the nmos registry</summary>
        [JsonPropertyName("nodeName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string NodeName { get; set; }

        /// <summary>Node description attribute as shown in the nmos registry</summary>
        [JsonPropertyName("nodeDescription")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string NodeDescription { get; set; }

        /// <summary>Device name attribute as shown in the nmos registry</summary>
        [JsonPropertyName("deviceName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DeviceName { get; set; }

        /// <summary>Device description attribute as shown in the nmos registry</summary>
        [JsonPropertyName("deviceDescription")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string DeviceDescription { get; set; }

        public string ToJson() {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Serialize(this, options);
        }

        public static NmosNodeStatus FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosNodeStatus>(data, options);
        }
    }
}
