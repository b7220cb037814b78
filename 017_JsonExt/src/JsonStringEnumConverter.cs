/*
 * Converts values of enum T to and from JSON. Values are written as strings and read from either a
 * string or a number. Both directions use GetEnumMemberAttributes: a member carrying an
 * EnumMemberAttribute is written as that attribute's Value, and a string equal to it, ignoring
 * case, reads back as that member. Other members use their plain name.
 */
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JsonExt;

public class JsonStringEnumConverter<T> : JsonConverter<T>
    where T : struct, Enum
{
    public override bool CanConvert(Type typeToConvert)
    {
        ArgumentNullException.ThrowIfNull(typeToConvert);
        return typeof(T).IsAssignableFrom(typeToConvert);
    }

    public override T Read( ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options )
    {
        ArgumentNullException.ThrowIfNull(typeToConvert);
        ArgumentNullException.ThrowIfNull(options);
        switch ( reader.TokenType )
        {
            case JsonTokenType.String:
            {
                var attributes = GetEnumMemberAttributes(typeToConvert);
                var strVal = reader.GetString() ?? "";
                // Takes the first member with any attribute Value equal to the input under
                // invariant-culture ignore-case comparison. When none matches, the default tuple's
                // Item1 is null and the input is parsed unchanged.
                var member = attributes.FirstOrDefault(p => p.Item2.Any(p => string.Equals(p.Value, strVal, StringComparison.InvariantCultureIgnoreCase))).Item1;
                if (member is not null)
                {
                    strVal = member.Name;
                }
                // Without an ignoreCase flag this parse is case-sensitive, so unmapped names must
                // match exactly. Numeric text such as "2" is also accepted. A null token became an
                // empty string above, which fails here and throws.
                var value = Enum.TryParse(typeToConvert, strVal, out var enumValue) ? enumValue : null;
                if ( value is null ) throw new JsonException();
                return (T)value;
            }
            case JsonTokenType.Number:
            {
                var convertToVal = typeToConvert.GetEnumUnderlyingType();
                // Uses the reader getter for the enum's underlying type, so a number out of that
                // range, such as 300 for a byte-backed enum, makes the reader throw.
                var intVal =
                    typeof(sbyte).IsAssignableFrom(convertToVal) ? (object)reader.GetSByte() :
                    typeof(ushort).IsAssignableFrom(convertToVal) ? (object)reader.GetUInt16() :
                    typeof(uint).IsAssignableFrom(convertToVal) ? (object)reader.GetUInt32() :
                    typeof(ulong).IsAssignableFrom(convertToVal) ? (object)reader.GetUInt64() :
                    typeof(byte).IsAssignableFrom(convertToVal) ? (object)reader.GetByte() :
                    typeof(short).IsAssignableFrom(convertToVal) ? (object)reader.GetInt16() :
                    typeof(int).IsAssignableFrom(convertToVal) ? (object)reader.GetInt32() :
                    typeof(long).IsAssignableFrom(convertToVal) ? (object)reader.GetInt64() : throw new JsonException();
                // Enum.ToObject does not check the value against the defined members, so 42 yields
                // (T)42 even if no member has that value.
                return (T)(Enum.ToObject(typeToConvert, intVal) ?? throw new JsonException());
            }
            default:
                throw new JsonException();
        }
    }

    public override void Write( Utf8JsonWriter writer, T value, JsonSerializerOptions options )
    {
        ArgumentNullException.ThrowIfNull(writer);
        ArgumentNullException.ThrowIfNull(value);
        ArgumentNullException.ThrowIfNull(options);

        var enumType = value.GetType();
        var valStr = Enum.GetName(enumType, value);

        // If the member has several attributes, the first one's Value is written. With none, the
        // plain name is written.
        var attributes = GetEnumMemberAttributes(enumType).FirstOrDefault(p => p.Item1.Name == valStr).Item2;

        var strVal = attributes?.FirstOrDefault()?.Value;

        writer.WriteStringValue(strVal ?? valStr );
    }

    /// <summary>
    /// Filtering on DeclaringType drops members inherited from Enum and object. Members without the
    /// attribute get an empty sequence, and the reflection runs again on every call.
    /// </summary>
    private static IEnumerable<(MemberInfo, IEnumerable<EnumMemberAttribute>)> GetEnumMemberAttributes( Type type )
    {
        return
            type
            .GetMembers()
            .Where(p => p.DeclaringType == type)
            .Select
                (
                    p =>
                    {
                        var comments =
                            Attribute.GetCustomAttributes(p, typeof(EnumMemberAttribute))
                            .Select(p => p as EnumMemberAttribute)
                            .Where(p => p is not null)
                            .Select(p => p!);

                        return (p, comments);
                    }
                );
    }
}
