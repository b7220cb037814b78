/*
 * Supplies a JsonStringEnumConverter<T> for any enum by closing the generic converter over the
 * requested type through reflection.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonExt;

public class JsonStringEnumConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert)
    {
        ArgumentNullException.ThrowIfNull(typeToConvert);
        if ( !typeToConvert.IsEnum ) return false;

        // Builds a converter with throwaway default options and defers to its CanConvert.
        var converter = CreateConverter(typeToConvert, new JsonSerializerOptions()) ?? throw new ArgumentNullException($"Could not active converter {GetEnumType(typeToConvert)}");
        return converter.CanConvert(typeToConvert);
    }

    public override JsonConverter? CreateConverter( Type typeToConvert, JsonSerializerOptions options )
    {
        // A non-enum type makes MakeGenericType throw because of the struct, Enum constraint.
        return Activator.CreateInstance(GetEnumType(typeToConvert), false) as JsonConverter;
    }

    internal static Type GetEnumType( Type ofGeneric )
    {
        return typeof(JsonStringEnumConverter<>).MakeGenericType(new Type[] { ofGeneric });
    }
}
