using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PtpSettings 
    {
        [JsonConstructor]
        public PtpSettings()
        {
        }

        /// <summary>Operation mode</summary>
        [JsonPropertyName("mode")]
        public PtpMode Mode { get; set; }

        /// <summary>
        /// Preferred master's domain number&lt;br&gt;
        /// Mandatory for all modes except OFF and PMC
        /// </summary>
        [JsonPropertyName("domain")]
        [System.ComponentModel.DataAnnotations.Range(0, 127)]
        public int Domain { get; set; } = 127;

        /// <summary>
        /// Sync message interval in log2 seconds&lt;br&gt;
        /// Mandatory for AUTO mode
        /// </summary>
        [JsonPropertyName("logSyncInterval")]
        [System.ComponentModel.DataAnnotations.Range(-7, 1)]
        public int LogSyncInterval { get; set; }

        /// <summary>
        /// Annoucement message interval in log2 seconds&lt;br&gt;
        /// Mandatory for AUTO mode
        /// </summary>
        [JsonPropertyName("logAnnounceInterval")]
        [System.ComponentModel.DataAnnotations.Range(0, 4)]
        public int LogAnnounceInterval { get; set; }

        /// <summary>
        /// Delay request message interval in log2 seconds, enabled by #isDelayReqEnabled&lt;br&gt;
        /// Mandatory for AUTO mode
        /// </summary>
        [JsonPropertyName("logDelayReqInterval")]
        [System.ComponentModel.DataAnnotations.Range(0, 5)]
        public int LogDelayReqInterval { get; set; }

        /// <summary>A boolean setting to enable or disable the delay messages exchange</summary>
        [JsonPropertyName("isDelayReqEnabled")]
        public bool IsDelayReqEnabled { get; set; }

        /// <summary>The criterion to set the clock priority 1 for the advertise command in NORMAL operation</summary>
        [JsonPropertyName("priority1Mode")]
        public PtpPriorityMode Priority1Mode { get; set; }

        /// <summary>The clock priority 1 to be set. Mandatory in PRIORITY mode</summary>
        [JsonPropertyName("priority1")]
        [System.ComponentModel.DataAnnotations.Range(1, 255)]
        public int Priority1 { get; set; }

        /// <summary>The criterion to set the clock priority 2 for the advertise command in NORMAL operation</summary>
        [JsonPropertyName("priority2Mode")]
        public PtpPriorityMode Priority2Mode { get; set; }

        /// <summary>The clock priority 2 to be set. Mandatory in PRIORITY mode</summary>
        [JsonPropertyName("priority2")]
        [System.ComponentModel.DataAnnotations.Range(1, 255)]
        public int Priority2 { get; set; }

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

        public static PtpSettings FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<PtpSettings>(data, options);
        }
    }
}
