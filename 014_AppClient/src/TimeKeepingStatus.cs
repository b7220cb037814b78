using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TimeKeepingStatus 
    {
        [JsonConstructor]
        public TimeKeepingStatus()
        {
        }

        /// <summary>Time-keeping method in use</summary>
        [JsonPropertyName("method")]
        public TimeKeepingMethod Method { get; set; }

        /// <summary>Current device time</summary>
        [JsonPropertyName("currentTime")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset CurrentTime { get; set; }

        /// <summary>The currently-in-use NTP sever</summary>
        [JsonPropertyName("ntpServerInUse")]
        public string? NtpServerInUse { get; set; }

        /// <summary>
        /// Tells whether the device has achieved an NTP synchronization since its boot.
        /// Always false when method is different from NTP.
        /// </summary>
        [JsonPropertyName("isNtpSyncAchieved")]
        public bool IsNtpSyncAchieved { get; set; }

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

        public static TimeKeepingStatus FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<TimeKeepingStatus>(data, options);
        }
    }
}
