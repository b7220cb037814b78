namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Global hotkey combination
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class HotkeysCombination
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public HotkeysCombination()
        {
        }

        /// <summary>
        /// Key which is to be pressed last in combination in order to generate global hotkey event
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("activeKey")]
        public ActiveKey ActiveKey { get; set; }
    
        /// <summary>
        /// Supplementary keys referred to as dead keys in combination, which must be pressed before ActiveKey to generate global hotkeys event
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("deadKeys")]
        public System.Collections.Generic.ICollection<DeadKey> DeadKeys { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static HotkeysCombination FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<HotkeysCombination>(data, options_);
        }
    }

}
