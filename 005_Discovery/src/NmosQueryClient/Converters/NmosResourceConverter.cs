/*
 * Chooses the concrete NMOS record for a resource object from the property names it carries, then
 * reads it as that type; writing goes by the runtime type.
 */
using NmosTypes;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Discovery.NmosQueryClient.Converters
{
    /// <summary>
    /// Reads a resource of unknown kind as the record its required properties belong to; one
    /// that is not recognised is read as null.
    /// </summary>
    internal class NmosResourceConverter : JsonConverter<NmosResource>
    {
        public override NmosResource? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Buffering the whole object lets each property be probed in any order before
            // deserializing.
            using var document = JsonDocument.ParseValue(ref reader);
            var resource = document.RootElement;

            bool Has(string property) => resource.TryGetProperty(property, out _);

            // Tests run top to bottom and the first match wins: an object with both flow_id and
            // device_id becomes an NmosSender.
            Type? resourceType =
                Has("hostname") || Has("api") ? typeof(NmosNode)
                : Has("node_id") ? typeof(NmosDevice)
                : Has("flow_id") ? typeof(NmosSender)
                : Has("source_id") ? typeof(NmosFlow)
                : Has("transport") ? typeof(NmosReceiver)
                : Has("device_id") ? typeof(NmosSource)
                : null;

            return resourceType is null ? null : (NmosResource?)resource.Deserialize(resourceType, options);
        }

        public override void Write(Utf8JsonWriter writer, NmosResource value, JsonSerializerOptions options)
        {
            // Passing the runtime type writes the derived record's own properties.
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
