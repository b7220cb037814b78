using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AuthClient
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UserProfileEdition
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public UserProfileEdition()
        {
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("firstName")]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string FirstName { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("lastName")]
        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.StringLength(50, MinimumLength = 2)]
        public string LastName { get; set; }
        
        [System.Text.Json.Serialization.JsonPropertyName("role")]
        public UserRole Role { get; set; }


        public string ToJson() 
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] {    new JsonExt.JsonStringEnumConverterFactory()
 } ?? System.Linq.Enumerable.Empty<System.Text.Json.Serialization.JsonConverter>())
                options.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static UserProfileEdition FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] {    new JsonExt.JsonStringEnumConverterFactory()
 } ?? System.Linq.Enumerable.Empty<System.Text.Json.Serialization.JsonConverter>())
                options.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<UserProfileEdition>(data, options);
        }
    }
}
