using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosRegistrySettings 
    {
        [JsonConstructor]
        public NmosRegistrySettings()
        {
        }

        /// <summary>Discovery method for NMOS registry nodes</summary>
        [JsonPropertyName("discoveryMethod")]
        public NmosRegistryDiscoveryMethod DiscoveryMethod { get; set; }

        /// <summary>Specific address of the NMOS registry RPC API</summary>
        [JsonPropertyName("manualAddress")]
        public string? ManualAddress { get; set; }

        /// <summary>Manually-defined port (uint) for node RPC registration in particular</summary>
        [JsonPropertyName("manualRegistrationPort")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int ManualRegistrationPort { get; set; }

        /// <summary>Manually-defined port (uint) for node RPC queries in particular</summary>
        [JsonPropertyName("manualQueryPort")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int? ManualQueryPort { get; set; }

        /// <summary>API version that shall be used for NMOS registration</summary>
        [JsonPropertyName("nmosApiVersion")]
        public NmosApiVersion NmosApiVersion { get; set; }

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

        public static NmosRegistrySettings FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosRegistrySettings>(data, options);
        }
    }
}
