using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AuthClient
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class MinimalUserProfile
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public MinimalUserProfile()
        {
        }
        
        [System.Text.Json.Serialization.JsonPropertyName("username")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Username { get; set; }
        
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

        public static MinimalUserProfile FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] {    new JsonExt.JsonStringEnumConverterFactory()
 } ?? System.Linq.Enumerable.Empty<System.Text.Json.Serialization.JsonConverter>())
                options.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<MinimalUserProfile>(data, options);
        }
    }
}
