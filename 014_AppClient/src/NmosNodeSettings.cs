using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosNodeSettings 
    {
        [JsonConstructor]
        public NmosNodeSettings()
        {
        }

        /// <summary>Forced port for NMOS Node API</summary>
        [JsonPropertyName("portNumber")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int? PortNumber { get; set; }

        /// <summary>Connector to advertise for NMOS registration. Preferred network connector will be selected if unset.</summary>
        [JsonPropertyName("connectorOverride")]
        public NetworkConnectorId? ConnectorOverride { get; set; }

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

        public static NmosNodeSettings FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosNodeSettings>(data, options);
        }
    }
}
