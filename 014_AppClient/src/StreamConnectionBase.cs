using System.Text.Json;
using System.Text.Json.Serialization;
using JsonExt;
#nullable enable

namespace AppClient
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class StreamConnectionBase 
    {
        [JsonConstructor]
        public StreamConnectionBase()
        {
        }

        /// <summary>Indicates the type of stream, either Source or Sink</summary>
        [JsonPropertyName("streamType")]
        public StreamType StreamType { get; set; }

        /// <summary>Index of source or sink</summary>
        [JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2)]
        public int Index { get; set; }

        /// <summary>Stream connection status</summary>
        [JsonPropertyName("streamConnectionStatus")]
        public StreamConnectionStatus StreamConnectionStatus { get; set; }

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

        public static StreamConnectionBase FromJson(string data) {
            var options = new JsonSerializerOptions();
            foreach (var converter in new JsonConverter[]
            {
                new JsonExt.JsonStringEnumConverterFactory()
            }) {
                options.Converters.Add(converter);
            }
            return JsonSerializer.Deserialize<StreamConnectionBase>(data, options);
        }
    }
}
