using SignalRApi = SignalR.Attributes;

using SystemTextJsonSchemaGeneratorApi = System.Text.Json.Serialization;

namespace AppService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class ConnectedDevice : System.IEquatable<ConnectedDevice>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public ConnectedDevice() {
        }

        public ConnectedDevice(string uuid) {
            Uuid = uuid;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("uuid")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Uuid { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as ConnectedDevice);
        }

        public bool Equals(ConnectedDevice other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return Uuid == other.Uuid;
        }

        public override int GetHashCode() {
            return Uuid.GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(Uuid)} = {Uuid} }}";
        }
    }
}
