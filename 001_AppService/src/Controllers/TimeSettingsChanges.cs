using System.Linq;
using FrameworkExt;

using SignalRApi = SignalR.Attributes;

using SystemTextJsonSchemaGeneratorApi = System.Text.Json.Serialization;

namespace AppService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    public class TimeSettingsChanges : System.IEquatable<TimeSettingsChanges>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public TimeSettingsChanges() {
        }

        public TimeSettingsChanges(TimeKeepingMethod method, System.Collections.Generic.List<string> ntpServers, System.DateTimeOffset referenceDateTimeUTC) {
            Method = method;
            ReferenceDateTimeUTC = referenceDateTimeUTC;
            NtpServers = ntpServers;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("method")]
        public TimeKeepingMethod Method { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("referenceDateTimeUTC")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset ReferenceDateTimeUTC { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("ntpServers")]
        public System.Collections.Generic.List<string> NtpServers { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as TimeSettingsChanges);
        }

        public bool Equals(TimeSettingsChanges other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Method == other.Method &&
                ReferenceDateTimeUTC == other.ReferenceDateTimeUTC &&
                (Method != TimeKeepingMethod.Ntp || (
                    (NtpServers is null || NtpServers.ContentEqual(other.NtpServers))
                ));
        }

        public override int GetHashCode() {
            return (Method, ReferenceDateTimeUTC).GetHashCode();
        }

        public override string ToString() {
            var stringBuilder = new System.Text.StringBuilder();

            stringBuilder.Append($"{{ {nameof(Method)} = {Method}, {nameof(ReferenceDateTimeUTC)} = {ReferenceDateTimeUTC}");
            if(Method == TimeKeepingMethod.Ntp) {
                stringBuilder.Append($", {nameof(NtpServers)} = [{string.Join(", ", NtpServers ?? Enumerable.Empty<string>())}]");
            }
            stringBuilder.Append(" }");

            return stringBuilder.ToString();
        }
    }
}
