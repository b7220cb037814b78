using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using Microsoft = global::Microsoft;

namespace AppClient
{
    #pragma warning disable // Disable all warnings

    using System = global::System;

    /// <summary>
    /// Stream input audio codec
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AudioStreamInputSourceSettings 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AudioStreamInputSourceSettings()
        {
        }

        [System.Text.Json.Serialization.JsonPropertyName("selection")]
        public AudioStreamInputSource Selection { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static AudioStreamInputSourceSettings FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<AudioStreamInputSourceSettings>(data, options_);
        }
    }

}
