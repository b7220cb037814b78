using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosServiceInformation 
    {
        [JsonConstructor]
        public NmosServiceInformation()
        {
        }

        /// <summary>IP address of server</summary>
        [JsonPropertyName("serverAddress")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ServerAddress { get; set; }

        /// <summary>Registration service port number</summary>
        [JsonPropertyName("serverPort")]
        [System.ComponentModel.DataAnnotations.Range(0, 65535)]
        public int ServerPort { get; set; }

        /// <summary>Registry priority</summary>
        [JsonPropertyName("priority")]
        [System.ComponentModel.DataAnnotations.Range(0, 255)]
        public int? Priority { get; set; }

        /// <summary>Service protocol information</summary>
        [JsonPropertyName("protocol")]
        public NmosHttpProtocol? Protocol { get; set; }

        /// <summary>Authentication support information, if any other connexion details are known</summary>
        [JsonPropertyName("authRequired")]
        public bool? AuthRequired { get; set; }

        [JsonPropertyName("supportedApiVersions")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.ICollection<NmosApiVersion> SupportedApiVersions { get; set; } = new System.Collections.ObjectModel.Collection<NmosApiVersion>();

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

        public static NmosServiceInformation FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosServiceInformation>(data, options);
        }
    }
}
