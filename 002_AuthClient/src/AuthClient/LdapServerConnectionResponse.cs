using JsonExt;

namespace AuthClient
{
    using System = global::System;

    /// <summary>
    /// LDAP connection token which must be provided via header&apos;s property \"LdapConnectionToken\".
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LdapServerConnectionResponse 
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public LdapServerConnectionResponse()
        {
        }

        /// <summary>
        /// Token to pass in LdapConnectionToken header
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("ldapConnectionToken")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string LdapConnectionToken { get; set; }

        /// <summary>
        /// Token exoration time
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("expirationAt")]
        public System.DateTimeOffset ExpirationAt { get; set; }

        public string ToJson()
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static LdapServerConnectionResponse? FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach(var converter in new System.Text.Json.Serialization.JsonConverter[] {new JsonStringEnumConverterFactory() })
            {
                options.Converters.Add(converter);
            }
            return System.Text.Json.JsonSerializer.Deserialize<LdapServerConnectionResponse>(data, options);
        }
    }

}
