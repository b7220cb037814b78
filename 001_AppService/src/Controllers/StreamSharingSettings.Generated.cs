using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("settings.streaming.sharing")]
    public class StreamSharingSettings : System.IEquatable<StreamSharingSettings>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public StreamSharingSettings()
        {
        }

        public StreamSharingSettings(StreamSharingMode mode)
        {
            Mode = mode;
        }

        [System.Text.Json.Serialization.JsonPropertyName("mode")]
        public StreamSharingMode Mode { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as StreamSharingSettings);
        }
        public bool Equals(StreamSharingSettings other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return (Mode == other.Mode || Mode.Equals(other.Mode));
        }

        public override int GetHashCode()
        {
            return Mode.GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(Mode)} = {Mode}" + " }";
        }
    }
}
