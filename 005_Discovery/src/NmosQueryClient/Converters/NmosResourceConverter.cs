using NmosTypes;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Discovery.NmosQueryClient.Converters
{
    /// <summary>
    /// Reads a resource of unknown kind as the record its required properties belong to. Flows
    /// come in several formats with no one record for them, and are read as null, as is anything
    /// else that is not recognised.
    /// </summary>
    internal class NmosResourceConverter : JsonConverter<NmosResource>
    {
        public override NmosResource? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using var document = JsonDocument.ParseValue(ref reader);
            var resource = document.RootElement;

            if (resource.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            bool Has(string property) => resource.TryGetProperty(property, out _);

            Type? resourceType =
                Has("hostname") || Has("api") ? typeof(NmosNode)
                : Has("node_id") ? typeof(NmosDevice)
                : Has("flow_id") ? typeof(NmosSender)
                : Has("source_id") ? null
                : Has("transport") ? typeof(NmosReceiver)
                : Has("device_id") ? typeof(NmosSource)
                : null;

            return resourceType is null ? null : (NmosResource?)resource.Deserialize(resourceType, options);
        }

        public override void Write(Utf8JsonWriter writer, NmosResource value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
