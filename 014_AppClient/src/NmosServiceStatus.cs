using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosServiceStatus 
    {
        [JsonConstructor]
        public NmosServiceStatus()
        {
        }

        /// <summary>Server IP addresses</summary>
        [JsonPropertyName("serverAddress")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ServerAddress { get; set; }

        /// <summary>Registered communication port number</summary>
        [JsonPropertyName("serverPort")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int ServerPort { get; set; }

        /// <summary>Negotiated API version</summary>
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

        public static NmosServiceStatus FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosServiceStatus>(data, options);
        }
    }
}
