using JsonExt;

namespace AuthClient
{
    using System = global::System;

    /// <summary>
    /// All users collection
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllUsers : System.Collections.ObjectModel.Collection<UserProfile>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AllUsers()
        {
        }

        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static AllUsers? FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Deserialize<AllUsers>(data, options);
        }
    }

}
