namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Stream connection settings
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConnectionSettings 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public ConnectionSettings()
        {
        }

        [System.Text.Json.Serialization.JsonPropertyName("connectionType")]
        public ConnectionType ConnectionType { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("autoSource")]
        public AutoConnectionSettings AutoSource { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static ConnectionSettings FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<ConnectionSettings>(data, options_);
        }
    }

}
