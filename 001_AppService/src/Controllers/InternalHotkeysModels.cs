using System.Collections.Generic;
using FrameworkExt;

using SignalRApi = SignalR.Attributes;

using SystemTextJsonSchemaGeneratorApi = System.Text.Json.Serialization;

namespace AppService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.hotkeys")]
    public class HotkeysCombinationWithRole : System.IEquatable<HotkeysCombinationWithRole>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public HotkeysCombinationWithRole() {
        }

        public HotkeysCombinationWithRole(HotkeysCombination combination, HotkeysCombinationRole role, string sourceId) {
            Combination = combination;
            Role = role;
            SourceId = sourceId;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("combination")]
        [System.ComponentModel.DataAnnotations.Required()]
        public HotkeysCombination Combination { get; init; } = new HotkeysCombination();

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("role")]
        public HotkeysCombinationRole Role { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("sourceId")]
        public string SourceId { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as HotkeysCombinationWithRole);
        }

        public bool Equals(HotkeysCombinationWithRole other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return
                Role == other.Role &&
                Equals(Combination, other.Combination) &&
                SourceId == other.SourceId;
        }

        public override int GetHashCode() {
            return (Role, Combination).GetHashCode();
        }

        public override string ToString() {
            return $"{{ {nameof(Role)} = {Role}, {nameof(Combination)} = {Combination}, {nameof(SourceId)} = {SourceId} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.hotkeys.combination")]
    public class HotkeysCombination : System.IEquatable<HotkeysCombination>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public HotkeysCombination() {
        }

        public HotkeysCombination(ActiveKey activeKey, System.Collections.Generic.List<DeadKey> deadKeys) {
            ActiveKey = activeKey;
            DeadKeys = deadKeys;
        }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("activeKey")]
        public ActiveKey ActiveKey { get; init; }

        [SystemTextJsonSchemaGeneratorApi.JsonPropertyName("deadKeys")]
        public System.Collections.Generic.List<DeadKey> DeadKeys { get; init; }

        public override bool Equals(object other) {
            return this.Equals(other as HotkeysCombination);
        }

        public bool Equals(HotkeysCombination other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return ActiveKey == other.ActiveKey &&
                DeadKeys.ContentEqual(other.DeadKeys);
        }

        public override int GetHashCode() {
            return System.HashCode.Combine(ActiveKey);
        }

        public override string ToString() {
            return $"{{ {nameof(ActiveKey)} = {ActiveKey}, {nameof(DeadKeys)} = [{string.Join(',', DeadKeys ?? new List<DeadKey>())}] }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]

    [SignalRApi.SignalRPublicName("settings.hotkeys.combinations")]
    public class HotkeysCombinations : System.Collections.Generic.Dictionary<string, HotkeysCombination>, System.IEquatable<HotkeysCombinations>
    {
        [SystemTextJsonSchemaGeneratorApi.JsonConstructorAttribute]
        public HotkeysCombinations() {
        }

        public override bool Equals(object other) {
            return this.Equals(other as HotkeysCombinations);
        }

        public bool Equals(HotkeysCombinations other) {
            if ((object)other is null) {
                return false;
            }
            if ((object)other == (object)this) {
                return true;
            }

            return this.ContentEqual(other);
        }

        public override int GetHashCode() {
            return string.Join('-', this).GetHashCode();
        }

        public override string ToString() {
            return $"{{ Values = [{string.Join(',', this)}] }}";
        }
    }
}
