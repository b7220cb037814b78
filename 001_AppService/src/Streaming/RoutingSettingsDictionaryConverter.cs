/*
 * Turns a read-only map from (stream type, id) to routing settings into one JSON string value and
 * back. Each entry is written as "--", then "type-id", then "::", then the settings serialized as
 * JSON; reading splits the text on these markers and rebuilds the map, dropping any piece that
 * does not parse.
 */
using InternalTypes.Streaming;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace AppService.Streaming
{
    public class RoutingSettingsDictionaryConverter : JsonConverter<ReadOnlyDictionary<(StreamType streamType, int id), StreamRoutingSettings>>
    {
        private const string DictEntrySeparator = "--";
        private const string KeyValueSeparator = "::";

        public override ReadOnlyDictionary<(StreamType streamType, int id), StreamRoutingSettings>? ReadJson(JsonReader reader, Type objectType, ReadOnlyDictionary<(StreamType streamType, int id), StreamRoutingSettings>? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var tmp = new Dictionary<(StreamType streamType, int id), StreamRoutingSettings>();

            // A null or non-string token yields an empty map rather than null.
            if (reader.Value is string value)
            {
                // Writing puts the separator before every entry, so the first piece is empty and
                // is skipped below.
                var entries = value.Split(DictEntrySeparator);
                foreach (var entry in entries)
                {
                    if (!string.IsNullOrEmpty(entry))
                    {
                        var kv = entry.Split(KeyValueSeparator);
                        // Settings JSON that itself contains "::" or "--" splits into extra
                        // pieces, and such an entry is lost.
                        if (kv.Length == 2)
                        {
                            var key = kv[0].Split("-");

                            // The stream type part may be a member name or a number, since
                            // Enum.TryParse accepts both.
                            if (key.Length == 2 && Enum.TryParse(key[0], out StreamType streamType) && int.TryParse(key[1], out int id))
                            {
                                var dictKey = (streamType, id);
                                try
                                {
                                    var routing = JsonConvert.DeserializeObject<StreamRoutingSettings>(kv[1]);
                                    if (routing is not null)
                                    {
                                        // A repeated key overwrites the earlier one, so the last
                                        // occurrence wins.
                                        tmp[dictKey] = routing;
                                    }
                                }
                                catch
                                {
                                    // also un-deserializable string are skipped
                                }
                            }
                        }
                    }
                }
            }

            return new ReadOnlyDictionary<(StreamType streamType, int ID), StreamRoutingSettings>(tmp);
        }

        public override void WriteJson(JsonWriter writer, ReadOnlyDictionary<(StreamType streamType, int id), StreamRoutingSettings>? value, JsonSerializer serializer)
        {
            if (value is not null)
            {
                var strB = new System.Text.StringBuilder();
                foreach (var kv in value)
                {
                    // Each entry is built in its own buffer, so a serialization failure midway
                    // leaves no partial text in the output.
                    var str = new System.Text.StringBuilder();
                    try
                    {
                        str.Append($"{kv.Key.streamType}-{kv.Key.id}");
                        str.Append(KeyValueSeparator);
                        str.Append(JsonConvert.SerializeObject(kv.Value));

                        // For stream type T and id 3 this appends "--T-3::" followed by the
                        // settings JSON.
                        strB.Append(DictEntrySeparator + str.ToString());
                    }
                    catch
                    {
                        // just skip invalid entries
                    }
                }
                writer.WriteValue(strB.ToString());
            }
        }
    }
}
