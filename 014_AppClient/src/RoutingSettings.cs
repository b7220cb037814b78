namespace AppClient {
    #pragma warning disable // Disable all warnings

    using System = global::System;
    using System.ComponentModel.DataAnnotations;
    using Microsoft = global::Microsoft;
    /// <summary>
    /// Stream routing settings
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class RoutingSettings 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public RoutingSettings()
        {
        }

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public StreamType Type { get; set; }

        /// <summary>
        /// Stream index (0,1,..)
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2147483647)]

        public int Index { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("routingScheme")]
        public RoutingScheme RoutingScheme { get; set; }

        /// <summary>
        /// Client address (can be either an IP address or host name)
        /// Either "unicast" address or multicast IP address
        /// Pseudo-IP address
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("address")]

        public string Address { get; set; }

        /// <summary>
        /// UDP port
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("port")]
        [System.ComponentModel.DataAnnotations.Range(1024, 49152)]

        public int? Port { get; set; }

        /// <summary>
        /// For LACP streams:
        /// Redundancy address (can be either an IP address or host name)
        /// Either "unicast" address or multicast IP address
        /// Pseudo-IP address
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("redundancyAddress")]

        public string RedundancyAddress { get; set; }

        /// <summary>
        /// For LACP streams:
        /// Redundancy UDP port
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("redundancyPort")]
        [System.ComponentModel.DataAnnotations.Range(1024, 49152)]

        public int? RedundancyPort { get; set; }

        public string ToJson() {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options_);
        }

        public static RoutingSettings FromJson(string data) {
            var options_ = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] { new JsonExt.JsonStringEnumConverterFactory() })
                options_.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<RoutingSettings>(data, options_);
        }
    }

}
