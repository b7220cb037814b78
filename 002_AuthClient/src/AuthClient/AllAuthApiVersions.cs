using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AuthClient
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllAuthApiVersions : System.Collections.ObjectModel.Collection<AuthApiVersion>
    {
        [System.Text.Json.Serialization.JsonConstructor]
        public AllAuthApiVersions()
        {
        }


        public string ToJson() 
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] {    new JsonExt.JsonStringEnumConverterFactory()
 } ?? System.Linq.Enumerable.Empty<System.Text.Json.Serialization.JsonConverter>())
                options.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Serialize(this, options);
        }

        public static AllAuthApiVersions FromJson(string data)
        {
            var options = new System.Text.Json.JsonSerializerOptions();
            foreach (var converter in new System.Text.Json.Serialization.JsonConverter[] {    new JsonExt.JsonStringEnumConverterFactory()
 } ?? System.Linq.Enumerable.Empty<System.Text.Json.Serialization.JsonConverter>())
                options.Converters.Add(converter);
            return System.Text.Json.JsonSerializer.Deserialize<AllAuthApiVersions>(data, options);
        }
    }
}
