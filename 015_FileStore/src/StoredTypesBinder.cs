using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace FileStore;

/// <summary>
/// Binds a "$type" read from a stored file only to the program's own types, whose assemblies carry
/// no public key unlike those of the framework and of packages, and to generic collections of them,
/// so a changed file cannot make the loader create any other type.
/// </summary>
internal sealed class StoredTypesBinder : DefaultSerializationBinder
{
    public static readonly StoredTypesBinder Instance = new();

    public override Type BindToType(string? assemblyName, string typeName)
    {
        var type = base.BindToType(assemblyName, typeName);
        return IsStoredType(type) ? type : throw new JsonSerializationException($"Type '{typeName}' is not a stored type.");
    }

    private static bool IsStoredType(Type type) =>
        type.IsGenericType && type.Namespace == "System.Collections.Generic"
            ? type.GetGenericArguments().All(IsStoredType)
            : type.IsPrimitive || type == typeof(string) || type.Assembly.GetName().GetPublicKeyToken() is not { Length: > 0 };
}
