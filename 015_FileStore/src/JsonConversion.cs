/*
 * Converts values to and from JSON strings with the same type-name handling that
 * FileStorePersister uses for files, so string and file forms are interchangeable.
 */
using Newtonsoft.Json;

namespace FileStore;

internal static class JsonConversion
{
    public static string ConvertObjectToJson<T>(T obj)
    {
        var jsonSerializationSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.Indented,
        };

        var json = JsonConvert.SerializeObject(obj!, jsonSerializationSettings);

        return json;
    }

    /// <summary>
    /// Reading back goes through StoredTypesBinder, which limits which $type names can be
    /// instantiated. This gives the same restriction that file loading has.
    /// </summary>
    public static T? ConvertJsontoObject<T>(string jsonString)
    {
        var jsonDeserializationSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = StoredTypesBinder.Instance,
        };

        return JsonConvert.DeserializeObject<T>(jsonString, jsonDeserializationSettings);
    }
}
