using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class TimeSettingsChanges 
    {
        [JsonConstructor]
        public TimeSettingsChanges()
        {
        }

        /// <summary>Time-keeping method</summary>
        [JsonPropertyName("method")]
        public TimeKeepingMethod Method { get; set; }

        /// <summary>Reference datetime</summary>
        [JsonPropertyName("referenceDateTimeUTC")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset ReferenceDateTimeUTC { get; set; }

        /// <summary>NTP servers</summary>
        [JsonPropertyName("ntpServers")]
        public System.Collections.Generic.ICollection<string>? NtpServers { get; set; }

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

        public static TimeSettingsChanges FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<TimeSettingsChanges>(data, options);
        }
    }
}
