using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PtpStatus 
    {
        [JsonConstructor]
        public PtpStatus()
        {
        }

        /// <summary>Current state of the ptp lock among the interfaces</summary>
        [JsonPropertyName("state")]
        public PtpState State { get; set; }

        /// <summary>PTP Clock identity</summary>
        [JsonPropertyName("clockIdentity")]
        public string? ClockIdentity { get; set; }

        /// <summary>Sync message interval in log base 2</summary>
        [JsonPropertyName("syncInterval")]
        public int? SyncInterval { get; set; }

        /// <summary>Raw PTP offset between clocks</summary>
        [JsonPropertyName("rawOffset")]
        public string? RawOffset { get; set; }

        public string ToJson() {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Serialize(this, options);
        }

        public static PtpStatus FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<PtpStatus>(data, options);
        }
    }
}
