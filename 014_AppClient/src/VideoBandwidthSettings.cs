namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Stream Video Bandwidth Settings
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class VideoBandwidthSettings 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public VideoBandwidthSettings()
        {
        }

        /// <summary>
        /// Index of video bandwidth settings
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]

        public int Index { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("level")]
        public VideoBandwidthLevel Level { get; set; }

        /// <summary>
        /// Target bitrate for HD video calculated from remote PC resolution when properly matching level is applied
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("targetBitrateHD")]
        public int TargetBitrateHD { get; set; }

        /// <summary>
        /// Target bitrate for UHD video calculated from remote PC resolution when properly matching level is applied
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("targetBitrateUHD")]
        public int TargetBitrateUHD { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static VideoBandwidthSettings FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<VideoBandwidthSettings>(data, options_);
        }
    }

}
