using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NmosSettings 
    {
        [JsonConstructor]
        public NmosSettings()
        {
        }

        /// <summary>Flag to enable or disable the nmos protocol (all interfaces)</summary>
        [JsonPropertyName("isEnabled")]
        public bool IsEnabled { get; set; }

        [JsonPropertyName("nodeSettings")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosNodeSettings NodeSettings { get; set; } = new NmosNodeSettings();

        [JsonPropertyName("registrySettings")]
        [System.ComponentModel.DataAnnotations.Required]
        public NmosRegistrySettings RegistrySettings { get; set; } = new NmosRegistrySettings();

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

        public static NmosSettings FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<NmosSettings>(data, options);
        }
    }
}
