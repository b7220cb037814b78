namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;
    using JsonExt;

    /// <summary>
    /// Information about device that is showing one's video
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConnectedDevice 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public ConnectedDevice()
        {
        }

        /// <summary>
        /// Device's UUID
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("uuid")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]

        public string Uuid { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static ConnectedDevice FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<ConnectedDevice>(data, options_);
        }
    }

}
