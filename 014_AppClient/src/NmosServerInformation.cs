using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosServerInformation 
    {
        [JsonConstructor]
        public NmosServerInformation()
        {
        }

        /// <summary>Registration service information</summary>
        [JsonPropertyName("registrationService")]
        public NmosServiceInformation? RegistrationService { get; set; }

        /// <summary>Query service information</summary>
        [JsonPropertyName("queryService")]
        public NmosServiceInformation? QueryService { get; set; }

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

        public static NmosServerInformation FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosServerInformation>(data, options);
        }
    }
}
