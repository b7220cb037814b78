using JsonExt;

namespace AuthClient
{
    using System = global::System;

    /// <summary>
    /// Representation of unauthorized access
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class RevokedAccessToken 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public RevokedAccessToken()
        {
        }

        /// <summary>
        /// Access token
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("accessToken")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string AccessToken { get; set; }

        /// <summary>
        /// Revocation cause
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("revocationCause")]
        public AccessTokenRevocation RevocationCause { get; set; }

        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static RevokedAccessToken? FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Deserialize<RevokedAccessToken>(data, options);
        }
    }

}
