namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;
    using JsonExt; 
    /// <summary>
    /// Global hotkey combination
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class HotkeysCombinationWithRole
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public HotkeysCombinationWithRole()
        {
        }

        [System.Text.Json.Serialization.JsonPropertyName("combination")]
        [System.ComponentModel.DataAnnotations.Required]
        public HotkeysCombination Combination { get; set; } = new HotkeysCombination();
    
        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public HotkeysCombinationRole Role { get; set; }
    
        /// <summary>
        /// Identifier of data source, this combination belongs to
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("sourceId")]

        public string SourceId { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static HotkeysCombinationWithRole FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<HotkeysCombinationWithRole>(data, options_);
        }
    }

}
