using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class EnableSetting : System.IEquatable<EnableSetting>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public EnableSetting()
        {
        }

        public EnableSetting(bool enable)
        {
            Enable = enable;
        }

        [System.Text.Json.Serialization.JsonPropertyName("enable")]
        public bool Enable { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as EnableSetting);
        }
        public bool Equals(EnableSetting other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return (Enable == other.Enable || Enable.Equals(other.Enable));
        }

        public override int GetHashCode()
        {
            return Enable.GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(Enable)} = {Enable}" + " }";
        }
    }
}
