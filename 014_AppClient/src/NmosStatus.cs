using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosStatus 
    {
        [JsonConstructor]
        public NmosStatus()
        {
        }

        /// <summary>Flag telling whether NMOS protocol is enabled or not</summary>
        [JsonPropertyName("isEnabled")]
        public bool IsEnabled { get; set; }

        [JsonPropertyName("nodeStatus")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosNodeStatus NodeStatus { get; set; } = new NmosNodeStatus();

        [JsonPropertyName("connectedRegistryStatus")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosRegistryStatus ConnectedRegistryStatus { get; set; } = new NmosRegistryStatus();

        [JsonPropertyName("availableServers")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<NmosServerInformation> AvailableServers { get; set; } = new System.Collections.ObjectModel.Collection<NmosServerInformation>();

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

        public static NmosStatus FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosStatus>(data, options);
        }
    }
}
