namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.Text.Json.Serialization;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// USB device rule which includes family identifier
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UsbRuleWithFamilyId 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public UsbRuleWithFamilyId()
        {
        }

        [System.Text.Json.Serialization.JsonPropertyName("family")]
        public UsbFamilyId Family { get; set; }
    
        [System.Text.Json.Serialization.JsonPropertyName("rule")]
        public UsbRule Rule { get; set; }
    
        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static UsbRuleWithFamilyId FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<UsbRuleWithFamilyId>(data, options_);
        }
    }

}
