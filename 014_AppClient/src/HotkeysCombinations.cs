namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Client application's global hotkeys
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class HotkeysCombinations : System.Collections.Generic.Dictionary<string, HotkeysCombination>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public HotkeysCombinations()
        {
        }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static HotkeysCombinations FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<HotkeysCombinations>(data, options_);
        }
    }

}
