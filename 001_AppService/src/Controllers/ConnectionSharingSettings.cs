using SignalRApi = SignalR.Attributes;

using SystemTextJsonSchemaGeneratorApi = System.Text.Json.Serialization;

namespace AppService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.connection.sharing")]
    public class ConnectionSharingSettings : System.IEquatable<ConnectionSharingSettings>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public ConnectionSharingSettings() {
        }

        public ConnectionSharingSettings(ConnectionSharingMode mode) {
            Mode = mode;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("mode")]
        public ConnectionSharingMode Mode { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as ConnectionSharingSettings);
        }

        public bool Equals(ConnectionSharingSettings other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Mode == other.Mode;
        }

        public override int GetHashCode() {
            return Mode.GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(Mode)} = {Mode} }} ";
        }
    }
}
