namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.Text.Json.Serialization;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;

    /// <summary>
    /// Bitrate boundaries for HD and UHD
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class BitrateBounds 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public BitrateBounds()
        {
        }

        /// <summary>
        /// Lower boundary on bitrate when adapting to HD video
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("minHdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]

        public int MinHdBitrate { get; set; }

        /// <summary>
        /// Upper boundary on bitrate when adapting to HD video
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("maxHdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]

        public int MaxHdBitrate { get; set; }

        /// <summary>
        /// Lower boundary on bitrate when adapting to UHD video
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("minUhdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]

        public int MinUhdBitrate { get; set; }

        /// <summary>
        /// Upper boundary on bitrate when adapting to UHD video
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("maxUhdBitrate")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]

        public int MaxUhdBitrate { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static BitrateBounds FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<BitrateBounds>(data, options_);
        }
    }

}
