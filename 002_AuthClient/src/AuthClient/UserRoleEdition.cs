using JsonExt;

namespace AuthClient
{
    using System = global::System;

    /// <summary>
    /// Representation of the user role candidate state
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UserRoleEdition
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public UserRoleEdition()
        {
        }

        /// <summary>
        /// Elevated role for an admin user candidate
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; set; }

        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static UserRoleEdition? FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Deserialize<UserRoleEdition>(data, options);
        }
    }

}
