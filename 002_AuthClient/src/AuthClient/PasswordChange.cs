using JsonExt;

namespace AuthClient
{
    using System = global::System;

    /// <summary>
    /// Request for password change
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class PasswordChange
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public PasswordChange()
        {
        }

        /// <summary>
        /// Old password. Optional field. Actual only for local provider.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("oldPassword")]
        public string OldPassword { get; set; }

        /// <summary>
        /// New password
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("newPassword")]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string NewPassword { get; set; }

        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static PasswordChange? FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Deserialize<PasswordChange>(data, options);
        }
    }

}
